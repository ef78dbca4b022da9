/*
 * Forwards a pointer event to UI components. Scroll hands it to a ScrollRect on the object, and
 * Click sends a click to the first Button or Toggle found on the object or its nearest ancestor.
 * Both return whether a component took the event.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class VRGUI : MonoBehaviour {

	public bool popupLayer;
	public bool hud;
	private float height;
	private bool init = true;

	// Use this for initialization
	void Start () {
	
	}

	void OnEnable()
	{
		
	}

	
	void Update()
	{
		
	}

	bool Scroll(GameObject o,PointerEventData ped)
	{
		var scroller = o.GetComponent<ScrollRect>();
		if(scroller)
		{
			scroller.OnScroll(ped);
			return true;
		}
		return false;
	}

	bool Click(GameObject o, PointerEventData ped)
	{
		var button = o.GetComponent<UnityEngine.UI.Button>();
		if(button)
		{
			button.OnPointerClick(ped);
			return true;
		}

		var toggle = o.GetComponent<UnityEngine.UI.Toggle>();
		if(toggle)
		{
			toggle.OnPointerClick(ped);
			return true;
		}
		// The recursion climbs to the root, and returns false when no ancestor has either
		// component.
		if(o.transform.parent)
		{
			return Click(o.transform.parent.gameObject,ped);
		}

		return false;

	}
	
}
