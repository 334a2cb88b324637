/*
 * Drives the in-game interface of a Unity scene: the level intro with power-up selection, the
 * score and life HUD, the dead, level-completed and level-failed screens, the settings panel, and
 * the buttons that start ads, purchases, sharing and outside pages. It sits beside a GameManager,
 * CanvasManager, UnityPurchaser and NativeShare on the same GameObject and reaches them through
 * GetComponent, while gold, highscore and no-ads state come from the static
 * GameControl.gameControl. Screens are shown and hidden by coroutines that scale or fade elements
 * on unscaled time, with their buttons disabled until the animation ends. Rewarded-video results
 * arrive through callbacks registered in Start, and the vidForPowerUp field carries the reward a
 * video was started for from the click to the reward callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameUIManager : MonoBehaviour {

	/// <summary>
	/// The life panel is lifes * LIFE_WIDTH wide plus LIFE_PADDING for each whole life; see
	/// UpdateLifes.
	/// </summary>
	private const float LIFE_WIDTH = 40f;
	private const float LIFE_PADDING = 2f;
	/// <summary>
	/// Seconds for the dead-screen fade in and out, also reused as the pause between stars and
	/// before the power-up video button on the result screens.
	/// </summary>
	private const float FADE_IN_AND_OUT_DEAD_ELEMENTS = 0.4f;

	[SerializeField]
	private GameObject activePowerUpPrefab;

	// LEVEL INTRO
	[SerializeField]
	private GameObject levelIntroPanel;
	[SerializeField]
	private GameObject levelText;
	[SerializeField]
	private GameObject levelNameText;
	[SerializeField]
	private GameObject levelGoalText;
	[SerializeField]
	private GameObject powerUpOnePanel;
	[SerializeField]
	private GameObject powerUpTwoPanel;
	[SerializeField]
	private GameObject powerUpThreePanel;

	// GAME
	[SerializeField]
	private GameObject activePowerUpsPanel;
	[SerializeField]
	private GameObject scoreTextObj;
	[SerializeField]
	private GameObject lifesPanelObj;
	[SerializeField]
	private GameObject instructionsTextObj;

	// DEAD
	[SerializeField]
	private GameObject deadPanelObj;
	[SerializeField]
	private GameObject watchVideoButtonObj;
	[SerializeField]
	private GameObject totalGoldTextObj;
	[SerializeField]
	private GameObject goldEarnedTextObj;
	[SerializeField]
	private GameObject highscoreTextObj;
	[SerializeField]
	private GameObject deadScoreTextObj;
	[SerializeField]
	private GameObject smallGoldCollectedTextObj;
	[SerializeField]
	private GameObject mediumGoldCollectedTextObj;
	[SerializeField]
	private GameObject largeGoldCollectedTextObj;
	[SerializeField]
	private GameObject smallGoldWorthTextObj;
	[SerializeField]
	private GameObject mediumGoldWorthTextObj;
	[SerializeField]
	private GameObject largeGoldWorthTextObj;
	[SerializeField]
	private GameObject totalGoldWorthTextObj;

	// GOLD COUNTER
	[SerializeField]
	private GameObject goldCounterPanel;

	// GOLD GAINED
	[SerializeField]
	private GameObject goldEarnedPanel;

	// LEVEL COMPLETE
	[SerializeField]
	private GameObject levelCompletedPanel;

	// LEVEL FAILED
	[SerializeField]
	private GameObject levelFailedPanel;

	// SETTINGS PANEL
	[SerializeField]
	private GameObject settingsPanel;
	[SerializeField]
	private GameObject musicToggle;
	[SerializeField]
	private GameObject sfxToggle;
	[SerializeField]
	private GameObject removeAdsBigButton;
	[SerializeField]
	private GameObject restorePurchasesButton;

	// SOCIAL MEDIA BUTTONS
	[SerializeField]
	private GameObject igButton;
	[SerializeField]
	private GameObject fbButton;
	[SerializeField]
	private GameObject twtButton;
	[SerializeField]
	private GameObject rateButton;

	/// <summary>
	/// The reward the next rewarded video grants: 0 pays gold, while 1 to 3 picks the power-up for
	/// a replay. It is set by OnWatchVideoForPowerUpButtonClicked and cleared after the reward,
	/// when the video closes, or when no video is loaded.
	/// </summary>
	private int vidForPowerUp;


	private GameManager gameManager;
	/// <summary>
	/// Ad provider built in Start; every ad call in this class goes through it, so those methods
	/// rely on Start having run first.
	/// </summary>
	public IAdvertisements advertisements;

	// Use this for initialization
	void Start () {
		// Ads are set up first so that all three callbacks are registered before any video or
		// interstitial can be shown.
		advertisements = new GoogleAdmob ();
		advertisements.Initialize ();
		advertisements.InitializeInterstitialAdCallbacks (OnInterstitialAdShowing);
		advertisements.InitializeRewardVideoCallbacks (OnRewardVideoShowing, GrantRewardForWatchingVideo, OnRewardVideoClosed);

		gameManager = GetComponent<GameManager>();

		// Loads the saved mute flags, the no-ads state and the social reward flags into the
		// settings controls.
		InitializeSettingsPanel ();
	}

	public void OnCanvasOpened () {
		UpdateGoldCount ();
	}

	// SCORE UPDATE
	public void UpdateScore (int score, int goal) {
		// With a goal the HUD shows progress, e.g. score 7 and goal 20 gives "7/20"; a goal of 0
		// or less shows the bare score.
		if (goal > 0) {
			scoreTextObj.GetComponent<Text> ().text = score.ToString() + "/" + goal.ToString();
		} else {
			scoreTextObj.GetComponent<Text> ().text = score.ToString();
		}
	}

	// LIFE UPDATE
	public void UpdateLifes(float lifes) {
		// change width of life panel to show more or less lifes on panel
		RectTransform panelRect = lifesPanelObj.GetComponent<RectTransform> ();
		float height = panelRect.sizeDelta.y;
		// A fractional life widens the panel by part of a slot but gets no padding, e.g. 2.5 lives
		// gives 2.5*40 + 2*2 = 104.
		float width = lifes * LIFE_WIDTH;
		width = width + (Mathf.FloorToInt (lifes) * LIFE_PADDING);
		panelRect.sizeDelta = new Vector2 (width, height);
	}

	// GOLD UPDATE
	public void UpdateGoldCount () {
		totalGoldTextObj.GetComponent<Text> ().text = GameControl.gameControl.GetValuta ().ToString();
	}
		
	// Updates the UI to represent the set-up of the current game
	public void OnShowWaitingToPlay(LevelSetup setup) {
		scoreTextObj.SetActive (true);
		lifesPanelObj.SetActive (true);
		// A null setup hides the power-up strip just like a setup with none active; the null check
		// must come first because IsAnyPowerUpActive reads the setup's flags.
		if (setup != null && IsAnyPowerUpActive (setup)) {
			activePowerUpsPanel.SetActive (true);
			ShowActivePowerUps (setup);
		} else {
			activePowerUpsPanel.SetActive (false);
		}		
		instructionsTextObj.SetActive (true);
	}

	private bool IsAnyPowerUpActive(LevelSetup setup) {
		return setup.PowerUpOneActivated || setup.PowerUpTwoActivated || setup.PowerUpThreeActivated;
	}

	// Show active power ups in top of the screen
	private void ShowActivePowerUps(LevelSetup setup) {
		// Each active power-up takes the next free slot, so icons stack without gaps: with only
		// the second and third active, the rock icon sits in slot 0 and the life icon in slot 1.
		int positionAdjustment = 0;
		if (setup.PowerUpOneActivated) {
			Sprite image = Resources.Load<Sprite>("PowerUps/PowerUpGold");
			CreateActivePowerUpElement (image, positionAdjustment);
			positionAdjustment++;
		}
		if (setup.PowerUpTwoActivated) {
			Sprite image = Resources.Load<Sprite>("PowerUps/PowerUpRock");
			CreateActivePowerUpElement (image, positionAdjustment);
			positionAdjustment++;
		}
		if (setup.PowerUpThreeActivated) {
			Sprite image = Resources.Load<Sprite>("PowerUps/PowerUpLife");
			CreateActivePowerUpElement (image, positionAdjustment);
			positionAdjustment++;
		}
	}

	// Create active power up element in top of screen
	private void CreateActivePowerUpElement(Sprite image, int position) {
		GameObject powerUp = Instantiate (activePowerUpPrefab, activePowerUpsPanel.transform);
		powerUp.GetComponent<Image> ().sprite = image;
		// Slot index times 34 gives the vertical offset inside the panel, e.g. slot 2 sits at y =
		// 68; RemoveActivePowerUpsPanel destroys these icons again.
		powerUp.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (0f, position * 34);
	}

	// Shows level info and power up selection
	public void ShowLevelSetup(Level level) {
		levelIntroPanel.SetActive (true);
		levelText.GetComponent<Text> ().text = "LEVEL " + level.LevelNr;
		levelNameText.GetComponent<Text> ().text = level.Name;
		levelGoalText.GetComponent<Text> ().text = "GOAL: " + level.Goal;
		// Each select panel prepares itself for the new level; HideLevelSetupAndStartGame reads
		// their choices back.
		powerUpOnePanel.GetComponent<GamePowerUpSelectBehaviour> ().Setup ();
		powerUpTwoPanel.GetComponent<GamePowerUpSelectBehaviour> ().Setup ();
		powerUpThreePanel.GetComponent<GamePowerUpSelectBehaviour> ().Setup ();

		// animate power up panel
		StartCoroutine(PopInElement (levelIntroPanel.transform.Find ("PowerUpsPanel").GetComponent<RectTransform> (), 0.3f));
		StartCoroutine(PopInElement (levelIntroPanel.transform.Find ("StartButton").GetComponent<RectTransform> (), 0.3f));
	}

	// On start level button pressed
	public void OnPlayLevelButtonClicked() {
		// The start button is disabled at once so that a second click cannot start the level twice
		// during the 0.2 s pop-out; HideLevelSetupAndStartGame turns it back on.
		levelIntroPanel.transform.Find ("StartButton").GetComponent<Button> ().enabled = false;
		StartCoroutine (HideLevelSetupAndStartGame ());
	}

	public IEnumerator HideLevelSetupAndStartGame() {
		// The selections must be read here, before ResetLevelSetup clears them a few steps later.
		bool powerUpOneActivated = powerUpOnePanel.GetComponent<GamePowerUpSelectBehaviour> ().IsPowerUpSelected ();
		bool powerUpTwoActivated = powerUpTwoPanel.GetComponent<GamePowerUpSelectBehaviour> ().IsPowerUpSelected ();
		bool powerUpThreeActivated = powerUpThreePanel.GetComponent<GamePowerUpSelectBehaviour> ().IsPowerUpSelected ();

		// animate power up panel
		StartCoroutine(PopOutElement (levelIntroPanel.transform.Find ("PowerUpsPanel").GetComponent<RectTransform> (), 0.2f));
		StartCoroutine(PopOutElement (levelIntroPanel.transform.Find ("StartButton").GetComponent<RectTransform> (), 0.2f));

		// This realtime wait matches the 0.2 s pop-out, so the panel is hidden only after its
		// elements have shrunk.
		yield return new WaitForSecondsRealtime (0.2f);

		// The button is re-enabled while the panel is still active, so it works the next time the
		// intro is shown.
		levelIntroPanel.transform.Find ("StartButton").GetComponent<Button> ().enabled = true;

		ResetLevelSetup ();
		levelIntroPanel.SetActive (false);
		gameManager.StartLevel (new LevelSetup (powerUpOneActivated, powerUpTwoActivated, powerUpThreeActivated));
	}

	public void OnMenuButtonClicked () {
		// The level is torn down first, then every game panel is hidden, so nothing is left
		// showing when the menu canvas returns.
		gameManager.DestroyLevelInstantly ();
		lifesPanelObj.SetActive (false);
		ResetLevelSetup ();
		levelIntroPanel.SetActive (false);
		OnHideDeadInstantly ();		
		levelCompletedPanel.SetActive (false);
		levelFailedPanel.SetActive (false);
		scoreTextObj.SetActive (false);
		GetComponent<CanvasManager> ().SetGameCanvas (false);
		GetComponent<CanvasManager> ().SetMenuCanvas (true);
	}

	private void ResetLevelSetup() {
		powerUpOnePanel.GetComponent<GamePowerUpSelectBehaviour> ().ResetPowerUpSelected ();
		powerUpTwoPanel.GetComponent<GamePowerUpSelectBehaviour> ().ResetPowerUpSelected ();
		powerUpThreePanel.GetComponent<GamePowerUpSelectBehaviour> ().ResetPowerUpSelected ();
	}

	public void OnShowPlaying() {
		instructionsTextObj.SetActive (false);
	}

	/// <summary>
	/// Fills the dead screen. Each gold size shows its count and count times worth, e.g. 3 medium
	/// gold worth 5 each shows 3 and 15; the total line and the "+" gold line both show totalScore.
	/// </summary>
	public void OnShowDead(int totalScore, int smallGoldCollected, int mediumGoldCollected, int largeGoldCollected, int worthSmallGold, int worthMediumGold, int worthLargeGold) {
		scoreTextObj.SetActive (false);
		lifesPanelObj.SetActive(false);

		deadScoreTextObj.GetComponent<Text> ().text = "SCORE " + totalScore;
		smallGoldCollectedTextObj.GetComponent<Text> ().text = smallGoldCollected.ToString ();
		mediumGoldCollectedTextObj.GetComponent<Text> ().text = mediumGoldCollected.ToString ();
		largeGoldCollectedTextObj.GetComponent<Text> ().text = largeGoldCollected.ToString ();
		smallGoldWorthTextObj.GetComponent<Text> ().text = (smallGoldCollected * worthSmallGold).ToString ();
		mediumGoldWorthTextObj.GetComponent<Text> ().text = (mediumGoldCollected * worthMediumGold).ToString ();
		largeGoldWorthTextObj.GetComponent<Text> ().text = (largeGoldCollected * worthLargeGold).ToString ();
		totalGoldWorthTextObj.GetComponent<Text> ().text = totalScore.ToString ();

		UpdateGoldCount ();
		goldEarnedTextObj.GetComponent<Text>().text = "+" + totalScore;
		highscoreTextObj.GetComponent<Text>().text = "BEST " + GameControl.gameControl.GetHighscore();

		// The video button is shown again on every death; OnRewardVideoShowing hides it once a
		// video starts.
		watchVideoButtonObj.SetActive (true);

		StartCoroutine (FadeInDeadElements ());
	}

	/// <summary>
	/// Coroutine for the result after a level: on success it shows the completed panel with stars,
	/// an optional reward and a next-level button, otherwise the failed panel with optional ad
	/// buttons.
	/// </summary>
	public IEnumerator OnLevelCompleted(int levelNr, bool success, int stars, int goldEarned, int rewardGold) {
		UpdateGoldCount ();
		// The "+" figure adds level gold to reward gold, e.g. 120 earned and a 50 reward shows
		// "+170".
		goldEarnedTextObj.GetComponent<Text>().text = "+" + (goldEarned + rewardGold);

		goldCounterPanel.SetActive (true);
		goldEarnedPanel.SetActive (true);

		if (success) {
			levelCompletedPanel.SetActive (true);
			Transform completedText = levelCompletedPanel.transform.Find ("LevelCompletedText");
			completedText.GetComponent<Text> ().text = "LEVEL " + levelNr + " COMPLETED!";
			Transform infoPanel = levelCompletedPanel.transform.Find ("InfoPanel");
			GameObject nextLvlButton = infoPanel.Find ("NextButton").gameObject;
			// The next button appears only when LevelsManager returns a level numbered one higher.
			nextLvlButton.SetActive (new LevelsManager ().GetLevel (levelNr + 1) != null);

			// The buttons are gathered once and disabled so none can be pressed during the star
			// animation; the same array is re-enabled at the end.
			Button[] buttons = infoPanel.GetComponentsInChildren<Button> ();
			SetButtonStates (buttons, false);

			Transform starsPanel = infoPanel.Find ("StarsPanel");
			GameObject starOne = starsPanel.Find ("StarOne").gameObject;
			GameObject starTwo = starsPanel.Find ("StarTwo").gameObject;
			GameObject starThree = starsPanel.Find ("StarThree").gameObject;
			GameObject wellDoneText = infoPanel.Find ("WellDoneText").gameObject;
			GameObject videoButton = levelCompletedPanel.transform.Find ("WatchVideoButton").gameObject;

			// disable all elements
			wellDoneText.SetActive (false);
			starOne.SetActive (false);
			starTwo.SetActive (false);
			starThree.SetActive (false);

			// pop in panels
			StartCoroutine(PopInElement (completedText.GetComponent<RectTransform> (), 0.2f));
			StartCoroutine(PopInElement (infoPanel.GetComponent<RectTransform> (), 0.2f));
			// The video button appears only if a rewarded ad is loaded at this moment.
			if (advertisements.IsRewardedAdLoaded()) {
				videoButton.SetActive (true);
				StartCoroutine(PopInElement (videoButton.GetComponent<RectTransform> (), 0.2f));
			} else {
				videoButton.SetActive (false);
			}
			GameObject levelRewardPanel = levelCompletedPanel.transform.Find ("LevelRewardPanel").gameObject;
			// A reward of 0 or less hides the reward panel entirely.
			if (rewardGold > 0) {
				levelRewardPanel.SetActive (true);
				levelRewardPanel.transform.Find ("GoldRewardPanel").Find ("RewardText").GetComponent<Text> ().text = "+" + rewardGold;
				StartCoroutine(PopInElement (levelRewardPanel.GetComponent<RectTransform> (), 0.2f));
			} else {
				levelRewardPanel.SetActive (false);
			}


			// animate stars
			yield return new WaitForSecondsRealtime(0.5f);
			// After a 0.5 s pause the stars appear one by one, each followed by a 0.4 s wait, so
			// with 2 stars the compliment shows about 1.3 s in. Counts above 3 show three stars
			// and 0 or less show none.
			if (stars >= 1) {
				starOne.SetActive (true);
				StartCoroutine(PopInElement (starOne.GetComponent<RectTransform> (), 0.2f));
				yield return new WaitForSecondsRealtime(FADE_IN_AND_OUT_DEAD_ELEMENTS);
			}
			if (stars >= 2) {
				starTwo.SetActive (true);
				StartCoroutine(PopInElement (starTwo.GetComponent<RectTransform> (), 0.2f));
				yield return new WaitForSecondsRealtime(FADE_IN_AND_OUT_DEAD_ELEMENTS);
			}
			if (stars >= 3) {
				starThree.SetActive (true);
				StartCoroutine(PopInElement (starThree.GetComponent<RectTransform> (), 0.2f));
				yield return new WaitForSecondsRealtime(FADE_IN_AND_OUT_DEAD_ELEMENTS);
			}

			// The compliment matches the star count; see GetComplimentForStars.
			wellDoneText.GetComponent<Text> ().text = GetComplimentForStars (stars);
			wellDoneText.SetActive (true);
			StartCoroutine(PopInElement (wellDoneText.GetComponent<RectTransform> (), 0.2f));

			SetButtonStates (buttons, true);
		} else {
			levelFailedPanel.SetActive (true);
			Transform infoPanel = levelFailedPanel.transform.Find ("InfoPanel");
			Button[] buttons = infoPanel.GetComponentsInChildren<Button> ();
			// As on success, the failed panel's buttons stay disabled until the last animation
			// step.
			SetButtonStates (buttons, false);

			// setup
			GameObject failedText = infoPanel.transform.Find ("FailedText").gameObject;
			failedText.GetComponent<Text> ().text = "LEVEL " + levelNr + " FAILED";
			failedText.SetActive (false);

			GameObject videoButton = levelFailedPanel.transform.Find ("WatchVideoButton").gameObject;
			GameObject videoForPowerUpButton = infoPanel.transform.Find ("VideoForPowerUp").gameObject;

			// Ad availability is read once, so the video button and the power-up offer agree for
			// the whole sequence.
			bool adReady = advertisements.IsRewardedAdLoaded ();
			videoForPowerUpButton.SetActive (false);
			// select power up for reward on fail for next level

			if (adReady) {
				// Listeners are cleared first because the same button is reused on every failure;
				// without this, earlier power-up choices would pile up on a single click.
				videoForPowerUpButton.GetComponent<Button> ().onClick.RemoveAllListeners ();
				// Integer Range excludes its upper bound, so the power-up is 1, 2 or 3 with equal
				// chance; the chosen number later becomes vidForPowerUp.
				int powerUpToReward = UnityEngine.Random.Range (1, 4);
				switch (powerUpToReward) {
				case 1:
					videoForPowerUpButton.GetComponent<Button> ().image.sprite = Resources.Load<Sprite> ("PowerUps/ReplayWithPowerUpGold");
					videoForPowerUpButton.GetComponent<Button> ().onClick.AddListener (() => { OnWatchVideoForPowerUpButtonClicked(1); });
					break;
				case 2:
					videoForPowerUpButton.GetComponent<Button> ().image.sprite = Resources.Load<Sprite> ("PowerUps/ReplayWithPowerUpRock");
					videoForPowerUpButton.GetComponent<Button> ().onClick.AddListener (() => { OnWatchVideoForPowerUpButtonClicked(2); });
					break;
				case 3:
					videoForPowerUpButton.GetComponent<Button> ().image.sprite = Resources.Load<Sprite> ("PowerUps/ReplayWithPowerUpLife");
					videoForPowerUpButton.GetComponent<Button> ().onClick.AddListener (() => { OnWatchVideoForPowerUpButtonClicked(3); });
					break;
				}
			}

			// pop in panels
			StartCoroutine(PopInElement (infoPanel.GetComponent<RectTransform> (), 0.2f));
			if (adReady) {
				videoButton.SetActive (true);
				StartCoroutine(PopInElement (videoButton.GetComponent<RectTransform> (), 0.2f));
			} else {
				videoButton.SetActive (false);
			}

			// show failed text
			yield return new WaitForSecondsRealtime(0.2f);
			// The failed text pops in 0.2 s after the info panel. The power-up offer follows only
			// after the text's own pop-in and a further 0.4 s wait.
			failedText.SetActive (true);
			yield return StartCoroutine(PopInElement (failedText.GetComponent<RectTransform> (), 0.2f));
			if (adReady) {
				yield return new WaitForSecondsRealtime(FADE_IN_AND_OUT_DEAD_ELEMENTS);
				videoForPowerUpButton.SetActive (true);
				yield return StartCoroutine(PopInElement (videoForPowerUpButton.GetComponent<RectTransform> (), 0.2f));
			}

			SetButtonStates (buttons, true);
		}
		yield return null;
	}

	/// <summary>
	/// Records which power-up the video is for, then takes the normal video path; if no video is
	/// loaded, OnWatchVideoButtonClicked clears the choice again.
	/// </summary>
	private void OnWatchVideoForPowerUpButtonClicked(int powerup) {
		vidForPowerUp = powerup;
		OnWatchVideoButtonClicked ();
	}

	/// <summary>
	/// Picks a random phrase from the list for 1, 2 or 3 stars; any other count, 0 included, gets
	/// the fixed default.
	/// </summary>
	private string GetComplimentForStars(int stars) {
		switch (stars) {
		case 1:
			string[] ones = new string[]{ "GOOD JOB", "WELL PLAYED", "NICELY DONE" };
			return ones [UnityEngine.Random.Range (0, ones.Length)];
		case 2:
			string[] twos = new string[]{ "WELL DONE!", "GREAT JOB!", "NICE!", "GREAT!" };
			return twos [UnityEngine.Random.Range (0, twos.Length)];
		case 3:
			string[] threes = new string[]{ "AMAZING!", "PERFECT!", "AWESOME!", "YOU ROCK!" };
			return threes [UnityEngine.Random.Range (0, threes.Length)];
		default:
			return "GOOD JOB!";
		}
	}

	/// <summary>
	/// Pops out whichever result panel is active and waits 0.2 s before hiding it; if neither is
	/// active the HUD is hidden at once. The HUD parts and power-up icons are cleared in both
	/// cases.
	/// </summary>
	public IEnumerator OnHideLevelCompleted () {
		if (levelCompletedPanel.activeInHierarchy) {
			StartCoroutine(PopOutElement (levelCompletedPanel.transform.Find ("InfoPanel").GetComponent<RectTransform> (), 0.2f));

			GameObject vidButton = levelCompletedPanel.transform.Find ("WatchVideoButton").gameObject;
			if (vidButton.activeInHierarchy) {
				StartCoroutine (PopOutElement (vidButton.GetComponent<RectTransform> (), 0.2f));
			}
			yield return new WaitForSecondsRealtime (0.2f);
			levelCompletedPanel.SetActive (false);
		} else if (levelFailedPanel.activeInHierarchy) {
			StartCoroutine(PopOutElement (levelFailedPanel.transform.Find ("InfoPanel").GetComponent<RectTransform> (), 0.2f));

			GameObject vidButton = levelFailedPanel.transform.Find ("WatchVideoButton").gameObject;
			if (vidButton.activeInHierarchy) {
				StartCoroutine (PopOutElement (vidButton.GetComponent<RectTransform> (), 0.2f));
			}
			yield return new WaitForSecondsRealtime (0.2f);
			levelFailedPanel.SetActive (false);
		}
		lifesPanelObj.SetActive(false);		
		goldCounterPanel.SetActive (false);
		goldEarnedPanel.SetActive (false);
		scoreTextObj.SetActive (false);
		RemoveActivePowerUpsPanel ();
	}

	/// <summary>
	/// Raises the alpha of every renderer in the dead screen and both gold panels together over
	/// about 0.4 s of unscaled time, so the fade runs whatever Time.timeScale is; the buttons are
	/// enabled only once it ends.
	/// </summary>
	private IEnumerator FadeInDeadElements() {
		deadPanelObj.SetActive (true);
		goldCounterPanel.SetActive (true);
		goldEarnedPanel.SetActive (true);
		float timer = 0f;
		while (timer < 1f) {
			// Dividing by the duration turns elapsed seconds into progress, e.g. a 0.02 s frame
			// adds 0.05.
			timer += Time.unscaledDeltaTime / FADE_IN_AND_OUT_DEAD_ELEMENTS;
			foreach (CanvasRenderer renderer in deadPanelObj.GetComponentsInChildren<CanvasRenderer> ()) {
				renderer.SetAlpha (timer);
			}
			foreach (CanvasRenderer renderer in goldCounterPanel.GetComponentsInChildren<CanvasRenderer> ()) {
				renderer.SetAlpha (timer);
			}
			foreach (CanvasRenderer renderer in goldEarnedPanel.GetComponentsInChildren<CanvasRenderer> ()) {
				renderer.SetAlpha (timer);
			}
			yield return null;
		}
		SetButtonStates (deadPanelObj.GetComponentsInChildren<Button> (), true);
	}

	/// <summary>
	/// Reverse of FadeInDeadElements: the buttons are disabled first so nothing can be pressed
	/// while fading, then the panels are deactivated and the HUD is cleared.
	/// </summary>
	public IEnumerator OnHideDead() {
		SetButtonStates (deadPanelObj.GetComponentsInChildren<Button> (), false);
		float timer = 1f;
		while (timer > 0f) {
			timer -= Time.unscaledDeltaTime / FADE_IN_AND_OUT_DEAD_ELEMENTS;
			foreach (CanvasRenderer renderer in deadPanelObj.GetComponentsInChildren<CanvasRenderer> ()) {
				renderer.SetAlpha (timer);
			}
			foreach (CanvasRenderer renderer in goldCounterPanel.GetComponentsInChildren<CanvasRenderer> ()) {
				renderer.SetAlpha (timer);
			}
			foreach (CanvasRenderer renderer in goldEarnedPanel.GetComponentsInChildren<CanvasRenderer> ()) {
				renderer.SetAlpha (timer);
			}
			yield return null;
		}
		deadPanelObj.SetActive (false);
		goldCounterPanel.SetActive (false);
		goldEarnedPanel.SetActive (false);
		scoreTextObj.SetActive (false);
		RemoveActivePowerUpsPanel ();
	}

	/// <summary>
	/// Reaches the same end state as OnHideDead without the fade, for leaving straight to the menu.
	/// </summary>
	public void OnHideDeadInstantly () {
		deadPanelObj.SetActive (false);
		goldCounterPanel.SetActive (false);
		goldEarnedPanel.SetActive (false);
		scoreTextObj.SetActive (false);
		RemoveActivePowerUpsPanel ();
	}
		
	private void RemoveActivePowerUpsPanel() {
		// Destroy takes effect at the end of the frame, so childCount stays the same during the
		// loop and every icon is reached.
		for (int index = 0; index < activePowerUpsPanel.transform.childCount; index++) {
			Destroy (activePowerUpsPanel.transform.GetChild (index).gameObject);
		}
		activePowerUpsPanel.SetActive (false);
	}

	/// <summary>
	/// Toggles only the Button component, so the elements stay visible but ignore clicks.
	/// </summary>
	private void SetButtonStates(Button[] buttons, bool state) {
		foreach (Button button in buttons) {
			button.enabled = state;
		}
	}

	///------------------
	/// Clicked buttons
	///------------------

	public void OnShareButtonClicked() {
		StartCoroutine (ShareScore());
	}

	private IEnumerator ShareScore() {
		// The text depends on the mode: quick play shares the score, a won level its number, and a
		// lost level both.
		string shareText = string.Empty;
		if (gameManager.IsQuickPlay()) {
			shareText = "I just scored " + gameManager.score + " points in 'Gold Crush'! Can you do better?";
		} else if (gameManager.LevelSuccess()) {
			shareText = "I just completed level " + gameManager.GetCurrentLevelNr () + " in 'Gold Crush'!";
		} else {
			shareText = "I just scored " + gameManager.score + " points in level " + gameManager.GetCurrentLevelNr () + " of 'Gold Crush'! Can you do better?";
		}
		// On Android, storage permission is requested before sharing. The coroutine waits until
		// either callback fires, and sharing goes ahead whether the permission was granted or
		// denied.
		if (!AndroidPermissionsManager.IsPermissionGranted ("android.permission.WRITE_EXTERNAL_STORAGE")) {
			bool permissionRequestFinished = false;
			AndroidPermissionsManager.RequestPermission(new []{"android.permission.WRITE_EXTERNAL_STORAGE"}, new AndroidPermissionCallback(
				grantedPermission => {
					permissionRequestFinished = true;
				},
				deniedPermission => {
					permissionRequestFinished = true;
				}));
			yield return new WaitWhile(() => !permissionRequestFinished);
		}

		GetComponent<NativeShare>().ShareScore(shareText);
		yield return null;
	}

	public void OnLeaderbordButtonClicked() {
		// For a signed-out player this click only signs in; the leaderboard opens on a later
		// click.
		if (gameManager.gameService.IsSignedIn ()) {
			gameManager.gameService.OpenLeaderbord ();
		} else {
			gameManager.gameService.SignIn ();
		}
	}

	public void OnNoAdsButtonClicked() {
		GetComponent<UnityPurchaser> ().PurchaseNoAds ();
	}

	public void OnShopButtonClicked() {
		StartCoroutine (GetComponent<CanvasManager> ().OpenShopCanvas ());
	}

	public void OnWatchVideoButtonClicked() {
		// Don't show video ad in UnityEditor
		if (Application.isEditor) {
			return;
		}

		if (advertisements.IsRewardedAdLoaded ()) 
        {
			// The loading circle stays up until OnRewardVideoShowing hides it.
			GetComponent<CanvasManager>().ShowLoadingCircle();
			advertisements.ShowRewardVideo ();
		} else {
			// No video shows, so a power-up choice made for it is dropped.
			vidForPowerUp = 0;
		}
	}

	public void OnPlayNextLevelButtonClicked() {
		// An interstitial shows on every next-level click unless ads are removed, and the next
		// level starts either way.
		if (!GameControl.gameControl.IsNoAdsActive () && advertisements.IsInterstitialAdLoaded ()) 
        {
			ShowInterstitialAd ();
		}
		StartCoroutine(gameManager.PlayNextLevel ());
	}

	public void OnRestartButtonClicked() {
		// The interstitial is also gated by the games-played count, which resets only when an ad
		// is requested; the game then restarts with no LevelSetup.
		if (!GameControl.gameControl.IsNoAdsActive () && gameManager.gamesPlayed >= GameManager.AD_PER_GAMES && advertisements.IsInterstitialAdLoaded ()) {
			ShowInterstitialAd ();
			gameManager.gamesPlayed = 0;
		}
		GetComponent<GameManager> ().RestartGame (null);
	}

	///------------------
	/// Settings Panel
	///------------------

	private void InitializeSettingsPanel() {
		// The toggles show the opposite of the mute flags: on means audible.
		musicToggle.GetComponent<Toggle> ().isOn = !AudioManager.instance.IsMusicMuted ();
		sfxToggle.GetComponent<Toggle> ().isOn = !AudioManager.instance.IsSoundMuted ();

		UpdateRemoveAdsBigButtonPrice ();
		UpdateSocialButtons ();
	}

	private void UpdateRemoveAdsBigButtonPrice() {
		bool active = GameControl.gameControl.IsNoAdsActive ();
		if (active) {
			removeAdsBigButton.SetActive (false);
		} else {
			string priceString = GetComponent<UnityPurchaser> ().GetPriceStringForProduct (GameControl.NO_ADS_PURCHASE_ID.ToString ());
			// A known price goes on a second line under "REMOVE ADS"; with no price the label is
			// just "REMOVE ADS".
			priceString = priceString != null ? "\n" + priceString : string.Empty;
			removeAdsBigButton.GetComponentInChildren<Text> (true).text = "REMOVE ADS" + priceString;
		}
	}

	private void UpdateSocialButtons() {
		// Each social button keeps its reward badge until its PlayerPrefs flag records that the
		// reward was paid.
		igButton.transform.Find ("RewardPanel").gameObject.SetActive (!GetPlayerPrefBool ("instagram"));
		fbButton.transform.Find ("RewardPanel").gameObject.SetActive (!GetPlayerPrefBool ("facebook"));
		twtButton.transform.Find ("RewardPanel").gameObject.SetActive (!GetPlayerPrefBool ("twitter"));
	}

	public void OnSettingsButtonClicked() {
		UpdateRemoveAdsBigButtonPrice ();
		StartCoroutine (MoveInSettingsPanel (true));
	}

	public void OnCloseSettingsButtonClicked() {
		StartCoroutine (MoveInSettingsPanel (false));
	}

	/// <summary>
	/// Slides the panel between 600 units below and its rest position over 0.2 s of unscaled time.
	/// Vector2.Lerp clamps its factor, so a last step past 1 still lands on the end point. Closing
	/// deactivates the panel only after the slide.
	/// </summary>
	private IEnumerator MoveInSettingsPanel(bool animateIn) {
		RectTransform rectTrans = settingsPanel.GetComponent<RectTransform> ();
		Vector2 startPos = new Vector2 (0f, -600);
		Vector2 endPos = new Vector2 (0f, 0f);
		if (animateIn) {
			settingsPanel.SetActive (true);
			startPos = new Vector2 (0f, -600);
			endPos = new Vector2 (0f, 0f);
		} else {
			startPos = new Vector2 (0f, 0f);
			endPos = new Vector2 (0f, -600);
		}
		float timer = 0f;
		while (timer < 1f) {
			timer += Time.unscaledDeltaTime / 0.2f;
			rectTrans.anchoredPosition	 = Vector2.Lerp (startPos, endPos, timer);
			yield return null;
		}

		if (!animateIn) {
			settingsPanel.SetActive (false);
		}
	}

	public void OnRestorePurchasesButtonClicked() {
		GetComponent<UnityPurchaser> ().RestorePurchases ();
	}

	private void SetPlayerPrefBool(string key, bool state) {
		PlayerPrefs.SetInt (key, state ? 1 : 0);
	}

	/// <summary>
	/// A missing key counts as false, and only a stored 1 counts as true.
	/// </summary>
	private bool GetPlayerPrefBool(string key) {
		if (PlayerPrefs.HasKey (key)) {
			return PlayerPrefs.GetInt (key) == 1;
		}
		return false;
	}

	public void OnMusicToggleClicked(bool state) {
		// The toggle state is inverted into the mute flag, and the music track is stopped or
		// started to match.
		AudioManager.instance.MuteMusic (!state);
		if (!state) {
			AudioManager.instance.StopMusic ("wild_west");
		} else {
			AudioManager.instance.PlayMusic ("wild_west");
		}
	}

	public void OnSoundToggleClicked(bool state) {
		AudioManager.instance.MuteSound (!state);
	}
	
	/// <summary>
	/// Opens the page, and on the first click only it pays 200 gold and stores the flag, so later
	/// clicks pay nothing.
	/// </summary>
	public void OnInstagramButtonClicked() {
		Application.OpenURL("https://www.instagram.com/samplemakers");

		string key = "instagram";
		if (!GetPlayerPrefBool (key)) 
        {
			GameControl.gameControl.AddValuta (200);
			UpdateGoldCount ();
			SetPlayerPrefBool (key, true);
		}
	}

	/// <summary>
	/// Same one-time 200 gold reward as the other social buttons, under its own key.
	/// </summary>
	public void OnFacebookButtonClicked() {
		Application.OpenURL("https://www.facebook.com/SampleMakers");

		string key = "facebook";
		if (!GetPlayerPrefBool (key)) 
        {
			GameControl.gameControl.AddValuta (200);
			UpdateGoldCount ();
			SetPlayerPrefBool (key, true);
		}
	}

	/// <summary>
	/// Same one-time 200 gold reward as the other social buttons, under its own key.
	/// </summary>
	public void OnTwitterButtonClicked() {
		Application.OpenURL("https://twitter.com/SampleMakers");

		string key = "twitter";
		if (!GetPlayerPrefBool (key)) {
			GameControl.gameControl.AddValuta (200);
			UpdateGoldCount ();
			SetPlayerPrefBool (key, true);
		}
	}

	public void OnRateButtonClicked() {
		string appPackage = "com.SampleMakers.GoldCrush"; 
		// Builds the store page link from the package id.
		string url = "https://play.google.com/store/apps/details?id=" + appPackage;
		Application.OpenURL (url);
	}



	/// ------------------
	/// Callbacks
	/// ------------------

	private void OnApplicationFocus (bool focus) {
		// Refreshes on regaining focus, so the settings panel reads the latest flags and no-ads
		// state after returning from an opened page or the store.
		if (focus) {
			UpdateSocialButtons ();
			UpdateRemoveAdsBigButtonPrice ();
		}
	}

	public void OnWebsiteButtonClicked() {
		Application.OpenURL("http://www.samplemakers.example/pages/privacy-policy/");
	}

	/// <summary>
	/// Ad callback that hides the loading circle put up by ShowInterstitialAd.
	/// </summary>
	private void OnInterstitialAdShowing(object sender, EventArgs args) {
		GetComponent<CanvasManager> ().HideLoadingCircle ();
	}

	private void ShowInterstitialAd() {
		// In the editor no ad is shown and no loading circle is put up.
		if (Application.isEditor) {
			Debug.Log ("Would be showing an interstitial ad if not running in editor.");
			return;
		}
		GetComponent<CanvasManager> ().ShowLoadingCircle ();
		advertisements.ShowInterstitial ();
	}

	/// <summary>
	/// Reward callback: with vidForPowerUp at 0 it pays WATCH_AD_REWARD_VALUTA gold. With 1, 2 or 3
	/// it restarts with only that power-up set in the LevelSetup and a fourth argument of true,
	/// then clears the choice.
	/// </summary>
	private void GrantRewardForWatchingVideo(object sender, Reward args) {
		// reward for video on dead screen or level failed screen
		if (vidForPowerUp == 0) {
			GameControl.gameControl.AddValuta(GameControl.WATCH_AD_REWARD_VALUTA);
			UpdateGoldCount ();
		}
		// reward video with power up for replying on level failed screen
		else {
			switch (vidForPowerUp) {
			case 1:
				gameManager.RestartGame (new LevelSetup (true, false, false, true));
				break;
			case 2:
				gameManager.RestartGame (new LevelSetup (false, true, false, true));
				break;
			case 3:
				gameManager.RestartGame (new LevelSetup (false, false, true, true));
				break;
			}
			vidForPowerUp = 0;
		}
	}

	// A power-up choice lasts for one video: once it closes, rewarded or not, the choice is dropped.
	private void OnRewardVideoClosed(object sender, EventArgs args) {
		vidForPowerUp = 0;
	}

	// reward video showed, disable video buttons
	private void OnRewardVideoShowing(object sender, EventArgs args) {
		// Hides every button that could start another video; the result panels are touched only
		// while active.
		GetComponent<CanvasManager> ().HideLoadingCircle ();
		watchVideoButtonObj.SetActive(false);
		if (levelCompletedPanel.activeInHierarchy) {
			levelCompletedPanel.transform.Find ("WatchVideoButton").gameObject.SetActive (false);
		}
		if (levelFailedPanel.activeInHierarchy) {
			levelFailedPanel.transform.Find ("WatchVideoButton").gameObject.SetActive (false);
			levelFailedPanel.transform.Find ("InfoPanel").Find ("VideoForPowerUp").gameObject.SetActive (false);
		}
	}

	///------------------
	/// ANIMATIONS
	///------------------


	private IEnumerator PopInElement(RectTransform element, float duration) {
		// Grows the element from zero to full size over duration seconds of unscaled time. The
		// last frame can overshoot past 1, so the scale is then set to exactly 1; at 0.2 s and 60
		// frames per second this takes about 12 frames.
		float timer = 0;
		element.transform.localScale = new Vector2 (0f, 0f);
		while (timer < 1f) {
			timer += Time.unscaledDeltaTime / duration;
			element.transform.localScale = new Vector2 (timer, timer);
			yield return null;
		}
		element.transform.localScale = new Vector2 (1f, 1f);
	}

	private IEnumerator PopOutElement(RectTransform element, float duration) {
		// Mirror of PopInElement: it shrinks the element to zero and pins the scale at exactly 0
		// after the loop. Callers that then hide the element wait the same duration before
		// deactivating it.
		float timer = 1;
		element.transform.localScale = new Vector2 (1f, 1f);
		while (timer > 0f) {
			timer -= Time.unscaledDeltaTime / duration;
			element.transform.localScale = new Vector2 (timer, timer);
			yield return null;
		}
		element.transform.localScale = new Vector2 (0f, 0f);
	}

}
