/*
 * Shows one tutorial step: a title, a description, two touch-area highlights and optional swipe
 * arrows. Init sets the text and picks each side's look from a code. Update then blinks both sides
 * while the left code is 2, which is also the value before any Init. Awake turns every border
 * object on, and Start turns them all off again.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialGUI : GUIPopup
{

	public Sprite ReleasedImage;
	public Sprite HeldImage;

	[Space(8)] public Image LeftSide;

	public Image RightSide;

	public GameObject SwiperightImage;
	public GameObject SwipeleftImage;
	public GameObject SwipeupImage;
	public GameObject SwipedownImage;

	public GameObject Finger;

	public GameObject border_capacity;
	public GameObject border_money;
	public GameObject border_time;
	public GameObject border_mission;
	public GameObject border_weapons;
	public GameObject border_radar;
	public GameObject border_hpbar;
	public GameObject border;

	[Space(8)] public Text Title;

	public Text Description;

	float blink;
	[Space(8)] public float blinkSpeed = 0.25f;

	int _leftTouch = 2;
	int _rightTouch = 2;

	Color alpha0 = new Color (1f, 1f, 1f, 0f);
	Color alpha1 = new Color (1f, 1f, 1f, 0.25f);
	Color alpha2 = new Color (1f, 1f, 1f, 0.75f);

	void Awake(){
		border_capacity.SetActive (true);
		border_money.SetActive (true);
		border_time.SetActive (true);
		border_mission.SetActive (true);
		border_weapons.SetActive (true);
		border_radar.SetActive (true);
		border_hpbar.SetActive (true);
		border.SetActive (true);
	}

	void Start ()
	{
		border_capacity.SetActive (false);
		border_money.SetActive (false);
		border_time.SetActive (false);
		border_mission.SetActive (false);
		border_weapons.SetActive (false);
		border_radar.SetActive (false);
		border_hpbar.SetActive (false);
		border.SetActive (false);
	}

	/// <summary>
	/// Touch codes per side: 1 shows it at 0.75 alpha, 0 keeps it active but fully transparent, and
	/// any negative value hides it. -3 or -4 also show a swipe arrow: left -3 left, right -3 right,
	/// left -4 up, right -4 down. Codes above 1 leave the side as it was, and a left code of 2 also
	/// starts the blink in Update.
	/// </summary>
	public void Init (string title, string desc, int leftTouch, int rightTouch)
	{
		Title.text = title;
		Description.text = desc;
		_leftTouch = leftTouch;
		_rightTouch = rightTouch;

		if (_leftTouch == 1)
		{
			LeftSide.gameObject.SetActive (true);
			LeftSide.color = alpha2;
		}
		else if (_leftTouch == 0)
		{
			LeftSide.gameObject.SetActive (true);
			LeftSide.color = alpha0;
		}
		else if (_leftTouch < 0)
		{
			LeftSide.gameObject.SetActive (false);
		}

		if (_rightTouch == 1)
		{
			RightSide.gameObject.SetActive (true);
			RightSide.color = alpha2;
		}
		else if (_rightTouch == 0)
		{
			RightSide.gameObject.SetActive (true);
			RightSide.color = alpha0;
		}
		else if (_rightTouch < 0)
		{
			RightSide.gameObject.SetActive (false);
		}


		SwiperightImage.SetActive (_rightTouch == -3);
		SwipeleftImage.SetActive (_leftTouch == -3);
		SwipeupImage.SetActive (_leftTouch == -4);
		SwipedownImage.SetActive (_rightTouch == -4);


	}

	void Update ()
	{
		if (_leftTouch == 2)
		{
			// Unscaled time keeps the blink running while Time.timeScale is 0. With blinkSpeed
			// 0.25 the colour flips about every quarter second between 0.25 and 0.75 alpha,
			// reactivating either side if hidden, and the right side copies the left.
			blink += Time.unscaledDeltaTime;
			if (blink > blinkSpeed)
			{
				if (!LeftSide.gameObject.activeSelf)
				{
					LeftSide.gameObject.SetActive (true);
				}
				if (!RightSide.gameObject.activeSelf)
				{
					RightSide.gameObject.SetActive (true);
				}
				LeftSide.color = (LeftSide.color == alpha1) ? alpha2 : alpha1;
				RightSide.color = LeftSide.color;
				blink = 0F;
			}
		}

		base.Update ();
	}

	void OnClose ()
	{
	
	}

}
