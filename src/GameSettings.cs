using UnityEngine;
using System.Collections;

// Settings and game state that live for the whole run: the player's options (saved), the current game type,
// difficulty and mission, the game speed and the pause. One object named "GameSettings" survives level loads.
public class GameSettings : MonoBehaviour
{
	public enum e_Difficulty { Easy, Medium, Hard, Sim }
	public enum e_GameType { Patrol, Challenge, Tutorial }
	public enum e_MissionEndState { ConvoyDestroyed, Sunk, Disengaged, Quit }

	// Global scale applied to every speed, acceleration and rate of the ships, sub and torpedoes.
	public static float m_globalSpeedMultiplier = 1f;
	// Game speed steps double from 0.25x up to this.
	public static float m_maxTimeScale = 8f;
	const float m_minTimeScale = 0.25f;
	// Mouse interface rather than touches.
	public static bool MouseUI = true;

	// state
	public bool m_paused;
	public float m_timeScale = 1f;						// the player's chosen game speed
	public e_GameType m_gameType = e_GameType.Patrol;
	public e_Difficulty m_difficulty = e_Difficulty.Easy;
	public e_MissionEndState m_endState;
	public Lighting.e_TimeOfDay m_timeOfDay = Lighting.e_TimeOfDay.Daytime;
	public Lighting.e_LightRig m_lightRig = Lighting.e_LightRig.Random;
	public float m_aspectRatio = 4f / 3f;
	public ES2Settings m_ES2Settings = new ES2Settings();

	// player options (saved)
	public float m_volume = 1f;
	public bool m_invertPan;
	public bool m_toggleTurnButtons;

	// aids set by ApplyDifficulty
	public bool m_computerTargeting = true;
	public bool m_visibleSearchState = true;
	public bool m_visibleSonar = true;
	public bool m_convoyZigZag;

	// debug and mission switches
	public bool m_displayDebug;
	public bool m_godMode;
	public bool m_ignoreSub;
	public bool m_HDWater;
	public bool m_dudTorpedoes;
	public bool m_chartViewShips;
	public bool m_startSubmerged;
	public int m_maxShipFires = 3;

	// wave trails
	public float m_waveLifetime = 20f;
	public float m_waveSegmentSpacing = 10f;

	Challenge m_challenge;
	int m_challengeIndex;
	bool m_soundsPaused;
	bool m_gameOver;

	// save keys
	const string m_volumeKey = "Settings_Volume";
	const string m_invertPanKey = "Settings_InvertPan";
	const string m_turnButtonsKey = "Settings_ToggleTurnButtons";
	const string m_userNameKey = "UserName";
	const string m_progressKey = "Progress_";

	private static GameSettings instance;

