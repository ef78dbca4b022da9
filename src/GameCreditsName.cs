/*
 * Credits row component that stores the name passed to Init beside its text label.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameCreditsName : MonoBehaviour
{
	public Text lbl_name;

	private string _name;

	public void Init(string name)
	{
		_name = name;
	}
}
