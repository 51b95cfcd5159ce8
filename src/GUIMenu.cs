using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GUIMenu : Menu
{ 
	// number of times to click invert pan while playing
	// before the debug option is available
	const int			m_invertClicksToEnableDebug	= 6;
	
	// modes of the GUI
	public enum Mode
	{
		Main,
		Help,
		Options,
		QuitConfirm,
		Quit
	}
	
	// current gui mode
	public Mode			m_mode;
	
	// singleton stuff
	private static GUIMenu instance;
	
	private bool		m_debugEnabled;
	
	// number of times the invert pan button has been clicked
	// while debug option was unavailable
	int					m_invertClicks;
	
	// singleton accessor
	public static GUIMenu Instance 
	{
		get
		{
			// The lookup prefers the GUIMenu on the GUI2D object and only creates a bare object
			// when none exists.
			if ( instance == null ) 
			{
				GameObject gameMenuObject = GameObject.Find ("GUI2D");

				if( gameMenuObject )
					instance = gameMenuObject.GetComponent<GUIMenu>();

				if( instance == null )
					instance = new GameObject ("GUIMenu").AddComponent<GUIMenu>();
			}

			return instance;
		}
	}
	
	// Required per the Singleton pattern. When the Unity app shuts down, null out
	// out any cached version of the instance. This insures that fewer issues will 
	// come up with a deeper destruction cycle that some applications need.
	public void OnApplicationQuit() 
	{
		instance = null;
	}
	
	// Update is called once per frame
	public void Update()
	{
		// let the base class do it's work
		base.Update();
		
		// Any visible menu keeps the game paused, even if something else unpaused it.
		if ( m_showMenu && !GameSettings.Instance.m_paused )
			GameSettings.Instance.Pause();
		
		// show the menu if we should be
		if ( m_showMenu && !m_menuOn )
		{
			m_menuOn	= true;
			
			// clear both lists initially
			ClearMenu();
			
			switch ( m_mode )
			{
			case Mode.Main:
				MainMenu();
				break;
			
			case Mode.Help:
				HelpMenu();
				break;
			
			case Mode.Options:
				OptionsMenu();
				break;
			
			case Mode.QuitConfirm:
				// In QuitConfirm this branch adds no items, so the menu is empty and only Escape
				// acts here.
				if ( Input.GetKeyDown( KeyCode.Escape ) )
					Quit();
					
				break;
			}
						
			// do layout and make the buttons visible
			ArrangeMenuItems();
		}
		// hide the menu if we should be
		else if ( !m_showMenu && m_menuOn )
			CloseMenu();
		
		
		// handle menu closing with keyboard escape key
		if ( m_showMenu && m_mode != Mode.QuitConfirm && Input.GetKeyUp( KeyCode.Escape ) )
			Back();
		
		// in the quit confirm menu, pressing the escape key quits
		if ( m_mode == Mode.QuitConfirm && Input.GetKeyDown( KeyCode.Escape ) )
			Quit();
	}
	
	// switch to a new menu mode, redraw the menu
	void SwitchMenu( Mode mode )
	{
		m_mode	= mode;
		
		redrawMenu();
	}
	
	// main menu with resume button
	void MainMenu()
	{
		m_buttons.Add( MenuButton.Create( this, "Resume", "MainResumeClicked" ) );
		
		m_buttons.Add( MenuButton.Create( this, "Options", "MainOptionsClicked" ) );
		
		m_buttons.Add( MenuButton.Create( this, "Score Card", "MainScoreClicked" ) );
		
		// Only disable if allow disengage = false
		MenuButton button = MenuButton.Create( this, "Disengage", "MainDisengageClicked" );
		button.SetEnabled( GameSettings.Instance.GetAllowDisengage() );
		m_buttons.Add( button );
		
		m_buttons.Add( MenuButton.Create( this, "Quit", "MainQuitClicked" ) );
	}
		
	public void TestClicked()
	{
		CloseMenu();
		
		StartCoroutine( Highscores.Instance.Show( Highscores.e_Mode.Network, GameSettings.e_Difficulty.Easy, 700, 8269 ) );
	}
	
	// help menu
	void HelpMenu()
	{
		string helpText	= "Use your torpedoes and deck gun\nto sink the enemy convoy.\nDon't let the convoy's escorts sink you.";
		
		m_buttons.Add( MenuButton.Create( this, helpText,
										  Screen.width - 10, Screen.height - 100, "OptionsBackClicked" ) );
	}
	
	// create the options menu
	void OptionsMenu()
	{
		
		m_buttons.Add( MenuSlider.Create( this, "Volume", m_buttonWidth, m_buttonHeight, "SetVolume", 
										  GameSettings.Instance.m_volume ) );
		
		// buttons
		m_buttons.Add( MenuButton.Create( this, GetInvertPanText(), "OptionsInvertPanClicked" ) );
		
		m_buttons.Add( MenuButton.Create( this, GetTurnButtonText(), "OptionsTurnButtonsClicked" ) );
		
		// only add the debug option if it is available
		if ( m_debugEnabled )
			m_buttons.Add( MenuButton.Create( this, GetDebugText(), "OptionsDebugClicked" ) );
		
		m_buttons.Add( MenuButton.Create( this, "Back", "OptionsBackClicked" ) );
	}
	
	// finally here's some actual behavior
	public void SetVolume( float newVolume )
	{
		GameSettings.SetVolume( newVolume );
		GameSettings.SaveSettings();
	}
	
	public void MainResumeClicked()
	{
		// close the main menu
		CloseMenu();
	}
	
	public void MainHelpClicked()
	{
		SwitchMenu( Mode.Help );
	}
	
	public void MainOptionsClicked()
	{
		SwitchMenu( Mode.Options );
	}
	
	IEnumerator ShowScoreSheet()
	{
		// close the menu while we do that
		CloseMenu( false );
		
		// The menu is hidden without side effects, the score sheet runs to completion, then the
		// menu is shown again.
		yield return StartCoroutine( ScoreCard.Instance.ShowScoreSheet( "Score Card" ) );
		
		// reopen the menu
		ShowMenu( false );
	}
	
	public void MainScoreClicked()
	{
		StartCoroutine( ShowScoreSheet() );
	}
	
	public IEnumerator MainDisengageClicked()
	{
		// Disengage is also checked on click, since the allowed state can change after the button
		// was created.
		if ( !GameSettings.Instance.GetAllowDisengage() )
		{
			CloseMenu();
			
			string	msg		= "You cannot disengage while enemy ships are actively hunting you.";
			yield return StartCoroutine( GUIInfoBox.Instance.Display( msg ) );
			
			yield break;
		}
		
		// close the menu while we do that
		CloseMenu( false );
		
		string	confirmString	= "Disengage from this convoy and\nreturn to main menu?";
		if( GameSettings.PatrolMode() )
		{
			confirmString	= "Disengage from this convoy and\nreturn to patrol?";
		}
		
		yield return StartCoroutine( GUIYesNoBox.Instance.QueryUser( confirmString, "Menu" ) );
		
		// Unpausing comes before GameOver so the end sequence runs with time flowing.
		GameSettings.Instance.Unpause();
		
		// if the user says yes, then tell the game settings to switch back to the menu view
		if( GUIYesNoBox.Instance.m_response )
		{
			StartCoroutine( GameSettings.Instance.GameOver( GameSettings.e_MissionEndState.Disengaged ) );
		}
	}
	
	public IEnumerator MainQuitClicked()
	{
		// The mode is set before the dialog so Escape while it is open quits, and is reset to Main
		// on a no answer.
		m_mode	= Mode.QuitConfirm;
		
		// close the menu while we do that
		CloseMenu( false );
		
		yield return StartCoroutine( GUIYesNoBox.Instance.QueryUser( "Quit to main menu?", "Menu" ) );
		
		// The dialog returns with the game unpaused whatever the answer; choosing no leaves the
		// menu closed and play running.
		GameSettings.Instance.Unpause();
		
		// if the user says yes, then tell the game settings to switch back to the menu view
		if( GUIYesNoBox.Instance.m_response )
		{
			Quit();
		}
		else
		{
			m_mode	= Mode.Main;
		}
	}
	
	void Quit()
	{
		m_mode	= Mode.Quit;
		
		StartCoroutine( GameSettings.Instance.GameOver( GameSettings.e_MissionEndState.Quit ) );
	}
	
	public void OptionsBackClicked()
	{		
		SwitchMenu( Mode.Main );
	}
	
	string GetInvertPanText()
	{
		string	normal	= "Invert";
		
		if ( GameSettings.Instance.m_invertPan )
			normal	= "Normal";
			
		return "Set Pan: " + normal;
	}
	
	public void OptionsInvertPanClicked()
	{
		GameSettings.Instance.m_invertPan	= !GameSettings.Instance.m_invertPan;
		
		// update button
		m_buttons[1].UpdateText( GetInvertPanText() );
		
		// if we're not patrolling
		if( !GameSettings.PatrolMode() && !GameSettings.ChallengeMode() )
		{
			// count the number of button clicks and unlock the debug option after 
			// a certain number of clicks
			m_invertClicks++;
			
			if ( m_invertClicks >= m_invertClicksToEnableDebug && !m_debugEnabled )
			{
				m_debugEnabled	= true;
				
				// rebuild the menu
				redrawMenu();
			}
		}
	}
	
	string GetTurnButtonText()
	{
		string	normal	= "Instant";
		
		if ( GameSettings.Instance.m_toggleTurnButtons )
			normal	= "Toggle";
			
		return "Turn Buttons: " + normal;
	}
	
	public void OptionsTurnButtonsClicked()
	{
		GameSettings.Instance.m_toggleTurnButtons	= !GameSettings.Instance.m_toggleTurnButtons;
		
		m_buttons[2].UpdateText( GetTurnButtonText() );
	}
	
	string GetDebugText()
	{
		string	normal	= "On";
		
		if ( GameSettings.Instance.m_displayDebug )
			normal	= "Off";
			
		return "Set Debug: " + normal;
	}
	
	public void OptionsDebugClicked()
	{
		GameSettings.Instance.m_displayDebug	= !GameSettings.Instance.m_displayDebug;
		
		m_buttons[3].UpdateText( GetDebugText() );
	}
	
	void Back()
	{
		switch ( m_mode )
		{
		// Escape from the main menu opens the quit confirmation; from any other mode it returns to
		// main.
		case Mode.Main:
			// same thing as clicking quit from main
			StartCoroutine( MainQuitClicked() );
			
			break;
			
		default:
			// open back to main
			OptionsBackClicked();
			break;
		}
	}
}
