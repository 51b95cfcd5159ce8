/*
 * Holds the settings of one challenge level and builds its end-of-run results text, comparing the
 * finishing time with the best time stored for the current difficulty.
 */
using UnityEngine;

public class Challenge : MonoBehaviour {
	public int index;
	public string name;
	public string type;
	public string description;
	public Sprite image;
	
	// Challenge measurements
	public Lighting.e_TimeOfDay timeOfDay;
	public Lighting.e_LightRig lightRig;
	public int torpedoCount = -1;
	public int shellCount = -1;
	public int decoyCount = -1;
	public bool startSubmerged;
	
	public override string ToString() {
		return index.ToString() + ": " + name;
	}
	
	public string GetResultsString(float time) {
		string str = string.Empty;
		// The text starts with a colour code built from cyan.
		str += Colors.ColorToHex(Color.cyan);
		str += "challenge " + index + " complete!\n";
		str += GameStats.GetStatsRow("Completion time", Clock.TimeToString(time, true), false);
		
		float bestTime = Highscores.GetChallengeBestTime(index, GameSettings.Difficulty);
		// A stored best of 0 means no best exists yet, so any time counts as a new best.
		if(bestTime == 0 || time < bestTime)
			str += "\nThis is your new best time on " + GameSettings.Difficulty.ToString() + " difficulty!\n";
		
		// This line needs an earlier best. For a time of 90 and a best of 120, it reports the old
		// best and a gap of 30 seconds.
		if(bestTime > 0 && time < bestTime) {
			str += "beating your previous best time of " + Clock.TimeToString(bestTime, true) + "\n";
			str += "by " + Clock.TimeToString(bestTime - time, true) + ".\n";
		}
		
		return str;
	}
}
