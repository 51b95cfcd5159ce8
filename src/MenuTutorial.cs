/*
 * Menu for the tutorial scene. Start makes the "ToggleMenu" button send its messages here, applies
 * the configured time scale, fades in and opens the menu. Show pauses the tutorial and requests
 * the menu, and Update builds the buttons on the frame it turns on. Resume appears only when the
 * player opened the menu with the button, because the flag is cleared after each build. Choosing a
 * lesson closes the menu, unpauses and starts that tutorial.
 */
using UnityEngine;

public class MenuTutorial : Menu {
	
	public enum Mode {
		Main,
	}
	
	public Mode m_mode;
	bool resumable = false;

	Mode m_backTarget;
	
	
	// Singleton
	private static MenuTutorial instance;
	public static MenuTutorial Instance {
		get {
			if (instance == null) {
				GameObject go = GameObject.Find("MenuTutorial");
				if (go) {
					instance = go.GetComponent<MenuTutorial>();
				}
				if (instance == null) {
					instance = new GameObject("MenuTutorial").AddComponent<MenuTutorial>();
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

		// attach menu button to listen to me
		tk2dUIItem btn = GameObject.Find("ToggleMenu").GetComponent<tk2dUIItem>();
		// The toggle button's messages, such as MenuButtonPressed, are delivered to this object.
		btn.sendMessageTarget = gameObject;

		Time.timeScale = GameSettings.Instance.m_timeScale;
		CameraFade.FadeInFromBlack(1f);

		Show();
	}

	// Update is called once per frame
	new void Update () {
			
		base.Update();
		
		// Buttons are built only on the frame m_showMenu becomes true while the menu is off.
		if (m_showMenu && !m_menuOn) {
			// show menu
			m_menuOn = true;
			ClearMenu();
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
	}

		
	private void MainMenu() {
		if (resumable) {
			m_buttons.Add(MenuButton.Create(this, "Resume", m_buttonWidth, m_buttonHeight, "ResumeClicked"));
		}
		// Repeat is offered only once a demo item has been shown.
		if (Tutorial.Instance.m_lastDemoItem != null) {
			m_buttons.Add(MenuButton.Create(this, "Repeat Last Message", m_buttonWidth, m_buttonHeight, "RepeatLastClicked"));
		}
		m_buttons.Add(MenuButton.Create(this, "Intro and Navigation", m_buttonWidth, m_buttonHeight, "NavigationClicked"));
		m_buttons.Add(MenuButton.Create(this, "Combat training", m_buttonWidth, m_buttonHeight, "CombatClicked"));
		m_buttons.Add(MenuButton.Create(this, "Stealth and evasion", m_buttonWidth, m_buttonHeight, "StealthClicked"));
		m_buttons.Add(MenuButton.Create(this, "Damage and repairing", m_buttonWidth, m_buttonHeight, "DamageClicked"));
		m_buttons.Add(MenuButton.Create(this, "Exit Training", m_buttonWidth, m_buttonHeight, "MainExitClicked"));

		// Clearing the flag means an opening made by Show alone carries no Resume button.
		resumable = false;				
	}
	
	public void ResumeClicked() {
		CloseMenu();
		Tutorial.Unpause();
	}

	public void RepeatLastClicked() {
		CloseMenu();
		Tutorial.Unpause();

		Tutorial.Instance.repeatLastItem();
	}
	
	void SelectTutorial(Tutorial.e_Tutorial tutorial) {
		// The menu is closed and the tutorial unpaused before the chosen tutorial starts.
		ResumeClicked();
		Tutorial.Instance.StartTutorial(tutorial);
	}
	
	public void NavigationClicked() {
		SelectTutorial(Tutorial.e_Tutorial.Navigation);
	}
	
	public void CombatClicked() {
		SelectTutorial(Tutorial.e_Tutorial.Combat);
	}
	
	public void StealthClicked() {
		SelectTutorial(Tutorial.e_Tutorial.Stealth);
	}
	
	public void DamageClicked() {
		SelectTutorial(Tutorial.e_Tutorial.Damage);
	}
		
	public void MainExitClicked() {
		// God mode is switched off and both pauses are released before the Wrapper scene loads.
		GameSettings.Instance.m_godMode = false;
		Tutorial.Unpause();
		GameSettings.Instance.Unpause();
		LoadingScreen.loadLevel("Wrapper");	
	}

	public void MenuButtonPressed() {
		// Opening from the button makes the next build include Resume.
		resumable = true;
		Show();
	}



	public void Show() {
		Tutorial.Pause();
		ShowMenu();		
	}


}
