using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// High scores, game stats, saved data, the stand-in stats server.
public class ScoresTests : IDisposable
{
    readonly StatsServer server = new StatsServer(0, Database.secretKey);

    public ScoresTests()
    {
        Play.Reset();
        // the card's rows are kept in a static for the whole session: a new engine needs them found again
        typeof(Highscores).GetField("m_dataRowObjs", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        server.Start();
        string target = "127.0.0.1:" + server.Port;
        WWW.HostMap["stats.example"] = target;
        WWW.HostMap["ralvalia.example"] = target;
        for (int i = 1; i <= 12; i++) PatrolScore(i);
    }

    // Easy patrol score i of another player ("Cap i", i * 10,000 t), as that player's game posted it.
    void PatrolScore(int i)
    {
        server.Answer("addstats3.php", Query("key", Database.Md5Sum("dev" + i + Database.secretKey), "deviceid", "dev" + i,
            "mode", "highscore", "playername", "Cap " + i, "gameid", (100 + i).ToString(), "difficulty", "0",
            "gametype", "0", "gameindex", "0", "score", (i * 10000).ToString(), "time", "0"));
    }

    public void Dispose()
    {
        server.Stop();
        WWW.HostMap.Clear();
    }

    static NameValueCollection Query(params string[] kv)
    {
        NameValueCollection q = new NameValueCollection();
        for (int i = 0; i < kv.Length; i += 2) q[kv[i]] = kv[i + 1];
        return q;
    }

    static string Row(int i, string field)
    {
        return "HighScoreDataRow(Clone) " + i + "/" + field + ": ";
    }

    static string Text(string row)
    {
        return GameObject.Find("HighScores/HighScoreCard/HighScoreList/ScrollableArea/Scores/HighScoreDataRow(Clone) " + row)
            .GetComponent<tk2dTextMesh>().text;
    }

    // A new Easy patrol that sank one 11,000 t transport (as the battle leaves it).
    static void PatrolWithScore()
    {
        Play.Run(null, "click New Patrol", "click Easy", "wait 1");
        GameStats.AddConvoy();
        GameStats.currentConvoy.torpedoesFired = 3;
        GameStats.currentConvoy.torpedoesHit = 3;
        ScoreCard.Instance.m_shipsSunk = new List<ScoreCard.ScoreShip>();
        ScoreCard.AddShip("1", "Troop Liner", 11000, ShipInfo.RoleType.Transport);
    }

    // Next stops the paging of the board left behind; a swipe over the list scrolls rows past the tenth into view.
    [Fact]
    public void NextStopsTheOldBoardAndASwipeScrollsTheList()
    {
        for (int i = 13; i <= 400; i++) PatrolScore(i);
        for (int i = 1; i <= 15; i++)
            server.Answer("addstats3.php", Query("key", Database.Md5Sum("ch" + i + Database.secretKey), "deviceid", "ch" + i,
                "mode", "highscore", "playername", "Racer " + i, "gameid", (1000 + i).ToString(), "difficulty", "0",
                "gametype", "1", "gameindex", "1", "score", "5000", "time", (300 + i).ToString()));
        string o = Play.Run("Wrapper", "wait 1", "click High Scores", "click Online High Scores", "wait 0.1", "click Next", "wait 5",
            "swipe 512 300 512 700", "show");
        Assert.Contains("Leader board: Challenge 1", o);
        Assert.Contains(Row(14, "Name") + "Racer 15", o);
        Assert.DoesNotContain(Row(4, "Name"), o);   // scrolled out of view
        Assert.Equal("", Text("100/Name"));       // no patrol row written into the challenge's card
    }

    // A won challenge offers its time to that challenge's online board, where it shows.
    [Fact]
    public void AWonChallengePostsItsTimeToItsBoard()
    {
        Play.Run("Wrapper", "click Challenges", "click Play", "click Easy", "wait 5");
        foreach (ShipInfo ship in Convoy.Instance.m_convoyShips.ToList()) ship.ApplyDamage(10000);
        GameSettings.SaveUserName("Ann");
        string o = Play.Run(null, "wait 60", "click OK", "wait 1", "show", "click Yes", "wait 1", "click OK", "wait 2", "show");
        Assert.Contains("Would you like to post your score", o);
        Assert.Contains("Leader board: Challenge 1", o);
        Assert.Contains(Row(0, "Name") + "Ann", o);
        Assert.Contains(Row(0, "Score") + Clock.TimeToString(Highscores.GetChallengeBestTime(1, GameSettings.e_Difficulty.Easy), true), o);
    }

    // The online board from the title menu, in pages of ten; a patrol's stats and convoys posted; the
    // score posted under the saved name comes back in the list at its rank, highlighted.
    [Fact]
    public void PatrolScoreIsPostedAndShownAtItsRank()
    {
        string board = Play.Run("Wrapper", "wait 1", "click High Scores", "click Online High Scores", "wait 1", "show");
        Assert.True(board.Contains(Row(0, "Name") + "Cap 12"), board);
        Assert.Contains(Row(9, "Score") + "30,000", board);
        Assert.Equal("Cap 1", Text("11/Name"));                 // the second page
        Play.Run(null, "click Close", "wait 1");

        PatrolWithScore();
        GameSettings.SaveUserName("Ann");
        GameStats.Stop();
        GameStats.Instance.StartCoroutine(GameStats.Instance.AskSaveNetworkHighScore(ScoreCard.GetTotalScore(), 0f));
        string posted = Play.Run(null, "wait 1", "click Yes", "wait 1", "show", "click OK", "wait 1", "show");
        Assert.Contains("Saved Game stats. Game # 1", posted);
        Assert.Equal("3", server.Convoys.Single(c => c["gameid"] == "1")["torpedoes_hit"]);
        Assert.Contains("GUITextInput(Clone)/Label: Enter your name", posted);
        Assert.Contains("Saved high score. Rank: 12", posted);
        Assert.Contains(Row(11, "Name") + "Ann", posted);
        Assert.Contains(Row(11, "Score") + "11,000", posted);
        GameObject highlight = GameObject.Find("HighScores/HighScoreCard/HighScoreList/ScrollableArea/Scores/RowHighlight");
        Assert.True(highlight.activeSelf);
        Assert.Equal(-50 * 11 + 6, highlight.transform.localPosition.y, 3);
    }

    // The local table: highest first, with its dates, at most 1000 rows; each difficulty its own table.
    [Fact]
    public void LocalTableIsSortedAndHoldsAThousand()
    {
        Play.Run("Wrapper");
        ES2.Save(Enumerable.Range(0, 1000).Select(i => 20000 - i * 10).ToList(), "Easy_scores");
        ES2.Save(Enumerable.Range(0, 1000).Select(i => new DateTime(2020, 1, 1).ToBinary()).ToList(), "Easy_dates");
        PatrolWithScore();
        Highscores.SaveLocalPatrolScore();
        List<int> scores = ES2.LoadList<int>("Easy_scores");
        Assert.Equal(1000, scores.Count);
        Assert.Equal(scores.OrderByDescending(s => s).ToList(), scores);
        Assert.Equal(11000, scores[900]);

        GameSettings.Difficulty = GameSettings.e_Difficulty.Medium;
        Highscores.SaveLocalPatrolScore();
        string shown = Play.Run(null, "load Wrapper", "wait 1", "click High Scores", "click Local High Scores", "click Medium", "show");
        Assert.Contains(Row(0, "Score") + "11,000", shown);
        Assert.DoesNotContain(Row(1, "Score") + "19,", shown);
    }

    // No server: the retry question; Yes asks again, No hides the card and the menu comes back.
    [Fact]
    public void NoConnectionAsksToRetryAndGoesOn()
    {
        server.Stop();
        string output = Play.Run("Wrapper", "wait 1", "click High Scores", "click Online High Scores", "wait 1", "show",
            "click Yes", "wait 1", "click No", "wait 1", "show");
        Assert.Contains("TextMesh: unable to connect to server. Retry?", output);
        Assert.Equal(2, output.Split(new[] { "connection error: " }, StringSplitOptions.None).Length - 1);
        Assert.Contains("no connection", output);
        Assert.Contains("MenuWrapperRoot/MenuButton(Clone)/Text: Online High Scores", output.Substring(output.LastIndexOf("> show")));
        Assert.False(Highscores.Instance.transform.Find("HighScoreCard").gameObject.activeSelf);
    }

    // Saved settings and the last version run survive a restart; a failed save shows the error box.
    [Fact]
    public void SettingsAndVersionSurviveRestart()
    {
        Play.Run("Wrapper");
        GameSettings.SetVolume(0.25f);
        GameSettings.SaveSettings();
        EngineHost.Reset();
        Play.Run("Wrapper", "wait 1");
        Assert.Equal(0.25f, GameSettings.Instance.m_volume);
        Assert.Equal("1.2.0", GameInfo.GetLastVersionRun());

        ES2.Delete("LastVersionRun");
        Directory.CreateDirectory(Path.Combine(Play.DataPath, "LastVersionRun"));   // cannot be written
        GameInfo.SetLastVersionRun();
        string shown = Play.Run(null, "wait 1", "show");
        Assert.Contains("GUIInfoBox(Clone)/TextMesh: Unable to save your game data.", shown);
    }
}
