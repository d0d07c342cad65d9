/*
 * Runs a session. It accumulates the distance score while the player lives, shows coin pickups and
 * toggles pause through Time.timeScale. On death it builds the fail menu, stores the best score
 * and paces ads through the AdvCount preference. Replay swaps the spawned GamePrefab copy for a
 * fresh one. Other scripts find this component by the object name GameManager and share its public
 * fields. Screenshot sharing goes through Android Java classes.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class GameManager : MonoBehaviour {

	public GameObject _Player;
	[SerializeField]
	private Text MetersScoreUiText;
	[SerializeField]
	private GameObject ButtonMenu;
	[SerializeField]
	private GameObject ButtonPause;
	[SerializeField]
	private GameObject FailMenu;
	[SerializeField]
	private GameObject GamePrefab;
	[SerializeField]
	private Text FailMenuText;
	[SerializeField]
	private GameObject PauseImage;
	[SerializeField]
	private GameObject ResumeImage;
	public bool dontSpawnEnemies = false;
	public float MetersScore;
	public int CoinsCount;	
	public int StartCoinsCount;	
	public float BestScore;
	public bool isPaused = false;
	[SerializeField]
	private GameObject ShareTemp;
	[SerializeField]
	private GameObject CoinIcon;
	[SerializeField]
	private GameObject CoinText;
	[SerializeField]
	private GameObject DoubleCoinButton;
	public int SpawnFonar;

	/// <summary>
	/// isPaused starts false, so the PauseGame call flips it to true and the session begins frozen
	/// with timeScale 0.
	/// </summary>
	void Start () {
		BestScore = PlayerPrefs.GetFloat ("BestScore");
		StartCoinsCount = PlayerPrefs.GetInt ("CoinCount");
		PauseGame ();
	}

	void Update () {
		if (_Player != null && !_Player.GetComponent<Player> ().IsDead) {
			// Time.deltaTime is scaled, so the score stops while paused. It grows 5 meters per
			// second of game time, is shown truncated, and is highlighted once it passes
			// BestScore.
			MetersScore += Time.deltaTime * 5;
			if (MetersScore > BestScore) {
				MetersScoreUiText.text = "Score:\n<color=#FFD965FF>" + ((int)MetersScore) + " meters</color>";
			} else {
				MetersScoreUiText.text = "Score:\n" + ((int)MetersScore) + " meters";
			}
		}
	}

	/// <summary>
	/// Shows CoinsCount as it stands, so callers update the count before triggering the pickup
	/// animation.
	/// </summary>
	public void TriggerCoin (){
		CoinIcon.SetActive (true);
		CoinText.GetComponent<Text> ().text = "x  " + CoinsCount;
		CoinIcon.GetComponent<Animator> ().SetTrigger ("Pickup");

	}

	public void ChangeLevel(string levelName){
		// Time.timeScale carries over scene loads, so leaving scene 2 resets it and keeps a pause
		// from freezing the next scene.
		if (Application.loadedLevel == 2) {
			Time.timeScale = 1;
		}
		Application.LoadLevel (levelName);
	}
		
	public void Replay (){
		BestScore = PlayerPrefs.GetFloat ("BestScore");
		StartCoinsCount = PlayerPrefs.GetInt ("CoinCount");
		MetersScore = 0;
		CoinsCount = 0;
		dontSpawnEnemies = false;
		// Instantiated copies get a (Clone) suffix, so this removes the previous run's GamePrefab
		// before a new copy is created and its Player child becomes _Player.
		Destroy (GameObject.Find ("GamePrefab(Clone)"));
		_Player = Instantiate (GamePrefab).transform.FindChild ("Player").gameObject;
		MetersScoreUiText.gameObject.SetActive (true);
		ButtonMenu.SetActive (true);
		ButtonPause.SetActive (true);
		FailMenu.SetActive (false);
	}

	public void SetDead (){
		// The double-coin offer needs collected coins, a ready rewarded video and an AdvCount of
		// exactly 3. That value is read before this death's increment below.
		if (CoinsCount != 0 && Advertisement.IsReady ("rewardedVideo")) {
			if (PlayerPrefs.GetInt ("AdvCount") == 3) {
				DoubleCoinButton.SetActive (true);
			}
		}
		MetersScoreUiText.gameObject.SetActive (false);
		ButtonMenu.SetActive (false);
		ButtonPause.SetActive (false);
		FailMenu.SetActive (true);

		FailMenuText.text = "SCORE:\n<I><color=#FFD965FF>" + ((int)MetersScore) + " M</color></I>\n\nBest:\n<i><color=#FFD965FF>" + ((int)BestScore) + " M</color></i>\n\nCollected:\n<i><color=#FFD965FF>" + CoinsCount + " coins</color></i>\nTotal:\n<i><color=#FFD965FF>" + PlayerPrefs.GetInt ("CoinCount") + " coins</color></i>";
		// Only the preference changes here. The BestScore field keeps the old value, which the
		// text shows as Previous, and HandleShowResult relies on it to pick the new-best layout
		// again.
		if (MetersScore > BestScore) {
			PlayerPrefs.SetFloat ("BestScore", (MetersScore));
			FailMenuText.text = "NEW BEST SCORE:\n<color=#FFD965FF><I>" + ((int)MetersScore) + " M</I></color>\n\nPrevious:\n<i><color=#FFD965FF>" + ((int)BestScore) + " M</color></i>\n\nCollected:\n<i><color=#FFD965FF>" + CoinsCount + " coins</color></i>\nTotal:\n<i><color=#FFD965FF>" + PlayerPrefs.GetInt ("CoinCount") + " coins</color></i>";
		}
		// AdvCount counts deaths up to 8. Starting from 0, the eighth death reaches 8 and
		// schedules an interstitial, and ShowAd then resets the count.
		if(PlayerPrefs.GetInt("AdvCount") < 8){
			PlayerPrefs.SetInt("AdvCount", PlayerPrefs.GetInt("AdvCount") + 1);
		}
		if (PlayerPrefs.GetInt("AdvCount") >= 8) {
			StartCoroutine(ShowAd (0.35f));
		}
	}

	/// <summary>
	/// Resets AdvCount to 0 after the delay whether or not the video was ready to show.
	/// </summary>
	IEnumerator ShowAd(float WaitFor){
		yield return new WaitForSeconds(WaitFor);
		if(Advertisement.IsReady("video"))
		{
			Advertisement.Show("video");
		}
		PlayerPrefs.SetInt ("AdvCount", 0);
	}

	public void DoubleCoins(){
		if (Advertisement.IsReady ("rewardedVideo")) {
			// Hidden before the ad starts so the reward cannot be requested twice.
			DoubleCoinButton.SetActive (false);
			ShowOptions options = new ShowOptions { resultCallback = HandleShowResult };
			Advertisement.Show("rewardedVideo", options);
		}
	}

	private void HandleShowResult (ShowResult result){
		switch (result){
		case ShowResult.Finished:
			// Writes the total as StartCoinsCount plus twice the collected coins, replacing the
			// stored value rather than adding to it: a start of 100 with 7 collected stores 114.
			PlayerPrefs.SetInt ("CoinCount", StartCoinsCount + CoinsCount * 2);
			FailMenuText.text = "SCORE:\n<I><color=#FFD965FF>" + ((int)MetersScore) + " M</color></I>\n\nBest:\n<i><color=#FFD965FF>" + ((int)BestScore) + " M</color></i>\n\nCollected:\n<i><color=#acff53>" + CoinsCount*2 + " coins</color></i>\nTotal:\n<i><color=#acff53>" + PlayerPrefs.GetInt ("CoinCount") + " coins</color></i>";
			if (MetersScore > BestScore) {
				FailMenuText.text = "NEW BEST SCORE:\n<color=#FFD965FF><I>" + ((int)MetersScore) + " M</I></color>\n\nPrevious:\n<i><color=#FFD965FF>" + ((int)BestScore) + " M</color></i>\n\nCollected:\n<i><color=#acff53>" + CoinsCount*2 + " coins</color></i>\nTotal:\n<i><color=#acff53>" + PlayerPrefs.GetInt ("CoinCount") + " coins</color></i>";
			}
			break;
		// Any other result leaves the coins and the text unchanged.
		case ShowResult.Failed:
			break;
		}
	}

	public void PauseGame(){
		// With timeScale 0, scaled time halts, so scoring in Update and movement in FixedUpdate
		// stop; the pause and resume images swap.
		isPaused = !isPaused;
		switch (isPaused) {
		case false:
			Time.timeScale = 1;
			PauseImage.gameObject.SetActive (true);
			ResumeImage.gameObject.SetActive (false);
			break;
		case true:
			Time.timeScale = 0;
			PauseImage.gameObject.SetActive (false);
			ResumeImage.gameObject.SetActive (true);
			break;
		}
	}

	public void ShareGame(){
		// Copies the current screen into a texture and saves it as a timestamped PNG under
		// persistentDataPath. It then shares the image with the score through an Android send
		// intent launched from the current Unity activity.
		Texture2D screenTexture = new Texture2D(Screen.width,Screen.height,TextureFormat.RGB24,true);
		screenTexture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
		screenTexture.Apply();

		byte[] dataToSave = screenTexture.EncodeToPNG();
		Destroy(screenTexture);

		string destination = System.IO.Path.Combine(Application.persistentDataPath, System.DateTime.Now.ToString("yyyy-MM-dd-HHmmss") + ".png");
		System.IO.File.WriteAllBytes(destination, dataToSave);

		AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
		AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
		intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));

		AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
		AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse","file://" + destination);
		intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
		intentObject.Call<AndroidJavaObject> ("putExtra", intentClass.GetStatic<string> ("EXTRA_TEXT"), "I rode my bike for " + ((int)MetersScore) +" meters in #holdyourbike ! https://play.google.com/store/apps/details?id=com.valmevan.holdyourbike");
		intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), "My last score");
		intentObject.Call<AndroidJavaObject>("setType", "image/png");

		AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
		currentActivity.Call("startActivity", intentObject);
	}
}
