/*
 * Map button for one mission. Init shows the lock, the star requirement, completion and earned
 * stars from User data, and Update blinks the marker on the current level's item.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectMissionItemGUI : MonoBehaviour {
	public Text lbl_id;
	public GameObject locked;
	public Text StarsNeeded;
	[Space(8)]
	public GameObject completed;
	public GameObject[] stars;

	public GameObject completedImage;
	
	public Mission mission;
	Image marker;
	float t;
	
	public void Init(Mission m) {
		mission = m;

		completedImage = transform.FindChild ("completed.Image").gameObject;
		// Playable when ActLevel is at least the mission's level and the star requirement is met.
		bool MissionIsPilotable = User.ActLevel>m.Level-1 && User.CollectedStars>=m.unlockCondition.stars;
		
		locked.SetActive( !MissionIsPilotable );
		StarsNeeded.text = m.unlockCondition.stars.ToString();
		
		completed.SetActive(MissionIsPilotable && User.Missionrewards[m.Level]>0);
			// Rewards are bit flags: 2 lights the first star, 1 the second and 4 the third, so a
			// value of 3 lights the first two.
			stars[0].SetActive((User.Missionrewards[m.Level] & 2)==2);
		stars[1].SetActive((User.Missionrewards[m.Level] & 1)==1);
		stars[2].SetActive((User.Missionrewards[m.Level] & 4)==4);
		completedImage.SetActive(MissionIsPilotable && (User.Missionrewards[m.Level])>0);
		// Only the current level's item fetches a marker, and Update only blinks that one.
		if(User.ActLevel==mission.Level) {
			marker = transform.FindChild("marker").GetComponent<Image>();
		}
	}

	void Update()
	{
		if(mission == null || User.ActLevel!=mission.Level)return;
		t+=Time.unscaledDeltaTime;
		// Swaps the marker between green and white every half second of unscaled time.
		if(t>=0.5f)
		{
			t = 0;
			marker.color = marker.color==Color.green?Color.white:Color.green;
		}
		//to refresh Missionbutton GUI when language changes
		if(Time.frameCount%3==0 && lbl_id != null) {
			lbl_id.SetAllDirty();
		}
	}
}
