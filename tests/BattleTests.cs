using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The battle level (RandomMission) played through the start's commands, and the rules it rests on.
public class BattleTests : IDisposable
{
    public BattleTests() { Play.Reset(); }
    public void Dispose() { EngineHost.Reset(); }

    static int Vertices(string path)
    {
        return GameObject.Find(path).GetComponent<MeshFilter>().mesh.vertices.Length;
    }

    static bool Wrench(string location)
    {
        return GameObject.Find("GUICamera/HUD/AnchorBottomRight/DamageIndicator: " + location + "/Repairs/WrenchGraphic")
            .GetComponent<Renderer>().enabled;
    }

    [Fact]
    public void FiringSpreadsSinksTheConvoyAndEndsTheMission()
    {
        GameSettings.Instance.m_ignoreSub = true;   // the armed merchants hold their fire
        UnityEngine.Random.seed = 6;   // a convoy the spreads can sink with the torpedoes aboard
        string output = Play.Run("RandomMission");
        int ships = Convoy.Instance.m_convoyShips.Count, sunk = 0;
        for (int i = 0; i < 16 && !output.Contains("Mission over"); i++)
        {
            output += Play.Run(null, "hold Fire 1", "wait 30", "show");
            if (!output.Contains("Mission over")) sunk = ScoreCard.Instance.m_shipsSunk.Count;
        }

        Assert.Contains("CargoShip(Clone) says: I'm Sinking!", output);
        Assert.True(output.Contains("Mission over: ConvoyDestroyed"), output);
        Assert.InRange(sunk, 1, ships);
        Assert.DoesNotContain("EXCEPTION", output);
        Assert.DoesNotContain("ERROR", output);
    }

    // A sinking ship leaves debris once it is under, with pieces of every kind, the first one too.
    [Fact]
    public void ASunkShipLeavesDebrisOfEveryKind()
    {
        GameSettings.Instance.m_ignoreSub = true;
        Play.Run("RandomMission", "wait 1");
        Convoy.Instance.m_convoyShips[0].ApplyDamage(100000);
        Play.Run(null, "wait 40");

        Assert.Contains(PoolMgr.Pool.gameObject.GetComponentsInChildren<DebrisPiece>(true), p => p.name.StartsWith("DebrisPiece0"));
    }

    // The fire button (Fire1) held for a second launches one torpedo, not one a frame; the HUD's lights show the
    // state they start in.
    [Fact]
    public void HeldFireButtonLaunchesOneTorpedo()
    {
        Play.Run("RandomMission", "wait 3", "hold Fire1 1");

        Assert.Equal(24, SubWeapons.Instance.m_torpedoCount);
        Assert.Equal("LEDGreenOn", GUI2D.Instance.m_decoyLED.GetComponent<tk2dSlicedSprite>().CurrentSprite.name);
    }

    // The chart overlays build their meshes: the torpedo track, the target's track, the touch turn indicator and
    // the periscope timer.
    [Fact]
    public void ChartOverlaysAndTimersBuildMeshes()
    {
        string output = Play.Run("RandomMission", "wait 3");
        for (int i = 0; i < 3 && CameraSelect.m_currentCameraType != CameraSelect.CameraType.Chart; i++)
            output += Play.Run(null, "click View");
        output += Play.Run(null, "tap 800 300", "click Scope", "wait 0.5", "show");

        Assert.True(Vertices("Sub/TorpedoTrack/LineSurfaced") > 0);
        Assert.True(Vertices("ShipTrack/LineSegments/Segment8") > 0);
        Assert.True(Vertices("Sub/TurnIndicator") > 0);
        // the scope starts up: the button lowers it and the down timer runs
        Assert.True(Vertices("GUICamera/HUD/Scope/PeriscopeDownTimer/Disc") > 0);
        Assert.Contains("Sub/TorpedoTrack/TimeMarkers/1000/Time: 00:00:49", output);
    }

    // A shell that reaches the sub damages it (the hull's ShipCollision takes shells) and warns the player.
    [Fact]
    public void ShellHitDamagesTheSub()
    {
        Play.Run("RandomMission", "wait 8");
        int before = GameStats.currentConvoy.enemyShellsHit;
        GameObject shell = CombatLevels.ShellPrefab();
        UnityEngine.Object.Instantiate(shell, SubMovement.Instance.transform.position, Quaternion.identity);
        string output = Play.Run(null, "wait 0.1", "show");

        Assert.Equal(before + 1, GameStats.currentConvoy.enemyShellsHit);
        Assert.Contains("Shell hit! you were damaged by incoming artillery", output);
    }

    // The clock rounds the encounter time before splitting it: a minute shows as 00:01:00, never 00:00:60.
    [Fact]
    public void ClockShowsWholeMinutes()
    {
        string output = Play.Run("RandomMission", "wait 60", "show");

        Assert.Contains("GUICamera/HUD/Clock/Time: 00:01:00", output);
        Assert.DoesNotContain(":60", output);
    }

