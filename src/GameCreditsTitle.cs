/*
 * Credits heading component that stores the title passed to Init beside its label.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameCreditsTitle : MonoBehaviour
{
	public Text lbl_title;

	private string title;

	public void Init(string title_)
	{
		title = title_;
	}
}
