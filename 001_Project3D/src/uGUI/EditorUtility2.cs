/*
 * Declares an empty MonoBehaviour with no fields or behaviour.
 */
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;
using uGUI;

namespace uGUI
{
	public class EditorUtility2 : MonoBehaviour
	{

	}

}
