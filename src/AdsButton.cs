/*
 * Drives a rewarded-ad button. Refresh runs on enable and when the app resumes from pause. It
 * checks whether either ad source has a video ready and whether the cooldown since the saved
 * last-ad time has passed, then turns the child CanvasGroup's interaction on or off. While a
 * cooldown remains, Update counts _timeLeft down as a minutes:seconds label and calls Refresh when
 * it reaches zero. ShowAd saves the current time as the last ad before the ad plays. Only a
 * finished ad adds _reward gold to the save data.
 */
using UnityEngine;
using UnityEngine.UI;

using System;

using UnityEngine.Events;
using UnityEngine.Advertisements;

using AppAdvisory.Ads;

public class AdsButton : MonoBehaviour {

	[SerializeField]
	private int _reward;

	private Button _button;
	[SerializeField]
	private Text _rewardText;

	private CanvasGroup _canvas;

	private bool _setup = false;

	private float _timeLeft;

	/// <summary>
	/// Caches the child Button and CanvasGroup once, including inactive children. The flag stops
	/// repeated Refresh calls from searching again.
	/// </summary>
	private void Setup() {
		if (_setup) {
			return;
		}

		_setup = true;
		_button = GetComponentInChildren<Button>(true);
		_canvas = GetComponentInChildren<CanvasGroup>(true);
	}

	void OnEnable() {
		Refresh();
	}

	void OnApplicationPause(bool pause) {
		if (!pause) {
			Refresh();
		}
	}

	private void Refresh() {
		Setup();

		if (!Advertisement.isInitialized) {
			Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID");
		}

		//Check if the ad is ready
		bool ready = Advertisement.IsReady() || AdsManager.instance.IsReadyRewardedVideo();

		DateTime now = DateTime.Now;
		DateTime lastAd = SaveManager.Instance.Data.LastAd;
		TimeSpan span = now - lastAd;

		double spanTime = span.TotalSeconds;
		print("Ad time passed: " + spanTime);

		// The cooldown comes from whichever of the game or menu managers exists. With neither, it
		// stays 0 and never blocks the button.
		float limitTime = 0;
		if (Manager.Instance) {
			limitTime = Manager.Instance.GameSetup.AdsTimeLimit;
		}
		else if (MainMenu.Instance) {
			limitTime = MainMenu.Instance.Setup.AdsTimeLimit;
		}
		if (spanTime < limitTime) {
			print("Ad time limit not reached");

			ready = false;
			// Example: a 300 s limit with 120 s elapsed sets _timeLeft to 180, so the first Update
			// frame shows 2:59 once that frame's delta is subtracted.
			_timeLeft = limitTime - (float)spanTime;
		}
		
		if (ready) {
			if (_canvas) {
				_canvas.interactable = true;
				_canvas.blocksRaycasts = true;
			}

			_rewardText.text = "+" + _reward.ToString();
		}
		else {
			if (_canvas) {
				_canvas.interactable = false;
				_canvas.blocksRaycasts = false;
			}
		}
	}

	public void ShowAd() {
		
		// Refuses while the countdown set by Refresh is still running.
		if (_timeLeft > 0) {
			print("Ad time limit not reached: " + _timeLeft);

			return;
		}

		if (Advertisement.IsReady()) {
			print("Saving last ad date: " + System.DateTime.Now);

			SaveManager.Instance.Data.LastAd = System.DateTime.Now;
			SaveManager.Instance.Save();

			// Since the last-ad time was just saved, this Refresh sets the full cooldown and
			// disables the button while the ad plays.
			Refresh();

			ShowOptions options = new ShowOptions { resultCallback = HandleShowResult };
			Advertisement.Show("rewardedVideo", options);
		}
		else if (AdsManager.Instance.IsReadyRewardedVideo()) {
			SaveManager.Instance.Data.LastAd = System.DateTime.Now;
			SaveManager.Instance.Save();

			Refresh();

			AdsManager.instance.ShowRewardedVideo((bool success) => { 

				if (success) {
					HandleShowResult(ShowResult.Finished);
				}
				else {
					HandleShowResult(ShowResult.Failed);
				}
			});
		}
	}

	private void HandleShowResult(ShowResult result) {
		switch (result)
		{
		case ShowResult.Finished:
			Debug.Log("The ad was successfully shown.");
			SaveManager.Instance.Data.Gold += _reward;
			SaveManager.Instance.Save();
			break;
		case ShowResult.Skipped:
			Debug.Log("The ad was skipped before reaching the end.");
			break;
		case ShowResult.Failed:
			Debug.LogError("The ad failed to be shown.");
			break;
		}
	}

	private void Update() {
		if (_timeLeft > 0) {
			_timeLeft -= Time.deltaTime;

			// Example: _timeLeft 125.4 gives minutes 2 and seconds 5, shown as 2:05.
			int minutes = Mathf.FloorToInt(_timeLeft / 60.0F);
			int seconds = Mathf.FloorToInt(_timeLeft - minutes * 60);
			string niceTime = string.Format("{0:0}:{1:00}", minutes, seconds);

			_rewardText.text = niceTime;

			if (_timeLeft <= 0) {
				Refresh();
			}
		}
	}
}
