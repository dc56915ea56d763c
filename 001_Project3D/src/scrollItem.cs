/*
 * Component named ScrollItem whose Start and Update are empty, so it adds no behaviour.
 */
using UnityEngine;

public class ScrollItem : MonoBehaviour {

	void Start () {
	
	}
	
	void Update () {
	
	}
}
