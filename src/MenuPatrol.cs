/*
 * In-patrol pause menu. Update runs each frame: when m_showMenu turns on it pauses the game and
 * builds the buttons once, when it turns off it closes the menu, and Escape calls Back. Each
 * button names a handler method by string. The score and status handlers hide the menu with
 * CloseMenu(false), wait for another screen's coroutine and reopen it with ShowMenu(false). Abort
 * Patrol deletes the save and shows the final score, and Save & Exit saves; both then unpause and
 * load the Wrapper scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MenuPatrol : Menu {
	
	public enum Mode {
		Main,
		Mission,
		Settings,
		Difficulty
	}
	
	public Mode m_mode;
	private Mode m_lastMode;
	
	
	public List<GameObject> m_reactivateObjects;
	
	// Singleton
	private static MenuPatrol instance;
	/// <summary>
	/// Returns the cached instance, else the component on the object named "MenuPatrol", else a new
	/// object carrying one.
	/// </summary>
	public static MenuPatrol Instance {
		get {
			if (instance == null) {
				GameObject go = GameObject.Find("MenuPatrol");
				if (go) {
					instance = go.GetComponent<MenuPatrol>();
				}
				if (instance == null) {
					instance = new GameObject("MenuPatrol").AddComponent<MenuPatrol>();
				}
			}
			return instance;
		}

	}

	public void OnApplicationQuit() {
		// Drops the cached reference when the application quits.
		instance = null;
	}

	// Update is called once per frame
	public new void Update () {
			
		base.Update();
		
		// m_menuOn records that the buttons are built, so they are built only on the frame
		// m_showMenu changes to true.
		if (m_showMenu && !m_menuOn) {
			// show menu
			if (GameSettings.Instance.m_paused == false) {
				// Pauses only when the game is not already paused.
				GameSettings.Instance.Pause();
			}
			m_menuOn = true;
			ClearMenu();
			// Only Main adds buttons; any other mode produces an empty menu.
			switch(m_mode) {
				case Mode.Main:
					MainMenu();
				break;
			}
			ArrangeMenuItems();
			
		} else if (!m_showMenu && m_menuOn) {
			// hide menu
			CloseMenu();
		}
		
		if (Input.GetKeyDown(KeyCode.Escape) == true) {
			Back();
		}
	}

	private void SwitchMenu(Mode mode) {
		// The previous mode is kept, so Back swaps between the two latest modes: after Main to
		// Settings, Back returns to Main and leaves Settings as the last mode.
		m_lastMode = m_mode;
		m_mode = mode;
		redrawMenu();
	}
	
	private void Back() {
		SwitchMenu(m_lastMode); 
	}
		
	private void MainMenu() {
		
		m_buttons.Add(MenuButton.Create(this, "Resume", "MainResumeClicked"));
		m_buttons.Add(MenuButton.Create(this, "Current Score", m_buttonWidth, m_buttonHeight, "MainScoreClicked"));
		m_buttons.Add(MenuButton.Create(this, "Sub Status", m_buttonWidth, m_buttonHeight, "MainSubStatusClicked"));
		m_buttons.Add(MenuButton.Create(this, "Abort Patrol", m_buttonWidth, m_buttonHeight, "MainAbortPatrolClicked"));
		m_buttons.Add(MenuButton.Create(this, "Save & Exit", m_buttonWidth, m_buttonHeight, "MainExitClicked"));
		
	}
	
	public void TestClicked() {
		CloseMenu(false);
		// The highscores coroutine is not awaited, so ShowMenu runs at once.
		StartCoroutine(Highscores.Instance.Show(Highscores.e_Mode.Network , GameSettings.e_Difficulty.Easy, 700, 8269));
		ShowMenu(false);
		
	}

	public void MainResumeClicked(){
		CloseMenu();
		// Objects listed in m_reactivateObjects are switched back on when the player resumes.
		foreach(GameObject go in m_reactivateObjects){
			go.SetActive(true);
		}
	}
	
	private IEnumerator ShowScoreSheet() {
		CloseMenu(false);
		Patrol.UpdateScoreCard();
		// The menu reopens only after the score sheet coroutine finishes.
		yield return StartCoroutine(ScoreCard.Instance.ShowScoreSheet("Score Card", "Day"));
		ShowMenu(false);
		
	}
	
	public void MainScoreClicked() {
		StartCoroutine(ShowScoreSheet());
		
	}
	
	private IEnumerator ShowSubStatus() {
		CloseMenu(false);
		Patrol.UpdateScoreCard();
		yield return StartCoroutine(GUIPatrol.Instance.ShowSubStatus());
		ShowMenu(false);
		
	}
	
	public void MainSubStatusClicked() {
		StartCoroutine(ShowSubStatus());
		
	}
	
	public void MainAbortPatrolClicked() {
		
		StartCoroutine(AbortPatrol());
	}
	
	private IEnumerator AbortPatrol() {
		CloseMenu(false);
		yield return StartCoroutine(GUIYesNoBox.Instance.QueryUser("Abort Patrol and return to base?\nThis will end your game.", "Menu"));
		
		// When the player declines, the menu reopens and m_unPauseOnClose is set so a later close
		// unpauses the game.
		if (!GUIYesNoBox.Instance.m_response) {
			ShowMenu();
			m_unPauseOnClose = true;
			yield break;
		}
		
		// The end state is set and stats are stopped before the score card is updated, so the
		// final sheet reflects the quit.
		Patrol.Instance.m_endState = Patrol.PatrolEndState.Quit;
		GameStats.Stop();
		
		Patrol.UpdateScoreCard();
		
		Patrol.DeleteSave();
		
		yield return StartCoroutine(ScoreCard.Instance.ShowScoreSheet("Final Patrol Score", "Day"));

		ExitToWrapper();
	}
	
	private void ExitToWrapper() {
		// unpause game and exit to wrapper-scene
		GameSettings.Instance.Unpause();
		LoadingScreen.loadLevel("Wrapper");
	}
	
	public void MainExitClicked() {
		
		// sub should be saved with current state
		Patrol.Instance.Save();
		ExitToWrapper();
	}
	
	
}
