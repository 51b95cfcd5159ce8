using UnityEngine;
using System.Collections;

/// <summary>
/// Title menu of the "Wrapper" level, which every other level returns to. It starts a new or saved
/// patrol, the challenges, the training and the high score tables. It never pauses the game.
/// </summary>
public class MenuWrapper : Menu {
	
	public enum Mode {
		Main,
		NewPatrol,
		HighScores
	}
	
	public Mode m_mode;
	
	// Singleton
	private static MenuWrapper instance;
	public static MenuWrapper Instance {
		get {
			if (instance == null) {
				GameObject go = GameObject.Find("MenuWrapper");
				if (go) {
					instance = go.GetComponent<MenuWrapper>();
				}
				if (instance == null) {
					instance = new GameObject("MenuWrapper").AddComponent<MenuWrapper>();
				}
			}
			return instance;
		}
	}

	public void OnApplicationQuit() {
		instance = null;
	}

	// Use this for initialization
	void Start () {
		base.Start();
		
		CameraFade.FadeInFromBlack(1f);
		
		// The title menu is shown on arrival without pausing anything.
		ShowMenu(false);
	}

	// Update is called once per frame
	new void Update () {
			
		base.Update();
		
		if (m_showMenu && !m_menuOn) {
			// show menu
			m_menuOn = true;
			ClearMenu();
			switch(m_mode) {
				case Mode.Main:
					MainMenu();
				break;
				case Mode.NewPatrol:
					NewPatrolMenu();
				break;
				case Mode.HighScores:
					HighScoresMenu();
				break;
			}
			ArrangeMenuItems();
			
		} else if (!m_showMenu && m_menuOn) {
			// hide menu
			CloseMenu(false);
		}
		
		// Escape leads from a sub menu back to the main one.
		if (m_showMenu && m_mode != Mode.Main && Input.GetKeyUp(KeyCode.Escape)) {
			BackClicked();
		}
	}
	
	private void SwitchMenu(Mode mode) {
		m_mode = mode;
		redrawMenu();
	}
		
	private void MainMenu() {
		m_buttons.Add(MenuButton.Create(this, "New Patrol", m_buttonWidth, m_buttonHeight, "NewPatrolClicked"));
		// Continue is offered only when a patrol was saved.
		if (Patrol.SavedPatrolExists()) {
			m_buttons.Add(MenuButton.Create(this, "Continue Patrol", m_buttonWidth, m_buttonHeight, "ContinuePatrolClicked"));
		}
		m_buttons.Add(MenuButton.Create(this, "Challenges", m_buttonWidth, m_buttonHeight, "ChallengesClicked"));
		m_buttons.Add(MenuButton.Create(this, "Training", m_buttonWidth, m_buttonHeight, "TrainingClicked"));
		m_buttons.Add(MenuButton.Create(this, "High Scores", m_buttonWidth, m_buttonHeight, "HighScoresClicked"));
	}
	
	private void NewPatrolMenu() {
		// Only the difficulties unlocked so far are offered; Easy always is.
		int progress = GameSettings.GetProgress(GameSettings.e_GameType.Patrol);
		for (int i = (int)GameSettings.e_Difficulty.Easy; i <= (int)GameSettings.e_Difficulty.Sim; i++) {
			if (progress >= i) {
				string difficulty = ((GameSettings.e_Difficulty)i).ToString();
				m_buttons.Add(MenuButton.Create(this, difficulty, m_buttonWidth, m_buttonHeight, "NewPatrol" + difficulty + "Clicked"));
			}
		}
		m_buttons.Add(MenuButton.Create(this, "Back", m_buttonWidth, m_buttonHeight, "BackClicked"));
	}
	
	private void HighScoresMenu() {
		m_buttons.Add(MenuButton.Create(this, "Local High Scores", m_buttonWidth, m_buttonHeight, "LocalHighScoresClicked"));
		m_buttons.Add(MenuButton.Create(this, "Online High Scores", m_buttonWidth, m_buttonHeight, "NetworkHighScoresClicked"));
		m_buttons.Add(MenuButton.Create(this, "Back", m_buttonWidth, m_buttonHeight, "BackClicked"));
	}
	