	// Found by the object name GameSettings; created when no such object exists.
	public static GameSettings Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject obj = GameObject.Find("GameSettings");
				if (obj)
					instance = obj.GetComponent<GameSettings>();
				if (instance == null)
					instance = new GameObject("GameSettings").AddComponent<GameSettings>();
			}
			return instance;
		}
	}

	public void OnApplicationQuit()
	{
		instance = null;
	}

	void Awake()
	{
		// The first one wins; a copy that comes with a later level removes itself.
		if (instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);

		if (Screen.height > 0)
			m_aspectRatio = (float)Screen.width / Screen.height;

		LoadSettings();
	}

	void OnLevelWasLoaded(int level)
	{
		if (instance != this)
			return;
		// a new level, a new mission
		m_gameOver = false;
	}

	////////////////////////////////////////////////////////////////////////////////////
	// Difficulty and game type
	////////////////////////////////////////////////////////////////////////////////////

	public static e_Difficulty Difficulty
	{
		get { return Instance.m_difficulty; }
		set { Instance.m_difficulty = value; }
	}

	// Turns the difficulty's aids on or off; the convoy calls it before it spawns.
	public static void ApplyDifficulty()
	{
		e_Difficulty difficulty = Difficulty;
		Instance.m_computerTargeting = difficulty < e_Difficulty.Sim;
		Instance.m_visibleSearchState = difficulty < e_Difficulty.Sim;
		Instance.m_visibleSonar = difficulty == e_Difficulty.Easy;
		Instance.m_convoyZigZag = difficulty >= e_Difficulty.Hard;

		// the HUD may already be up
		GameObject gui = GameObject.Find("GUI2D");
		if (gui && gui.GetComponent<GUI2D>() && GUI2D.Instance)
			GUI2D.UpdateGUIVisibility();
	}

	public static void SetGameType(e_GameType gameType)
	{
		Instance.m_gameType = gameType;
	}

	public static bool PatrolMode()
	{
		return Instance.m_gameType == e_GameType.Patrol;
	}

	public static bool ChallengeMode()
	{
		return Instance.m_gameType == e_GameType.Challenge;
	}

	// Starts a challenge game: the challenge decides the time of day, light and whether the sub starts submerged.
	public static void SetChallenge(Challenge challenge)
	{
		Instance.m_challenge = challenge;
		Instance.m_challengeIndex = challenge.index;
		Instance.m_gameType = e_GameType.Challenge;
		Instance.m_timeOfDay = challenge.timeOfDay;
		Instance.m_lightRig = challenge.lightRig;
		Instance.m_startSubmerged = challenge.startSubmerged;
		GameStats.Start();
	}

	public static Challenge GetChallenge()
	{
		return Instance.m_challenge;
	}

	// 0 in a patrol or the training, the challenge's number (1..) in a challenge.
	public static int GetGameIndex()
	{
		if (ChallengeMode())
			return Instance.m_challengeIndex;
		return 0;
	}

	////////////////////////////////////////////////////////////////////////////////////
	// Progress: the highest difficulty unlocked, per game type (and per challenge)
	////////////////////////////////////////////////////////////////////////////////////

	static string GetProgressKey(e_GameType gameType, int index)
	{
		if (gameType == e_GameType.Challenge)
			return m_progressKey + gameType.ToString() + "_" + index.ToString();
		return m_progressKey + gameType.ToString();
	}

	public static int GetProgress(e_GameType gameType)
	{
		return GetProgress(gameType, GetGameIndex());
	}

	public static int GetProgress(e_GameType gameType, int index)
	{
		string key = GetProgressKey(gameType, index);
		if (!ES2.Exists(key))
			return (int)e_Difficulty.Easy;
		try
		{
			return ES2.Load<int>(key);
		}
		catch (System.Exception ex)
		{
			Debug.LogWarning("GameSettings: could not read " + key + ": " + ex.Message);
			return (int)e_Difficulty.Easy;
		}
	}

	// Unlocks the next difficulty of the current game (up to Sim) and saves it.
	public static void AdvanceProgress(e_GameType gameType)
	{
		int index = GetGameIndex();
		int progress = GetProgress(gameType, index);
		if (progress >= (int)e_Difficulty.Sim)
			return;
		progress++;
		try
		{
			ES2.Save(progress, GetProgressKey(gameType, index));
			Debug.Log("Unlocked " + ((e_Difficulty)progress).ToString() + " difficulty");
		}
		catch (System.Exception ex)
		{
			ErrorHandler.ShowWriteErrorMessage(ex.Message);
		}
	}

	////////////////////////////////////////////////////////////////////////////////////
	// Options
	////////////////////////////////////////////////////////////////////////////////////

	public static void SetVolume(float volume)
	{
		Instance.m_volume = Mathf.Clamp01(volume);
		AudioListener.volume = Instance.m_volume;
	}

	public static void SaveSettings()
	{
		try
		{
			ES2.Save(Instance.m_volume, m_volumeKey);
			ES2.Save(Instance.m_invertPan, m_invertPanKey);
			ES2.Save(Instance.m_toggleTurnButtons, m_turnButtonsKey);
		}
		catch (System.Exception ex)
		{
			ErrorHandler.ShowWriteErrorMessage(ex.Message);
		}
	}

	void LoadSettings()
	{
		try
		{
			if (ES2.Exists(m_volumeKey))
				m_volume = ES2.Load<float>(m_volumeKey);
			if (ES2.Exists(m_invertPanKey))
				m_invertPan = ES2.Load<bool>(m_invertPanKey);
			if (ES2.Exists(m_turnButtonsKey))
				m_toggleTurnButtons = ES2.Load<bool>(m_turnButtonsKey);
		}
		catch (System.Exception ex)
		{
			Debug.LogWarning("GameSettings: could not read the settings: " + ex.Message);
		}
		AudioListener.volume = m_volume;
	}

	// The name the player last posted a high score under ("" if none).
	public static string LoadUserName()
	{
		try
		{
			if (ES2.Exists(m_userNameKey))
				return ES2.Load<string>(m_userNameKey);
		}
		catch (System.Exception ex)
		{
			Debug.LogWarning("GameSettings: could not read the user name: " + ex.Message);
		}
		return string.Empty;
	}

	public static void SaveUserName(string userName)
	{
		try
		{
			ES2.Save(userName, m_userNameKey);
		}
		catch (System.Exception ex)
		{
			ErrorHandler.ShowWriteErrorMessage(ex.Message);
		}
	}

	////////////////////////////////////////////////////////////////////////////////////
	// Pause and game speed
	////////////////////////////////////////////////////////////////////////////////////

	public void Pause()
	{
		Pause(false);
	}

	public void Pause(bool pauseSounds)
	{
		m_paused = true;
		Time.timeScale = 0f;
		if (pauseSounds && !m_soundsPaused)
		{
			SoundManager.Instance.PauseAllSounds();
			m_soundsPaused = true;
		}
	}

	public void Unpause()
	{
		m_paused = false;
		Time.timeScale = m_timeScale;
		if (m_soundsPaused)
		{
			SoundManager.Instance.UnpauseAllSounds();
			m_soundsPaused = false;
		}
	}

	public static void IncreaseTimeScale()
	{
		SetTimeScale(Mathf.Min(Instance.m_timeScale * 2f, m_maxTimeScale));
	}

	public static void DecreaseTimeScale()
	{
		SetTimeScale(Mathf.Max(Instance.m_timeScale * 0.5f, m_minTimeScale));
	}

	// Back to normal speed (anything that needs the player's attention calls this).
	public static void ResetTimeScale()
	{
		if (Instance.m_timeScale == 1f)
			return;
		SetTimeScale(1f);

		// keep the HUD's speed button in step
		GameObject gui = GameObject.Find("GUI2D");
		if (gui)
		{
			GUI2D gui2D = gui.GetComponent<GUI2D>();
			if (gui2D && gui2D.m_timeScaleText)
				gui2D.SetTimeScalebuttonText();
		}
	}

	static void SetTimeScale(float timeScale)
	{
		Instance.m_timeScale = timeScale;
		if (!Instance.m_paused)
			Time.timeScale = timeScale;
	}

	public bool GetAllowDisengage()
	{
		// The player may leave when no escort is hunting the sub.
		Convoy convoy = Convoy.Instance;
		if (convoy == null || convoy.m_convoyDestroyers == null)
			return true;
		foreach (ConvoyDestroyer destroyer in convoy.m_convoyDestroyers)
		{
			if (destroyer && !destroyer.OkayToDisengage())
				return false;
		}
		return true;
	}

	////////////////////////////////////////////////////////////////////////////////////
	// End of a mission
	////////////////////////////////////////////////////////////////////////////////////

	public IEnumerator GameOver(e_MissionEndState endState)
	{
		// Only the first ending of a mission counts (the sub may sink while the convoy's end is pending).
		if (m_gameOver)
			yield break;
		m_gameOver = true;

		m_endState = endState;
		Debug.Log("Mission over: " + endState.ToString());

		// time runs normally again
		m_timeScale = 1f;
		Unpause();

		if (PatrolMode())
		{
			if (Convoy.Instance)
				GameStats.EndConvoy();

			// Keeps the sub's ammunition and damage for the patrol (a sunk sub's save is deleted).
			Patrol.Instance.Save();

			if (endState == e_MissionEndState.Quit)
			{
				LoadingScreen.loadLevel("Wrapper");
			}
			else
			{
				// A lost sub ends the patrol on the patrol map once it is up.
				if (endState == e_MissionEndState.Sunk)
					StartCoroutine(EndPatrolWhenMapLoaded());
				LoadingScreen.loadLevel(LoadingScreen.LevelName);
			}
		}
		else if (ChallengeMode())
		{
			float time = Time.timeSinceLevelLoad;
			if (Convoy.Instance)
			{
				time = Convoy.Instance.m_encounterTime;
				GameStats.EndConvoy();
			}
			GameStats.Stop();

			// (the challenge came from the title level, whose objects are gone by now: test the reference itself)
			if (endState == e_MissionEndState.ConvoyDestroyed && (object)m_challenge != null)
			{
				string results = m_challenge.GetResultsString(time);
				if (GetProgress(e_GameType.Challenge) == (int)Difficulty)
					AdvanceProgress(e_GameType.Challenge);
				Highscores.SaveLocalChallengeScore(time);

				yield return StartCoroutine(GUIInfoBox.Instance.Display(results));

				// As a patrol's end does: a score that makes this challenge's online board is offered, with the time.
				int score = ScoreCard.GetTotalScore();
				yield return StartCoroutine(Highscores.Instance.GetMinLeaderboardScore(Difficulty, m_gameType, GetGameIndex()));
				if (score > Highscores.Instance.m_minHighScore)
					yield return StartCoroutine(GameStats.Instance.AskSaveNetworkHighScore(score, time));
			}

			// the next game chooses these again
			m_startSubmerged = false;
			m_lightRig = Lighting.e_LightRig.Random;

			LoadingScreen.loadLevel("Wrapper");
		}
		else
		{
			m_godMode = false;
			LoadingScreen.loadLevel("Wrapper");
		}
	}

	IEnumerator EndPatrolWhenMapLoaded()
	{
		// wait for the level change, then for the map
		yield return null;
		while (GUIPatrol.Instance == null)
			yield return null;

		GUIPatrol map = GUIPatrol.Instance;
		map.StartCoroutine(map.PatrolFinished(Patrol.PatrolEndState.Sunk));
	}
}
