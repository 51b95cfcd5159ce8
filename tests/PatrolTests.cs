/*
 * Drives the game through Play.Run, which takes a level to load (or null to stay in the current
 * one) and then text commands such as click, tap, wait and show, and returns text that the tests
 * search with Assert.Contains. Between runs the tests read and set fields of Patrol.Instance,
 * GameStats and GameSettings directly, either to set up a case or to check what was saved and
 * loaded. xUnit builds a new instance for every test, so the constructor resets Play before each
 * one and Dispose resets EngineHost after it. WaitFor polls the output for a prompt, and TapAt
 * turns a map world position into a screen tap.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// A patrol played from the title menu, and the rules it rests on.
public class PatrolTests : IDisposable
{
    public PatrolTests() { Play.Reset(); }
    public void Dispose() { EngineHost.Reset(); }

    // Waits (at most `seconds`) until the output shows `text`; answers convoy reports with No on the way.
    static string WaitFor(string text, float seconds)
    {
        // all keeps every polled chunk, so the caller can also assert on text shown before the
        // match, including the answers given to convoy prompts on the way.
        string all = "";
        // Polls in 0.25-second steps, so seconds = 15 gives at most 60 polls; if the text never
        // appears, everything gathered is still returned and the caller's Assert fails.
        for (float t = 0; t < seconds; t += 0.25f)
        {
            string o = Play.Run(null, "wait 0.25", "show");
            all += o;
            if (o.Contains(text)) return all;
            // Answering No lets time keep running toward the awaited text, and the reply's output
            // also goes into all.
            if (o.Contains("Engage?")) all += Play.Run(null, "click No", "wait 0.25");
        }
        return all;
    }

    static void TapAt(Vector3 world)
    {
        // The world point goes through MapCamera into screen pixels, so the tap lands where the
        // point is drawn whatever the camera's position or zoom.
        Vector3 s = GameObject.Find("MapCamera").GetComponent<Camera>().WorldToScreenPoint(world);
        // InvariantCulture keeps a dot as the decimal separator, so the command reads like "tap
        // 512.5 384" and never "512,5" under a comma-decimal locale.
        Play.Run(null, string.Format(System.Globalization.CultureInfo.InvariantCulture, "tap {0} {1}", s.x, s.y));
    }

    [Fact]
    public void PatrolFromTheTitleMenuThroughABattleBackToBase()
    {
        // The tap at 256 192 sets a course on the map, and the later wait gives the sub time to
        // meet a convoy, whose Engage? prompt is asserted next.
        string o = Play.Run("Wrapper", "click New Patrol", "click Easy", "wait 8", "tap 256 192", "wait 4", "show");
        Assert.Contains("Engage?", o);
        // Yes accepts the encounter and loads the battle level, one torpedo is fired, and
        // Disengage with Yes ends the mission so play returns to the map.
        o = Play.Run(null, "click Yes", "wait 5", "click Fire", "wait 1", "click Menu", "click Disengage", "click Yes", "wait 1", "show");
        Assert.Contains("Loading level RandomMission", o);
        Assert.Contains("Mission over: Disengaged", o);
        Assert.Contains("GUI/AmmoBar/AmmoText: torpedoes: 24 ", o);   // the fired torpedo is gone on the map
        // The return-to-base prompt comes later, so WaitFor polls for up to 15 seconds and answers
        // any further convoy reports with No, which keeps them out of the counts below.
        o = WaitFor("Return to base and complete your Patrol?", 15);
        Assert.Contains("Return to base and complete your Patrol?", o);
        // Each show captures one screen of the patrol's ending, and Close and OK move on through
        // the dialogs that follow the Yes.
        o = Play.Run(null, "click Yes", "wait 2", "show", "click Close", "wait 2", "show", "click OK", "wait 2", "show");
        Assert.Contains("Patrol Ended. Final Score:", o);
        Assert.Contains("convoys encountered: 1 ", o);   // spotting and saving made no record of its own
        Assert.Contains("MenuWrapperRoot/MenuButton(Clone)/Text: New Patrol", o);
        // Only the output after the last return to Wrapper is checked, so an earlier menu that
        // still offered Continue Patrol does not count; the ended patrol must leave no save to
        // continue.
        Assert.DoesNotContain("Continue Patrol", o.Substring(o.LastIndexOf("Loading level Wrapper")));
        Assert.DoesNotContain("EXCEPTION", o);

        Play.Run(null, "click New Patrol", "click Easy", "wait 1");   // the next patrol counts only its own convoys
        // Starting a new patrol must reset convoyCount to zero and empty Convoys.
        Assert.Equal(0, GameStats.Instance.convoyCount);
        Assert.Empty(GameStats.Instance.Convoys);
    }

    [Fact]
    public void SavedPatrolContinuesAtItsOwnDifficultyAndAnOldVersionIsDropped()
    {
        Play.Run("Wrapper");
        ES2.Save(2, "Progress_Patrol");   // Hard unlocked
        Play.Run(null, "click New Patrol", "click Hard", "wait 3", "click Menu");
        Patrol p = Patrol.Instance;
        // These values are read before Save & Exit and compared after loading.
        float progress = p.m_progress, fuel = p.m_fuel;
        Vector3 position = p.m_position, target = p.m_targetDestination;
        string points = string.Join(",", p.m_resupplyPoints), reports = string.Join(",", p.m_convoyReports);
        // Values a fresh Hard patrol would not start with, so reading 9 and 77 back can only come
        // from the save.
        p.m_torpedoes = 9;
        p.m_convoyReportTimes[0] = 77;
        string times = string.Join(",", p.m_convoyReportTimes);
        Play.Run(null, "click Save & Exit", "wait 1");

        // With Easy as the current setting, the asserts below show whether loading restores the
        // saved difficulty or keeps the current one.
        GameSettings.Difficulty = GameSettings.e_Difficulty.Easy;   // as a restarted game has it
        string o = Play.Run(null, "click Continue Patrol");   // loaded, the map not yet running
        Assert.Contains("Continuing patrol from", o);
        p = Patrol.Instance;
        Assert.Equal(GameSettings.e_Difficulty.Hard, GameSettings.Difficulty);
        Assert.Equal(15, p.m_maxTorpedoes);   // the saved difficulty's limits, not the current one's
        Assert.Equal(5, p.m_maxDecoys);
        Assert.Equal("War Patrol, November 1944", p.m_name);
        Assert.Equal(27f, p.m_moveSpeed);
        Assert.Equal(9, p.m_torpedoes);
        // Progress is compared after rounding to whole units and fuel to one decimal place, which
        // allows small differences between the saved and loaded values.
        Assert.Equal(progress, p.m_progress, 0);
        Assert.Equal(fuel, p.m_fuel, 1);
        Assert.Equal(position, p.m_position);
        Assert.Equal(target, p.m_targetDestination);
        Assert.Equal(points, string.Join(",", p.m_resupplyPoints));
        Assert.Equal(reports, string.Join(",", p.m_convoyReports));
        Assert.Equal(times, string.Join(",", p.m_convoyReportTimes));
        // After half a second on the map, the ammo bar must show the loaded 9.
        Assert.Contains("torpedoes: 9 ", Play.Run(null, "wait 0.5", "show"));

        Play.Run(null, "click Menu", "click Save & Exit", "wait 1");
        // Overwriting the stored PatrolVersion with 2 makes the save fail the version check, so
        // Continue Patrol reports it as older and OK deletes it.
        ES2.Save(2, "PatrolVersion");
        o = Play.Run(null, "click Continue Patrol", "wait 1", "show");
        Assert.Contains("The saved patrol is from an older version", o);
        o = Play.Run(null, "click OK", "wait 1", "show");
        Assert.False(Patrol.SavedPatrolExists());
        Assert.DoesNotContain("Continue Patrol", o);
    }

    [Fact]
    public void EachDifficultySetsItsResupplyPointsAndAmmunition()
    {
        Play.Run("Wrapper");
        // Rows follow difficulty 0 to 3 and hold resupply count, torpedoes (also the maximum) and
        // decoys; the last two difficulties share 4, 15 and 5.
        int[,] expected = { { 7, 25, 10 }, { 5, 20, 7 }, { 4, 15, 5 }, { 4, 15, 5 } };
        string[] dates = { "September 1940", "July 1942", "November 1944", "March 1945" };
        for (int d = 0; d < dates.Length; d++)
        {
            // Casting the loop index relies on the enum values 0 to 3 matching the rows of
            // expected and dates.
            GameSettings.Difficulty = (GameSettings.e_Difficulty)d;
            // Init rebuilds the patrol for the current difficulty, so no patrol has to be started
            // through the menu.
            Patrol.Instance.Init();
            Patrol p = Patrol.Instance;
            Assert.Equal("War Patrol, " + dates[d], p.m_name);
            Assert.Equal(expected[d, 0], p.m_resupplyCount);
            Assert.Equal(expected[d, 1], p.m_torpedoes);
            Assert.Equal(expected[d, 1], p.m_maxTorpedoes);
            Assert.Equal(185, p.m_maxShells);
            Assert.Equal(expected[d, 2], p.m_decoys);
            // Every difficulty starts with a full tank.
            Assert.Equal(Patrol.m_maxFuelCapacity, p.m_fuel);
        }
        // the map places that many resupply markers (Sim's four here)
        Play.Run(null, "load Patrol", "wait 0.1");
        Assert.Equal(4, GameObject.Find("Resupply Markers").transform.childCount);
    }

    [Fact]
    public void ResupplyRefuelsRepairsRefillsAndSaves()
    {
        Play.Run("Wrapper", "click New Patrol", "click Easy", "wait 0.5");
        Patrol p = Patrol.Instance;
        // Every stock is set below its Easy starting value and the motors are broken, so each
        // refill and the repair can be seen afterwards.
        p.m_torpedoes = 3;
        p.m_shells = 0;
        p.m_decoys = 1;
        p.m_fuel = 50;
        p.m_subDestroyedLocations.Add(SubDamage.e_Location.motors);
        Vector3 sub = PatrolSubIcon.Instance.transform.position;
        // The resupply marker nearest the sub is chosen, which keeps the trip short enough for
        // WaitFor's 20 seconds.
        GameObject marker = GameObject.Find("Resupply Markers").transform.Cast<Transform>()
            .OrderBy(t => Vector3.Distance(t.position, sub)).First().gameObject;
        // Markers are named by their resupply point index, and that index must leave
        // m_resupplyPoints once it is used.
        int idx = int.Parse(marker.name);
        TapAt(marker.transform.position);
        string o = WaitFor("Stop for resupply/repairs?", 20);
        // Fuel is read when the prompt appears, so the check below measures only what the resupply
        // adds.
        float fuel = p.m_fuel;
        Assert.Contains("It will take about 16 hours.", o);   // 12 hours and 4 for the broken motors
        o = Play.Run(null, "click Yes", "wait 3", "show");
        Assert.Contains("Resupply complete!", o);
        Assert.Contains("torpedoes: 25        shells: 185        decoys: 10", o);
        Assert.Empty(p.m_subDestroyedLocations);
        // Fuel must rise by m_refuelAmount times m_maxFuelCapacity, and the check allows up to one
        // unit less.
        Assert.InRange(p.m_fuel, fuel + Patrol.m_refuelAmount * Patrol.m_maxFuelCapacity - 1, fuel + Patrol.m_refuelAmount * Patrol.m_maxFuelCapacity);
        Assert.DoesNotContain(idx, p.m_resupplyPoints);
        Assert.Equal(1, GameStats.Instance.resupplies);
        // A finished resupply also writes a save.
        Assert.True(Patrol.SavedPatrolExists());
    }

    [Fact]
    public void OutOfFuelRollsForRescueAndAnEarnedPatrolUnlocksTheNextDifficulty()
    {
        Play.Run("Wrapper", "click New Patrol", "click Easy", "wait 0.5");
        // Recording a ship sunk in this patrol makes the patrol count as earned, which the Medium
        // unlock below depends on.
        GameStats.currentConvoy.shipTypesSunk[0] = 1;   // a ship sunk in this patrol
        // A sliver of fuel runs out within the three seconds WaitFor is given.
        Patrol.Instance.m_fuel = 0.01f;
        string o = WaitFor("You've run out of fuel.", 3);
        Assert.Contains("You've run out of fuel.", o);
        o = Play.Run(null, "click OK", "wait 3", "show");
        Assert.Contains("rangetoBase:", o);
        // The rescue roll is random, so either outcome passes.
        Assert.True(o.Contains("rescue your boat") || o.Contains("never heard from again"));
        o = Play.Run(null, "click OK", "wait 2", "show", "click Close", "wait 2", "click OK", "wait 5", "show");
        Assert.Contains("Patrol Ended. Final Score:", o);
        Assert.Contains("Unlocked Medium difficulty", o);
        Assert.Contains("Saving local high score", o);
        // Exactly one Easy high score exists, and patrol progress becomes 1, which is Medium
        // unlocked.
        Assert.Single(Highscores.LoadLocalHighScores(GameSettings.e_Difficulty.Easy));
        Assert.Equal(1, GameSettings.GetProgress(GameSettings.e_GameType.Patrol));
        Assert.False(Patrol.SavedPatrolExists());
    }

    [Fact]
    public void ARemovedConvoyReportLeavesTheOthersTheirTimes()
    {
        Play.Run("Wrapper", "click New Patrol", "click Easy", "wait 0.5");
        Patrol p = Patrol.Instance;
        // The first report is removed below, and a late report with time 3000 is added, so a times
        // list that fell out of step with the reports list would be caught.
        int first = p.m_convoyReports[0];
        // GetUnusedPointIndex gives a map point that has no report yet, so the added marker does
        // not clash with an existing one.
        int late = GUIPatrol.Instance.GetUnusedPointIndex();
        ConvoySpotMarker.Add(late, 3000);
        p.m_convoyReports.Add(late);
        p.m_convoyReportTimes.Add(3000);
        GameObject.Find("Convoy Spotted Markers/" + first).GetComponent<ConvoySpotMarker>().Remove();
        // The two lists stay parallel, so removing a report must also remove the time at the same
        // index.
        Assert.Equal(p.m_convoyReports.Count, p.m_convoyReportTimes.Count);
        Assert.Equal(3000, p.m_convoyReportTimes[p.m_convoyReports.IndexOf(late)]);

        Play.Run(null, "load Patrol", "wait 0.1");   // the map comes back (as after a battle)
        // Reloading the map rebuilds the markers from the lists, so this marker's m_birthtime must
        // come from the stored 3000.
        Assert.Equal(3000f, GameObject.Find("Convoy Spotted Markers/" + late).GetComponent<ConvoySpotMarker>().m_birthtime);
    }

    // A patrol saved at the end of a battle continues after the game is quit on the map and started again (its
    // convoy's counts need the ship types).
    [Fact]
    public void APatrolSavedAfterABattleContinuesAfterARestart()
    {
        // Same route as the first test up to Disengage, which ends the battle and saves the
        // patrol.
        Play.Run("Wrapper", "click New Patrol", "click Easy", "wait 8", "tap 256 192", "wait 4", "click Yes", "wait 5",
            "click Fire", "wait 1", "click Menu", "click Disengage", "click Yes");
        // Read right after disengaging, as bounds for the values restored after the restart.
        float progress = Patrol.Instance.m_progress, fuel = Patrol.Instance.m_fuel;
        Play.Run(null, "wait 1");
        // Quit followed by Reset stands for leaving the game on the map and starting it again.
        EngineHost.Quit();
        EngineHost.Reset();   // a restart keeps only the saved files
        string o = Play.Run("Wrapper", "click Continue Patrol", "wait 0.1", "show");
        Assert.Contains("Loading Convoy #1", o);
        // Progress may move ahead by up to 100 and fuel may drop by up to 1 while the map runs
        // before the quit.
        Assert.InRange(Patrol.Instance.m_progress, progress, progress + 100);
        Assert.InRange(Patrol.Instance.m_fuel, fuel - 1, fuel);
        Assert.Contains("GUI/AmmoBar/AmmoText: torpedoes: 24 ", o);
        Assert.DoesNotContain("ERROR", o);
    }

    // Opening and closing the map's menu, or a tap on its ammunition bar, leaves the sub's course alone.
    [Fact]
    public void TheMapsButtonsLeaveTheCourseAlone()
    {
        Play.Run("Wrapper", "click New Patrol", "click Easy", "wait 0.5");
        // Tapping a world point sets a course, and the menu and ammunition bar taps that follow
        // must leave it unchanged.
        TapAt(new Vector3(200, 100, 0));
        Vector3 course = Patrol.Instance.m_targetDestination;
        Play.Run(null, "click Menu", "click Resume", "tap 512 30", "wait 0.5");
        Assert.Equal(course, Patrol.Instance.m_targetDestination);
    }

    // An expired convoy report leaves the lists, so a long patrol always finds a free map point.
    [Fact]
    public void AnExpiredConvoyReportLeavesTheLists()
    {
        Play.Run("Wrapper", "click New Patrol", "click Easy", "wait 0.5");
        Patrol p = Patrol.Instance;
        Assert.NotEmpty(p.m_convoyReports);
        p.m_progress = 240 * 60 + 100;   // past the first reports' lifetime
        p.m_nextConvoyReportedTime = 1000000;   // no new report or encounter meanwhile
        p.m_timeToNextEncounter = 1e6f;
        // One short wait lets the map's update drop the expired reports, and the lists and the
        // markers must empty together.
        Play.Run(null, "wait 0.2");
        Assert.Empty(p.m_convoyReports);
        Assert.Empty(p.m_convoyReportTimes);
        Assert.Equal(0, GameObject.Find("Convoy Spotted Markers").transform.childCount);
    }
}
