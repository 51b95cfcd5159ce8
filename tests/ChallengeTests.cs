/*
 * Tests for the challenge mode, driven through Play.Run. Each call takes a level name (or null to
 * carry on from where the previous call left the game) and a list of scripted commands such as
 * "click X", "wait N" and "show". The text that "show" returns is what the tests search. The
 * game's own singletons and statics are read directly to check settings, weapons, progress and
 * best times. Because the tests rely on empty progress and best times, every test begins from
 * Play.Reset.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The challenges, from the title menu.
public class ChallengeTests
{
    public ChallengeTests()
    {
        // xUnit builds a new instance for each Fact, so this reset runs before every test; the
        // asserts that expect a best time of 0 or progress of 0 depend on it.
        Play.Reset();
    }

    // Sinks every convoy ship with the game's own damage call, then lets the game end the mission.
    static string SinkConvoy()
    {
        // ToList iterates over a copy, so the loop still reaches every ship even if ApplyDamage
        // changes m_convoyShips while it runs.
        foreach (ShipInfo ship in Convoy.Instance.m_convoyShips.ToList()) ship.ApplyDamage(10000);
        return Play.Run(null, "wait 60", "show");
    }

    [Fact]
    public void PlayerPagesToChallengeTwoPlaysItAndQuits()
    {
        // Next pages past challenge 1, so Play opens challenge 2's difficulty list; with no
        // progress yet only Easy is offered, which is why no Medium text may appear.
        string menu = Play.Run("Wrapper", "click Challenges", "click Next", "click Play", "show");
        Assert.Contains("TitleText: Challenge 2: Night Raid", menu);
        Assert.Contains("TypeText: Stealth attack", menu);
        Assert.Contains("Difficulty/Buttons/0/Text: Easy", menu);
        Assert.Contains("Difficulty/BestTimes/0: N/A", menu);
        Assert.DoesNotContain("Medium", menu);

        Play.Run(null, "click Easy", "wait 5");
        Assert.Equal("Challenge02", Application.loadedLevelName);
        // Night, hazy light and the weapon counts are this challenge's own setup, read back from
        // the game's singletons after the level has run for a few seconds.
        Assert.Equal(Lighting.e_TimeOfDay.Night, GameSettings.Instance.m_timeOfDay);
        Assert.Equal(Lighting.e_LightRig.Hazy, GameSettings.Instance.m_lightRig);
        Assert.Equal(6, SubWeapons.Instance.m_torpedoCount);
        Assert.Equal(0, SubWeapons.Instance.m_shellCount);
        Assert.Equal(2, SubWeapons.Instance.m_decoyCount);
        Assert.True(SubMovement.Instance.transform.position.y < -1f);

        string quit = Play.Run(null, "click Menu", "click Quit", "click Yes", "wait 2", "show");
        // Quitting ends the mission and returns to Wrapper without recording a best time or
        // progress for challenge 2, as the last two asserts check.
        Assert.Contains("Mission over: Quit", quit);
        Assert.Equal("Wrapper", Application.loadedLevelName);
        Assert.Contains("Text: Challenges", quit);
        Assert.Equal(0f, Highscores.GetChallengeBestTime(2, GameSettings.e_Difficulty.Easy));
        Assert.Equal(0, GameSettings.GetProgress(GameSettings.e_GameType.Challenge, 2));
    }

    [Fact]
    public void WinningAtTheTopDifficultyUnlocksTheNextAndKeepsTheTime()
    {
        // Play without Next opens challenge 1, the first one listed.
        Play.Run("Wrapper", "click Challenges", "click Play", "click Easy", "wait 5");
        string won = SinkConvoy();
        Assert.Contains("challenge 1 complete!", won);
        Assert.Contains("This is your new best time on Easy difficulty!", won);
        // On a fresh start Easy is the top unlocked difficulty, so winning it unlocks Medium and
        // raises challenge 1's progress from 0 to 1.
        Assert.Contains("Unlocked Medium difficulty", won);
        float first = Highscores.GetChallengeBestTime(1, GameSettings.e_Difficulty.Easy);
        Assert.True(first > 0f);

        // The OK and No clicks bring the game back to the Wrapper menu, where Challenges then Play
        // reopens challenge 1's difficulty list.
        string menu = Play.Run(null, "click OK", "wait 2", "click No", "wait 2", "click Challenges", "click Play", "show");
        Assert.Equal("Wrapper", Application.loadedLevelName);
        Assert.Equal(1, GameSettings.GetProgress(GameSettings.e_GameType.Challenge, 1));
        Assert.Equal(0, GameSettings.GetProgress(GameSettings.e_GameType.Challenge, 2));
        Assert.Contains("Difficulty/Buttons/1/Text: Medium", menu);
        // The menu shows the stored time through Clock.TimeToString with true, so the expected
        // text is formatted the same way.
        Assert.Contains("Difficulty/BestTimes/0: " + Clock.TimeToString(first, true), menu);
        Assert.Contains("Difficulty/BestTimes/1: N/A", menu);

        // Easy again (below the top unlocked difficulty): nothing more unlocks.
        Play.Run(null, "click Easy", "wait 5");
        string again = SinkConvoy();
        Assert.Contains("challenge 1 complete!", again);
        Assert.DoesNotContain("Unlocked", again);
        Play.Run(null, "click OK", "wait 2", "click No", "wait 2");
        Assert.Equal(1, GameSettings.GetProgress(GameSettings.e_GameType.Challenge, 1));
    }

    // Each challenge level sails its own convoy; ships with a harder first difficulty join only from that one on.
    [Fact]
    public void EachChallengeSailsItsOwnConvoy()
    {
        List<string> convoys = new List<string>();
        foreach (GameSettings.e_Difficulty difficulty in new[] { GameSettings.e_Difficulty.Easy, GameSettings.e_Difficulty.Hard })
            for (int index = 1; index <= 3; index++)
            {
                // Reset before each of the six loads, so every convoy comes from a fresh level at
                // the chosen difficulty.
                Play.Reset();
                GameSettings.Difficulty = difficulty;
                Play.Run("Challenge0" + index, "wait 1");
                convoys.Add(string.Join(",", Convoy.Instance.m_convoyShips.Select(s => s.Type)));
            }
        // Three challenges at two difficulties give six ship lists, and all six must differ.
        Assert.Equal(6, convoys.Distinct().Count());
        for (int index = 0; index < 3; index++)
            Assert.True(convoys[index].Split(',').Length < convoys[index + 3].Split(',').Length, convoys[index]);
    }

    [Fact]
    public void BestTimeIsKeptOnlyWhenBetter()
    {
        Play.Run("Wrapper");
        // m_challenges is zero-based: entry 2 is challenge 3, the number later passed to
        // GetChallengeBestTime.
        Challenge challenge = ChallengeMenu.Instance.m_challenges[2];
        GameSettings.Difficulty = GameSettings.e_Difficulty.Hard;
        // SaveLocalChallengeScore takes only a time, so the difficulty and challenge it files the
        // time under are set here first.
        GameSettings.SetChallenge(challenge);

        Highscores.SaveLocalChallengeScore(300f);
        Assert.Equal(300f, Highscores.GetChallengeBestTime(3, GameSettings.e_Difficulty.Hard));

        // 400 is slower than the stored 300, so the results carry no new-best text and saving 400
        // leaves 300 in place.
        string slower = challenge.GetResultsString(400f);
        Assert.DoesNotContain("new best time", slower);
        Highscores.SaveLocalChallengeScore(400f);
        Assert.Equal(300f, Highscores.GetChallengeBestTime(3, GameSettings.e_Difficulty.Hard));

        string faster = challenge.GetResultsString(200f);
        Assert.Contains("This is your new best time on Hard difficulty!", faster);
        Assert.Contains("beating your previous best time of " + Clock.TimeToString(300f, true), faster);
        // The margin is 300 - 200 = 100, formatted the same way as the times.
        Assert.Contains("by " + Clock.TimeToString(100f, true), faster);
        Highscores.SaveLocalChallengeScore(200f);
        Assert.Equal(200f, Highscores.GetChallengeBestTime(3, GameSettings.e_Difficulty.Hard));

        // other difficulties and challenges keep their own (empty) records
        Assert.Equal(0f, Highscores.GetChallengeBestTime(3, GameSettings.e_Difficulty.Easy));
        // A challenge with no record shows N/A rather than a time.
        Assert.Equal("N/A", Highscores.GetChallengeBestTimeString(1, GameSettings.e_Difficulty.Hard));
    }
}