    // Diving past the safe depth implodes the sub; after the player reads the box the mission ends as Sunk.
    [Fact]
    public void BelowCrushDepthTheSubImplodes()
    {
        string output = Play.Run("RandomMission", "click Full");
        for (int i = 0; i < 12; i++) output += Play.Run(null, "hold Dive 1");
        output += Play.Run(null, "wait 90", "click OK", "wait 1");

        Assert.Contains("Implosion! You're dead!", output);
        Assert.Contains("Mission over: Sunk", output);
    }

    // The pause menu: options toggle their captions, the score card opens and closes, disengage asks and ends.
    [Fact]
    public void PauseMenuOptionsScoreCardAndDisengage()
    {
        string output = Play.Run("RandomMission", "wait 1", "click Menu", "click Options", "click Set Pan: Invert",
            "click Turn Buttons: Instant", "show");
        Assert.Contains("Set Pan: Normal", output);
        Assert.Contains("Turn Buttons: Toggle", output);
        Assert.True(GameSettings.Instance.m_paused);

        output = Play.Run(null, "click Back", "click Score Card", "show", "click Close", "wait 1", "click Disengage", "wait 1", "show",
            "click Yes", "wait 1");
        Assert.Contains("ScoreCard/ScoreSheet/TopBar/Title: Score Card", output);
        Assert.True(output.Contains("Disengage from this convoy"), output);
        Assert.Contains("Mission over: Disengaged", output);
    }

    // A chart tap steers the sub with the default instant turn buttons: the idle buttons no longer cancel it.
    [Fact]
    public void ChartTapSteersTheSub()
    {
        Play.Run("RandomMission", "wait 1", "click View", "click Half", "tap 281 109", "wait 60");

        Assert.InRange(SubMovement.Instance.transform.eulerAngles.y, 215f, 225f);
    }

    // The rudder buttons turn the sub at its yaw rate: half as fast with the rudder damaged, not at all when offline.
    [Fact]
    public void RudderDamageSlowsAndStopsTheTurn()
    {
        float[] turned = new float[3];
        for (int state = 0; state < 3; state++)
        {
            Play.Reset();
            GameSettings.Instance.m_ignoreSub = true;   // no shell changes the rudder meanwhile
            Play.Run("RandomMission", "wait 1", "click Full", "wait 10");
            SubDamage.Instance.m_locations[(int)SubDamage.e_Location.rudder].damageState = (SubDamage.e_DamageState)state;
            float heading = SubMovement.Instance.transform.eulerAngles.y;
            Play.Run(null, "hold RudderLeft 3");
            turned[state] = Mathf.DeltaAngle(SubMovement.Instance.transform.eulerAngles.y, heading);
        }
        Assert.True(turned[0] > 20f, turned[0].ToString());
        Assert.InRange(turned[1], turned[0] * 0.45f, turned[0] * 0.55f);
        Assert.Equal(0f, turned[2], 1);
    }

    // Every generated Easy convoy keeps a ship: none of the ship types it rolls is purged on Easy.
    [Fact]
    public void GeneratedEasyConvoysAlwaysHaveShips()
    {
        for (int seed = 1; seed <= 30; seed++)
        {
            Play.Reset();
            UnityEngine.Random.seed = seed;
            Play.Run("RandomMission", "wait 0.1");
            Assert.NotEmpty(Convoy.Instance.m_convoyShips);
        }
    }

    // A click on a damage indicator repairs that location first; holding one opens the damage map.
    [Fact]
    public void DamageIndicatorSetsRepairAndShowsTheMap()
    {
        Play.Run("RandomMission", "wait 5", "click DamageIndicator: sonar");   // the armed merchants' first shells hit
        Assert.True(Wrench("sonar"));
        Assert.False(Wrench("flooding"));  // repaired first before the click (lowest index)

        string output = Play.Run(null, "hold DamageIndicator: periscope 1", "wait 1", "show", "click Close", "wait 1");
        Assert.Contains("GUIDamageMap(Clone)/TextTitleMesh: Damage to Periscope", output);
        Assert.DoesNotContain("ERROR", output);
    }

    // A listening escort hears a submerged sub in range on sonar (the chances are percents) and pings it.
    [Fact]
    public void ListeningEscortPingsTheSub()
    {
        GameSettings.Instance.m_difficulty = GameSettings.e_Difficulty.Medium;
        Play.Run("RandomMission", "click Dive", "wait 25");
        ConvoyDestroyer escort = Convoy.Instance.m_convoyDestroyers[0];
        escort.transform.position = SubMovement.Instance.transform.position + new Vector3(300, 0, 0);
        escort.SetState(ConvoyDestroyer.e_destroyerState.submergedListen);
        Play.Run(null, "wait 12");

        Assert.True(GameStats.currentConvoy.subPinged > 0);
    }

