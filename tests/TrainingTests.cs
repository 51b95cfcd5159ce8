/*
 * Plays the training chapters through the same Play.Run command driver and checks the tutorial
 * info box's text after each step. Steps puts a 2.5-second wait before every action so each box
 * has time to appear before its control is pressed, and BoxText reads the box's current line from
 * a show command. The tap constants and Throttle are fixed GUI pixel positions, so they hit their
 * controls only in the HUD layout the tests run with. Play.Reset runs both before and after each
 * test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Training (the "Tutorial" level) from the title menu: the training menu, the chapters' steps, exit.
public class TrainingTests : IDisposable
{
    public TrainingTests() { Play.Reset(); }
    public void Dispose() { Play.Reset(); }

    // Screen points of the HUD controls the steps name (the HUD is laid out in GUI pixels).
    const string RudderLeft = "tap 380 60", RudderRight = "tap 640 60", Compass = "tap 512 60", ZoomIn = "tap 820 580",
        ViewToggle = "tap 820 700", CenterView = "tap 820 640", TimeScale = "tap 820 460";

    /// <summary>
    /// Throttle positions stand 60 pixels apart starting at 240, so Throttle(2) is "tap 60 360".
    /// </summary>
    static string Throttle(int i) { return "tap 60 " + (240 + 60 * i); }

    static string BoxText()
    {
        string shown = Play.Run(null, "show");
        // Only the first GUIInfoBox line counts, and when no box is shown the result is an empty
        // string, so the Contains asserts fail instead of throwing.
        string line = shown.Split('\n').FirstOrDefault(l => l.StartsWith("GUIInfoBox(Clone)/TextMesh: "));
        return line == null ? "" : line.Trim();
    }

    static string[] Steps(params string[] actions)
    {
        List<string> commands = new List<string>();
        // Steps("click OK", "click OK") gives "wait 2.5", "click OK", "wait 2.5", "click OK".
        foreach (string action in actions) { commands.Add("wait 2.5"); commands.Add(action); }
        return commands.ToArray();
    }

    [Fact]
    public void NavigationChapterPlaysThroughFromTheTitleMenuIntoCombat()
    {
        string output = Play.Run("Wrapper", "click Training", "wait 2", "click Intro and Navigation");
        // Each action answers the step shown at that moment, so the order must match the chapter's
        // steps; a wrong control leaves the chapter waiting and the final box check fails.
        output += Play.Run(null, Steps("click OK", "click OK", RudderLeft, Compass, Compass, ZoomIn,
            Throttle(2), Throttle(3), Throttle(5), Throttle(1), "tap 180 500", "tap 180 620", "click OK", "click OK"));
        output += Play.Run(null, "wait 1", ViewToggle);
        output += Play.Run(null, Steps("click OK", "click OK", "click OK", ZoomIn, CenterView, TimeScale, "click OK", "wait 2"));

        Assert.Contains("NavigationTutorial()", output);
        Assert.Contains("CombatTutorial()", output);
        // The navigation chapter must hand over to the opening box of the Combat chapter.
        Assert.Contains("Combat | Learn how to fight other ships", BoxText());
        Assert.DoesNotContain("ERROR:", output);
        Assert.DoesNotContain("EXCEPTION:", output);
        Assert.DoesNotContain("no such button", output);
    }

    [Fact]
    public void StepEndsOnItsOwnControlOrOkOnly()
    {
        Play.Run("Wrapper", "click Training", "wait 2", "click Intro and Navigation");
        // The trailing "wait 0" only adds one more 2.5-second wait, so the third step's box is up
        // before BoxText reads it.
        Play.Run(null, Steps("click OK", "click OK", "wait 0"));
        Assert.Contains("Navigation: Turning", BoxText());

        // The wrong rudder side must not end the Turning step.
        Play.Run(null, RudderRight, "wait 2.5");
        Assert.Contains("Navigation: Turning", BoxText());
        Play.Run(null, RudderLeft, "wait 2.5");
        Assert.Contains("Navigation: Compass", BoxText());
        // the tap that ended a step does not end the next one on the same control
        Play.Run(null, Compass, "wait 2.5");
        Assert.Contains("Tip: Tap the compass", BoxText());
        // Five more seconds show that the compass tip stays until its own control or OK.
        Play.Run(null, "wait 5");
        Assert.Contains("Tip: Tap the compass", BoxText());
    }

    // A step of a chapter left from the menu ends without closing the next chapter's box.
    [Fact]
    public void AChapterChosenMidStepIsNotClosedByTheOldStepsControl()
    {
        Play.Run("Wrapper", "click Training", "wait 2", "click Intro and Navigation");
        Play.Run(null, Steps("click OK", "click OK", "wait 0"));
        Assert.Contains("Navigation: Turning", BoxText());
        // RudderLeft would have ended the old Turning step, but it must not close the first box of
        // the newly chosen Damage chapter.
        Play.Run(null, "click Menu", "wait 1", "click Damage and repairing", "wait 2", RudderLeft, "wait 3");
        Assert.Contains("Damage | War is hell.", BoxText());
    }

    // A box that a new chapter takes over stands where the new step puts it: the old step's offset does not add up.
    [Fact]
    public void ABoxTakenOverByANewChapterKeepsItsPlace()
    {
        Play.Run("Wrapper", "click Training", "wait 2", "click Damage and repairing", "wait 2.5");
        // The first box's x is recorded here and compared after the same chapter is chosen again
        // mid-step.
        float x = GUIInfoBox.Instance.transform.position.x;
        Play.Run(null, "click OK", "wait 3");
        Assert.Contains("bow torpedo tubes took a hit", BoxText());
        Play.Run(null, "click Menu", "wait 1", "click Damage and repairing", "wait 2.5");
        Assert.Contains("Damage | War is hell.", BoxText());
        Assert.Equal(x, GUIInfoBox.Instance.transform.position.x);
    }

    // The damage chapter's steps that name an indicator end when that indicator is pressed.
    [Fact]
    public void DamageIndicatorStepsEndOnTheirIndicator()
    {
        Play.Run("Wrapper", "click Training", "wait 2", "click Damage and repairing", "wait 2.5", "click OK", "wait 3");
        Assert.Contains("bow torpedo tubes took a hit", BoxText());
        Play.Run(null, "click DamageIndicator: bowTorpedo", "wait 5");
        Assert.Contains("Ouch.", BoxText());
        Play.Run(null, "click DamageIndicator: motors", "wait 2");
        Assert.Contains("stacked from top to bottom", BoxText());
    }

    [Fact]
    public void PauseStepStopsGameTimeUntilOk()
    {
        Play.Run("Wrapper", "click Training", "wait 2");
        // A hand-built demo item set as the last item lets RepeatLastClicked start a single step
        // without a chapter, and its Paused title and step text identify it in BoxText.
        Tutorial.Instance.m_lastDemoItem = new Tutorial.DemoItem(true, 0, string.Empty, "Paused", "step");
        MenuTutorial.Instance.RepeatLastClicked();
        Play.Run(null, "wait 1");
        // The encounter clock read here must not move while the time scale is zero.
        float clock = Convoy.Instance.m_encounterTime;
        Play.Run(null, "wait 2");
        Assert.Contains("Paused | step", BoxText());
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(clock, Convoy.Instance.m_encounterTime);

        Play.Run(null, "click OK", "wait 1");
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void MenuOffersResumeFromItsButtonAndExitLeavesGodMode()
    {
        string menu = Play.Run("Wrapper", "click Training", "wait 2", "show");
        // Before any chapter starts, the menu has nothing to resume or repeat.
        Assert.DoesNotContain("Text: Resume", menu);
        Assert.DoesNotContain("Text: Repeat Last Message", menu);
        Assert.Contains("Text: Exit Training", menu);

        Play.Run(null, "click Damage and repairing", "wait 2");
        Assert.True(GameSettings.Instance.m_godMode);
        Assert.Contains("Damage | War is hell.", BoxText());

        menu = Play.Run(null, "click Menu", "wait 1", "show");
        Assert.Contains("Text: Resume", menu);
        Assert.Contains("Text: Repeat Last Message", menu);
        // Opening the menu pauses the game, and Resume must restore normal speed.
        Assert.Equal(0f, Time.timeScale);
        Play.Run(null, "click Resume", "wait 1");
        Assert.Equal(1f, Time.timeScale);
        Assert.Contains("Damage | War is hell.", BoxText());

        string exit = Play.Run(null, "click Menu", "wait 1", "click Exit Training", "wait 2", "show");
        Assert.Equal("Wrapper", Application.loadedLevelName);
        Assert.Contains("Text: Training", exit);
        // Leaving training must clear god mode and restore the time scale, so the title menu is
        // not left paused.
        Assert.False(GameSettings.Instance.m_godMode);
        Assert.Equal(1f, Time.timeScale);
    }
}
