/*
 * Forwards a UI button press to the shared social manager's achievements view.
 */
using UnityEngine;

public class AchievementsButton : MonoBehaviour {

	public void ShowAchievements(){
		SocialManager.Instance.ShowAchievements();
	}
}
