using UnityEngine;

// Level changes go through here, so the game knows which level it is in and where a patrol's battles return to.
public static class LoadingScreen
{
	// The level a patrol's battles return to (Patrol.Init sets it).
	public static string LevelName = "Patrol";

	// True while a battle level (the sub, its weapons and damage) is loaded.
	public static bool CombatLevelLoaded
	{
		get
		{
			string level = Application.loadedLevelName;
			return level == "RandomMission" || level == "Tutorial" || level.StartsWith("Challenge");
		}
	}

	public static void loadLevel(string levelName)
	{
		loadLevel(levelName, 0);
	}

	// screen: which loading picture to show (0 = the plain one); there are no pictures here, so it is only logged.
	public static void loadLevel(string levelName, int screen)
	{
		Debug.Log("Loading level " + levelName + (screen != 0 ? " (loading screen " + screen + ")" : ""));
		Application.LoadLevel(levelName);
	}
}
