using UnityEngine;

public class AnimatorUpdate : MonoBehaviour
{
	public Animator Animator = null;

	// Use this for initialization
	private void Start()
	{
		// Replaces any Animator set in the inspector with the first one found on this object or
		// its children.
		Animator = GetComponentInChildren<Animator>();
	}

	// Update is called once per frame
	private void Update()
	{
		if (Animator == null)
		{
			return;
		}

		// Reads layer 0 only. On looping states this goes past 1, e.g. 2.25 during the third loop.
		float normalizedTime = Animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
		Animator.SetFloat("time", normalizedTime);
	}
}
