/*
 * Serializable pairing of a lookup ID with the UI Text component it fills.
 */
using UnityEngine.UI;

[System.Serializable]
public class LocalizedData
{
	public string ID;
	public Text textObject;
}