    // An escort running over the submerged sub drops charges: they explode at the sub's depth, damage it, and count.
    [Fact]
    public void DepthChargesExplodeAtTheSubAndCount()
    {
        GameSettings.Instance.m_difficulty = GameSettings.e_Difficulty.Medium;
        Play.Run("RandomMission", "click Dive", "wait 25");
        ConvoyDestroyer escort = Convoy.Instance.m_convoyDestroyers[0];
        Vector3 sub = SubMovement.Instance.transform.position;
        escort.transform.position = sub + new Vector3(0, 0, -60);
        escort.transform.rotation = Quaternion.identity;
        escort.SubSighted(sub);
        escort.SetState(ConvoyDestroyer.e_destroyerState.dropCharges);
        string output = Play.Run(null, "wait 15");

        Assert.True(GameStats.currentConvoy.depthChargesDropped > 0);
        Assert.True(GameStats.currentConvoy.depthChargeDamageTaken > 0);
        Assert.True(DepthCharge.s_lastNoiseTime > 25f);
        Assert.DoesNotContain("ERROR", output);
    }

    static bool MeshShown(Torpedo t) { return t.transform.FindChild("Torpedo01Mesh").gameObject.activeSelf; }

    // A salvo's torpedoes stay shown when they leave the tube (touching the sub's own hull is no hit); after one of
    // them hits, a miss still slows down once its run is over (each torpedo keeps its own drag).
    [Fact]
    public void TorpedoesStayShownAndAMissSlowsAfterItsRun()
    {
        GameSettings.Instance.m_ignoreSub = true;   // the bow tubes stay whole
        UnityEngine.Random.seed = 1;   // a convoy where one torpedo of the spread misses
        Play.Run("RandomMission", "wait 5", "hold Fire 1", "wait 10");
        Torpedo[] salvo = UnityEngine.Object.FindObjectsOfType<Torpedo>();
        Assert.Equal(3, salvo.Length);
        Assert.All(salvo, t => Assert.True(MeshShown(t)));

        Play.Run(null, "wait 80");
        Assert.Contains(salvo, t => t.GetSpeed() == 0f);
        Play.Run(null, "wait 98");
        Torpedo miss = UnityEngine.Object.FindObjectsOfType<Torpedo>().Single();
        Assert.InRange(miss.GetSpeed(), 0f, 12f);
    }

    // A torpedo taken again from the pool starts unspotted and alerts an escort that saw it on an earlier run.
    [Fact]
    public void ReusedTorpedoAlertsEscortsAgain()
    {
        GameSettings.Instance.m_difficulty = GameSettings.e_Difficulty.Hard;
        Play.Run("RandomMission", "wait 5", "click Fire", "wait 3");
        Torpedo torpedo = UnityEngine.Object.FindObjectsOfType<Torpedo>().Single();
        ConvoyDestroyer escort = Convoy.Instance.m_convoyDestroyers[0];
        escort.transform.position = torpedo.transform.position + torpedo.transform.right * 150;
        Play.Run(null, "wait 2");
        Assert.True(torpedo.m_spotted);

        PoolMgr.Pool.Despawn(torpedo.transform);
        Play.Run(null, "wait 20", "click Fire", "wait 3");
        Assert.Same(torpedo, UnityEngine.Object.FindObjectsOfType<Torpedo>().Single());
        Assert.False(torpedo.m_spotted);
        escort.transform.position = torpedo.transform.position + torpedo.transform.right * 150;
        string output = Play.Run(null, "wait 2", "show");
        Assert.Contains("NotificationBar/Text: Torpedo seen!", output);
    }

    // The marker over the target shows the soonest impact of the spread's torpedoes still closing on it,
    // also once another has passed the ship.
    [Fact]
    public void ImpactTimeIsTheSoonestTorpedoStillClosing()
    {
        GameSettings.Instance.m_ignoreSub = true;   // the bow tubes stay whole
        UnityEngine.Random.seed = 1;   // a convoy where a torpedo of the spread passes its ship
        Play.Run("RandomMission", "wait 5", "hold Fire 1");
        ShipInfo ship = SubWeapons.Instance.m_targetShipInfo;
        bool seen = false;
        for (int i = 0; i < 150 && !seen; i++)
        {
            Play.Run(null, "wait 1");
            float[] times = ship.m_targetedTorpedoes.Where(t => t).Select(t => t.GetTimeToTarget()).ToArray();
            if (!times.Contains(-1f) || times.All(t => t < 0f)) continue;
            seen = true;
            Assert.Equal(times.Where(t => t >= 0f).Min(), ship.GetTimeToTorpedoImpact());
            Assert.Contains(" | 00:0", Play.Run(null, "show"));
        }
        Assert.True(seen);
    }

    // Escape opens the pause menu; a second Escape asks to quit.
    [Fact]
    public void EscapeOpensThePauseMenuThenAsksToQuit()
    {
        string first = Play.Run("RandomMission", "wait 2", "key Escape", "wait 1", "show");
        Assert.Contains("MenuButton(Clone)/Text: Resume", first);
        Assert.DoesNotContain("Quit to main menu?", first);
        Assert.Contains("Quit to main menu?", Play.Run(null, "key Escape", "wait 1", "show"));
    }
}
