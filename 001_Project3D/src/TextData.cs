/*
 * ScriptableObject asset that only holds an array of text strings.
 */
using UnityEngine;

public class TextData : ScriptableObject 
{
    public string[] Data;    
}
