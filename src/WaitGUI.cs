/*
 * Shows a waiting indicator. Init picks the coin image, or the cloud with its save or load image,
 * by an exact, case-sensitive match on a non-null type, and any other string leaves the current
 * images as they are.
 */
using UnityEngine;
using UnityEngine.UI;

public class WaitGUI : MonoBehaviour {

	public Image coin;
	public GameObject cloud;
	public Image load;
	public Image save;


	public void Init(string type){
		if (type.Equals ("coin")) {
			coin.enabled = true;
			cloud.SetActive (false);
			load.enabled = false;
			save.enabled = false;
		} else {
			if (type.Equals ("cloudsave")) {
				coin.enabled = false;
				cloud.SetActive (true);
				load.enabled = false;
				save.enabled = true;
			} else {
				if (type.Equals ("cloudload")) {
					coin.enabled = false;
					cloud.SetActive (true);
					load.enabled = true;
					save.enabled = false;
				}
			}
		}

	}

	protected virtual void Start () 
	{
		
	}

	protected void Update ()
	{
		
	}

	public void OnClose ()
	{
		CGame.popupLayer.CloseWaitGUI ();
	}

	 
}