	public void BackClicked() {
		SwitchMenu(Mode.Main);
	}
	
	public void NewPatrolClicked() {
		SwitchMenu(Mode.NewPatrol);
	}
	
	public void NewPatrolEasyClicked() {
		StartCoroutine(StartNewPatrol(GameSettings.e_Difficulty.Easy));
	}
	
	public void NewPatrolMediumClicked() {
		StartCoroutine(StartNewPatrol(GameSettings.e_Difficulty.Medium));
	}
	
	public void NewPatrolHardClicked() {
		StartCoroutine(StartNewPatrol(GameSettings.e_Difficulty.Hard));
	}
	
	public void NewPatrolSimClicked() {
		StartCoroutine(StartNewPatrol(GameSettings.e_Difficulty.Sim));
	}
	
	/// <summary>
	/// A patrol left over from an earlier game survives level loads; it is destroyed, and one frame
	/// later (when the destruction has happened) Patrol.Instance makes a fresh one.
	/// </summary>
	private IEnumerator RemoveOldPatrol() {
		Patrol[] patrols = FindObjectsOfType(typeof(Patrol)) as Patrol[];
		if (patrols.Length == 0) {
			yield break;
		}
		foreach (Patrol patrol in patrols) {
			Destroy(patrol.gameObject);
		}
		yield return 0;
	}
	
	private IEnumerator StartNewPatrol(GameSettings.e_Difficulty difficulty) {
		CloseMenu(false);
		
		// A new patrol replaces the saved one, so the player is asked first.
		if (Patrol.SavedPatrolExists()) {
			yield return StartCoroutine(GUIYesNoBox.Instance.QueryUser("Start a new patrol?\nYour saved patrol will be lost."));
			if (!GUIYesNoBox.Instance.m_response) {
				ShowMenu(false);
				yield break;
			}
			Patrol.DeleteSave();
		}
		
		yield return StartCoroutine(RemoveOldPatrol());
		
		GameSettings.Difficulty = difficulty;
		GameSettings.SetGameType(GameSettings.e_GameType.Patrol);
		Patrol.Instance.Init();
		GameStats.Start();
		
		LoadingScreen.loadLevel("Patrol");
	}
	
	public void ContinuePatrolClicked() {
		StartCoroutine(ContinuePatrol());
	}
	
	private IEnumerator ContinuePatrol() {
		CloseMenu(false);
		
		// A save from another version cannot be read; it is dropped, and the rebuilt menu no longer
		// offers it.
		if (!Patrol.CheckSavedPatrolVersion()) {
			yield return StartCoroutine(GUIInfoBox.Instance.Display("The saved patrol is from an older version\nand cannot be continued."));
			Patrol.DeleteSave();
			ShowMenu(false);
			yield break;
		}
		
		yield return StartCoroutine(RemoveOldPatrol());
		
		if (!Patrol.Load()) {
			ShowMenu(false);
			yield break;
		}
		GameSettings.SetGameType(GameSettings.e_GameType.Patrol);
		
		LoadingScreen.loadLevel("Patrol");
	}
	
	public void ChallengesClicked() {
		// ChallengeMenu hides this menu and shows it again on exit.
		ChallengeMenu.Show();
	}
	
	public void TrainingClicked() {
		CloseMenu(false);
		LoadingScreen.loadLevel("Tutorial");
	}
	
	public void HighScoresClicked() {
		SwitchMenu(Mode.HighScores);
	}
	
	public void LocalHighScoresClicked() {
		StartCoroutine(ShowHighScores(Highscores.e_Mode.Local));
	}
	
	public void NetworkHighScoresClicked() {
		StartCoroutine(ShowHighScores(Highscores.e_Mode.Network));
	}
	
	/// <summary>
	/// The table waits until it is hidden again, then the menu comes back.
	/// </summary>
	private IEnumerator ShowHighScores(Highscores.e_Mode mode) {
		CloseMenu(false);
		yield return StartCoroutine(Highscores.Instance.Show(mode));
		ShowMenu(false);
	}
}
