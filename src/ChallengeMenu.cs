/*
 * Drives the challenge selection screen. It pages through the challenge list by 1-based index,
 * shows the text and image for the selected challenge, and opens a difficulty panel listing each
 * unlocked difficulty with its best time. A difficulty button then sets the game settings and
 * loads the matching level. Start must run first, because it caches the UI children that every
 * other method uses.
 */
using UnityEngine;

public class ChallengeMenu : MonoBehaviour {
	private static ChallengeMenu instance;
	public const int ChallengeCount = 3;
	public Challenge[] m_challenges;
	public int m_challengeIndex;
	GameObject m_uiObject, m_nextButton, m_backButton, m_difficulty;
	tk2dTextMesh m_titleText, m_typeText, m_descriptionText;
	SpriteRenderer m_image;
	
	// Singleton
	public static ChallengeMenu Instance {
		// Finds the menu on first use by looking up the object named "ChallengeMenu". It returns
		// null while no such object exists and keeps searching on later calls.
		get {
			// find instance of menu within level hieracy
			if(instance == null) {
				GameObject menuObject = GameObject.Find("ChallengeMenu");
				if(menuObject)
					instance = menuObject.GetComponent<ChallengeMenu>();
			}
			return instance;
		}
	}
	
	private void Start() {
		// Child paths are fixed, so renaming objects under this menu breaks the lookups.
		m_uiObject = transform.FindChild("UI").gameObject;
		m_titleText = transform.FindChild("UI/Text/TitleText").GetComponent<tk2dTextMesh>();
		m_typeText = transform.FindChild("UI/Text/TypeText").GetComponent<tk2dTextMesh>();
		m_descriptionText = transform.FindChild("UI/Text/DescriptionText").GetComponent<tk2dTextMesh>();
		m_image = transform.FindChild("UI/Image").GetComponent<SpriteRenderer>();
		m_nextButton = transform.FindChild("UI/Buttons/NextButton").gameObject;
		m_backButton = transform.FindChild("UI/Buttons/BackButton").gameObject;
		m_difficulty = transform.FindChild("UI/Difficulty").gameObject;
		
		m_difficulty.SetActive(false);
		// The menu stays hidden until Show or ShowChallenge turns it on.
		m_uiObject.SetActive(false);
	}
	
	private void Update() {
		
	}
	
	public static void Show() {
		// Closes the wrapper menu, then always opens on the first challenge.
		MenuWrapper.Instance.CloseMenu(false);
		ShowChallenge(1);
	}
	
	public static void ShowChallenge(int index) {
		// The index is 1-based and is checked against the array length. An index outside 1 to
		// Length is ignored, so paging past either end does nothing.
		if(index > Instance.m_challenges.Length || index < 1)
			return;
		Instance.m_challengeIndex = index;
		Challenge challenge = Instance.m_challenges[index-1];
		Instance.m_titleText.text = "Challenge " + index.ToString() + ": " + challenge.name;
		Instance.m_typeText.text = challenge.type;
		Instance.m_descriptionText.text = challenge.description;
		Instance.m_image.sprite = challenge.image;
		
		// Next is hidden on the last challenge and Back is hidden on the first, which keeps paging
		// within range.
		Instance.m_nextButton.SetActive(index < Instance.m_challenges.Length);
		Instance.m_backButton.SetActive(index > 1);
		Instance.SetDifficultyMenu();
		Instance.m_uiObject.SetActive(true);
	}
	
	public void NextChallenge() {
		ShowChallenge(m_challengeIndex+1);
	}
	
	public void PreviousChallenge() {
		ShowChallenge(m_challengeIndex-1);
	}
	
	public void Exit() {
		// Hides this screen and shows the wrapper menu again.
		m_uiObject.SetActive(false);
		MenuWrapper.Instance.ShowMenu(false);
	}
	
	public void ShowDifficulty() {
		m_difficulty.SetActive(true);
	}
	
	private void SetDifficultyMenu() {
		// Progress is compared with each difficulty's integer value. Every difficulty whose value
		// is no higher than the stored progress is unlocked.
		int localChallengeProgress = GameSettings.GetProgress(GameSettings.e_GameType.Challenge, m_challengeIndex);
		for(int i=(int)(GameSettings.e_Difficulty.Easy); i<=(int)GameSettings.e_Difficulty.Sim; i++) {
			bool active = localChallengeProgress >= i;
			// Buttons and best-time labels are children named by the difficulty's integer value,
			// for example "Buttons/2".
			m_difficulty.transform.FindChild("Buttons/" + i.ToString()).gameObject.SetActive(active);
			GameObject bestTime = m_difficulty.transform.FindChild("BestTimes/" + i.ToString()).gameObject;
			bestTime.SetActive(active);
			if(active) {
				string bestTimeString = Highscores.GetChallengeBestTimeString(m_challengeIndex, (GameSettings.e_Difficulty)i);
				bestTime.GetComponent<tk2dTextMesh>().text = bestTimeString;
			}
		}
	}
	
	public void CancelPlay() {
		m_difficulty.SetActive(false);
	}
	
	private void LaunchChallengeMission(GameSettings.e_Difficulty difficulty) {
		// Removes any existing "Patrol" object before the challenge level loads.
		if(GameObject.Find("Patrol"))
			Destroy(GameObject.Find("Patrol"));
		// Restores the configured time scale, since the menu may have run with time stopped.
		Time.timeScale = GameSettings.Instance.m_timeScale;
		GameSettings.Difficulty = difficulty;
		GameSettings.SetChallenge(Instance.m_challenges[Instance.m_challengeIndex-1]);
		// The scene name uses a two-digit index, so challenge 3 loads "Challenge03".
		LoadingScreen.loadLevel("Challenge" + Instance.m_challengeIndex.ToString("D2"), 1);
	}
	
	public void PlayChallengeEasyClicked() {
		LaunchChallengeMission(GameSettings.e_Difficulty.Easy);
	}
	
	public void PlayChallengeMediumClicked() {
		LaunchChallengeMission(GameSettings.e_Difficulty.Medium);
	}
	
	public void PlayChallengeHardClicked() {
		LaunchChallengeMission(GameSettings.e_Difficulty.Hard);
	}
	
	public void PlayChallengeSimClicked() {
		LaunchChallengeMission(GameSettings.e_Difficulty.Sim);
	}
}
