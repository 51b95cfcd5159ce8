// The start's battle levels, as their Unity scenes held them: "RandomMission", "Challenge01".."03" (the same
// battle, each challenge with its own convoy; its settings come from GameSettings.GetChallenge()) and the training
// level "Tutorial".
using System;
using UnityEngine;
using static Scene;

public static class CombatLevels
{
    /// <summary>
    /// Damage location names in the order the damage map lays out their meshes. DamageMapPrefab
    /// places entry i at x = -300 + 60·i, so the eleven entries run from x -300 ("Flooding") to x
    /// 300 ("AftTorpedo").
    /// </summary>
    static readonly string[] Locations = { "Flooding", "Motors", "DivePlanes", "Rudder", "Batteries", "Engines",
        "BowTorpedo", "Sonar", "Periscope", "DeckGun", "AftTorpedo" };

    /// <summary>
    /// Returns true once it has built one of the five known levels and false for any other name,
    /// which builds nothing. The three challenges and RandomMission share one battle. The
    /// challenge's own convoy is then added on top of it, and the training level adds its tutorial
    /// objects to the HUD that Battle returns.
    /// </summary>
    public static bool Build(string level)
    {
        if (level == "RandomMission" || level == "Challenge01" || level == "Challenge02" || level == "Challenge03")
        {
            // Battle has to run first: it creates the ShipDatabase object that ChallengeConvoy's
            // Placed instantiates ships from, and the HUD that Training hangs off.
            Battle();
            // Played on its own (as a scene from the editor), the level gets what the menus set before loading it.
            if (level == "RandomMission" && GameSettings.PatrolMode() && Patrol.Instance.m_subDestroyedLocations == null)
            {
                // the patrol map's encounter: a new patrol and a rolled convoy (GUIPatrol.ConvoySpotted and ZoomToEngagement)
                Patrol.Instance.Init();
                // Patrol.Init runs before the ship counts are rolled and stored on Patrol. The
                // branch is taken only in patrol mode, and only while no destroyed-sub locations
                // are recorded.
                Patrol.m_convoyShipCounts = Convoy.GetShipCounts();
            }
            else if (level != "RandomMission" && !GameSettings.ChallengeMode())
            {
                // the challenge menu's launch (ChallengeMenu.LaunchChallengeMission), with the sub's default stocks
                Challenge challenge = Go("Challenge", null, typeof(Challenge)).GetComponent<Challenge>();
                // The challenge number is the level name's last character: "Challenge03" gives '3'
                // - '0' = 3. Only the three challenge names reach this branch, because
                // RandomMission is excluded above.
                challenge.index = level[level.Length - 1] - '0';
                challenge.name = level;
                challenge.timeOfDay = Lighting.e_TimeOfDay.Daytime;
                // The challenge has to be handed to GameSettings before anything reads the
                // challenge's settings back.
                GameSettings.SetChallenge(challenge);
            }
            // This runs for every challenge, whether the menu set it up or the branch above did.
            // ChallengeConvoy treats any index other than 1 or 2 as the third layout.
            if (level != "RandomMission") ChallengeConvoy(level[level.Length - 1] - '0');
        }
        else if (level == "Tutorial")
            Training(Battle());
        else
            return false;
        // Both built branches end here; only an unknown name returns false.
        return true;
    }

    // ---- the battle: sub, convoy, ships, effects, cameras, HUD ----

    // Returns the HUD root (screen coordinates, 1024 x 768).
    static GameObject Battle()
    {
        // MenuLevels.Common returns the GUI root. Hud parents the "HUD" object to it, so it must
        // exist before Hud runs.
        GameObject gui = MenuLevels.Common();
        // One shell prefab is shared by the sub's gun and by every armed merchant's and escort's
        // gun, through ShipDatabase and Sub.
        GameObject shell = ShellPrefab();

        // Lighting is created first because the loop below finds it by name to hang its three
        // directional lights ("Clear", "Hazy", "Overcast") under it.
        Go("Lighting", null, typeof(Lighting));
        foreach (string rig in new[] { "Clear", "Hazy", "Overcast" })
            Child(GameObject.Find("Lighting"), rig, Vector3.zero).AddComponent<Light>().type = LightType.Directional;
        // GameStats is created only when no object of that name exists, so repeated builds keep a
        // single one.
        if (GameObject.Find("GameStats") == null) Go("GameStats", null, typeof(GameStats));
        // PoolMgr and FXManager are created before any ship or weapon prefab that might spawn
        // effects.
        Go("PoolMgr", null, typeof(PoolMgr));
        // The effect prefabs are built first because the array is handed to FXManager by field
        // name. Its order is also what Battle's FxType index relies on further down.
        Transform[] effects = Effects();
        Set(Go("FXManager", null, typeof(FXManager)).GetComponent<FXManager>(), "m_effects", effects);
        // The ship database is built before the sub, and before ChallengeConvoy in Build, which
        // instantiates ships from its list.
        ShipDatabase(shell);
        // "Startup" carries the Convoy component.
        Go("Startup", null, typeof(Convoy));

        // The HUD first: GUI2D reads the controls before SubMovement scales and applies them in the same frame.
        GameObject hud = Hud(gui);
        // The sub is built after the HUD, as the existing comment requires. Tracks needs it below
        // to parent the torpedo track and the turn indicator.
        GameObject sub = Sub(shell);
        Cameras();
        Ocean();

        // Tracks hangs the torpedo track and turn indicator under the sub, so they move with it.
        // The ship track stays a free object.
        Tracks(sub);
        // The marker over the ship selected in the ship-info card.
        UnityEngine.Object.Instantiate(effects[(int)FXManager.FxType.HUDShipMarker]).name = "HUDShipMarker";
        // Both prefabs are registered with EngineHost by name rather than placed in the scene.
        EngineHost.Register("ImplosionEffect", ImplosionPrefab());
        EngineHost.Register("GUIDamageMap", DamageMapPrefab());
        return hud;
    }

    static GameObject Sub(GameObject shell)
    {
        // The player sub is one object carrying physics, damage, movement, weapons, deck gun,
        // collision and perception components together.
        GameObject sub = Go("Sub", null, typeof(Rigidbody), typeof(CapsuleCollider), typeof(AudioSource), typeof(SubInfo),
            typeof(SubDamage), typeof(SubMovement), typeof(SubWeapons), typeof(DeckGunFire), typeof(SubCollision), typeof(Perception),
            typeof(ShipCollision));
        // Only the shells flag is set on the sub's own ShipCollision. Enemy ship collision boxes
        // set all four flags.
        sub.GetComponent<ShipCollision>().m_shells = true;
        Rigidbody body = sub.GetComponent<Rigidbody>();
        // Gravity is off, so depth comes only from whatever moves the body. Mass 10 and angular
        // drag 2 govern how it responds to forces and turns.
        body.useGravity = false;
        body.mass = 10f;
        body.angularDrag = 2f;
        CapsuleCollider hull = sub.GetComponent<CapsuleCollider>();
        hull.radius = 4f;
        hull.height = 67f;
        // A CapsuleCollider direction of 2 is the Z axis. The 67 m capsule of radius 4 therefore
        // lies along the hull, matching Length 67.
        hull.direction = 2;

        SubInfo info = sub.GetComponent<SubInfo>();
        info.Role = ShipInfo.RoleType.Player;
        info.Type = "Type VIIC";
        info.Name = "U-96";
        info.Names = new[] { "U-96" };
        info.Displacement = 769;
        info.Length = 67;
        info.maxSpeed = 9f;
        info.maxHealth = 1000f;
        info.m_maxDepth = 230;
        // The 4 bow and 1 aft tube counts match the four bow LEDs and one aft LED in Hud, and the
        // two tube transforms set further down.
        info.m_torpedoTubeBowCount = 4;
        info.m_torpedoTubeAftCount = 1;
        info.m_maxTorpedoCount = 14;
        info.m_maxShellCount = 160;
        info.m_maxDecoyCount = 6;
        info.m_maxBatteryLife = 60f;
        info.m_batteryChargeRate = 1f;
        info.m_detectibility = 1f;

        GameObject sounds = Child(sub, "Sounds", Vector3.zero);
        // Each of the seven sound names becomes a child with its own AudioSource. Its clip comes
        // from Clip with the same name.
        foreach (string s in new[] { "WaterSound", "WindSound", "DieselEngineSound", "ElectricEngineSound",
            "UnderwaterAmbientSound", "DepthCrushSounds01", "DepthCrushSounds02" })
            Child(sounds, s, Vector3.zero, typeof(AudioSource)).GetComponent<AudioSource>().clip = Clip(s, 5f);

        // The scope: up at 4 + 7.75 (above water at periscope depth, 10 m), down at 4 + 1; it moves along its own z.
        GameObject tower = Child(sub, "ConningTower", new Vector3(0, 4, 2));
        Part(tower, "TowerMesh", Vector3.zero);
        GameObject scope = Child(tower, "Periscope", new Vector3(0, 7.75f, 0), typeof(MeshRenderer), typeof(AudioSource),
            typeof(SphereCollider), typeof(PeriscopeCollision));
        // Rotating -90 degrees about x turns the scope's local z to world up. That is the axis the
        // comment above says it travels along.
        scope.transform.localEulerAngles = new Vector3(-90, 0, 0);
        scope.GetComponent<AudioSource>().clip = Clip("PeriscopeMotor", 3f);
        // The trigger sphere lets PeriscopeCollision get trigger events without the scope
        // physically pushing anything.
        scope.GetComponent<SphereCollider>().isTrigger = true;
        GameObject scopeCam = Child(scope, "PeriscopeCamera", Vector3.zero, typeof(Camera), typeof(CameraPan));
        // Cam sets the field of view and the shared clip planes: 0.5 near, 6000 far.
        Cam(scopeCam, 45f);
        Part(scopeCam, "PeriscopeBrokenGlass", new Vector3(0, 0, 1));
        // m_Periscope is assigned by name through Set, unlike the public field on the next line.
        Set(sub.GetComponent<SubMovement>(), "m_Periscope", scope);
        sub.GetComponent<SubMovement>().m_touchReverseZoneWidth = 100f;

        // The bridge camera can pan; the deck gun camera has no CameraPan.
        Cam(Child(sub, "BridgeCamera", new Vector3(0, 6, 4), typeof(Camera), typeof(CameraPan)), 60f);
        Cam(Child(sub, "DeckGunCamera", new Vector3(0, 4, 12), typeof(Camera)), 60f);
        Part(sub, "PerceptionRing", Vector3.zero);
        Part(sub, "SubMesh", Vector3.zero);
        // The wake is emitted 30 m astern and the wave 30 m ahead, about the ends of the 67 m
        // hull.
        Trail(sub, "WakeGenerator", typeof(WakeGenerator), new Vector3(0, 0, -30));
        Trail(sub, "WaveGenerator", typeof(WaveGenerator), new Vector3(0, 0, 30));

        SubWeapons weapons = sub.GetComponent<SubWeapons>();
        weapons.m_torpedo = TorpedoPrefab();
        weapons.m_decoy = DecoyPrefab();
        weapons.m_torpedoBaseSpeed = 20f;
        GameObject aft = Child(sub, "TorpedoTubeAft", new Vector3(0, -1, -34));
        // A 180 degree yaw makes the aft tube face astern. The tubes sit at z 34 and -34, half the
        // hull length either way.
        aft.transform.localEulerAngles = new Vector3(0, 180, 0);
        // The tube order is bow first, then aft.
        weapons.m_torpedoTubes = new[] { Child(sub, "TorpedoTubeBow", new Vector3(0, -1, 34)).transform, aft.transform };

        // The sub already carries a DeckGunFire, so Gun fills in that component rather than adding
        // a second one.
        Gun(sub, shell, new Vector3(0, 6, 10));
        return sub;
    }

    // The chart's overlays: the torpedo track from the active tube (markers named by distance, under the sub), the
    // touch turn indicator around the sub, and the target's track (a line and a time marker per 5..60 s step).
    static void Tracks(GameObject sub)
    {
        GameObject torpedoTrack = Child(sub, "TorpedoTrack", Vector3.zero, typeof(TorpedoTrack));
        TorpedoTrack track = torpedoTrack.GetComponent<TorpedoTrack>();
        // The submerged and surfaced colours match the materials of the two line children below.
        // The deep colour has no line child of its own.
        track.m_submergedLineColor = Color.green;
        track.m_surfacedLineColor = Color.yellow;
        track.m_deepLineColor = Color.blue;
        Child(torpedoTrack, "LineSubmerged", Vector3.zero, typeof(MeshFilter), typeof(MeshRenderer), typeof(LineGenerator))
            .GetComponent<Renderer>().material = Mat(Color.green);
        Child(torpedoTrack, "LineSurfaced", Vector3.zero, typeof(MeshFilter), typeof(MeshRenderer), typeof(LineGenerator))
            .GetComponent<Renderer>().material = Mat(Color.yellow);
        // The marker root sits 4 up. Its markers lie along local z at their distance in metres.
        GameObject torpedoMarkers = Child(torpedoTrack, "TimeMarkers", new Vector3(0, 4, 0));
        // d runs 500, 1000, …, 3000, giving six markers named by their distance, each with an
        // empty "Time" text.
        for (int d = 500; d <= 3000; d += 500)
            Text(Part(torpedoMarkers, d.ToString(), new Vector3(0, 0, d)), "Time", "", Vector3.zero);

        DiscGenerator turn = Child(sub, "TurnIndicator", Vector3.zero, typeof(MeshFilter), typeof(MeshRenderer), typeof(DiscGenerator),
            typeof(TurnIndicator)).GetComponent<DiscGenerator>();
        // The turn indicator is a ring from 40 m to 50 m around the sub.
        turn.m_innerRadius = 40f;
        turn.m_outerRadius = 50f;

        GameObject shipTrack = Go("ShipTrack", null, typeof(ShipTrack));
        GameObject segments = Child(shipTrack, "LineSegments", Vector3.zero);
        GameObject shipMarkers = Child(shipTrack, "TimeMarkers", Vector3.zero);
        // Nine red line segments and nine time markers are built in pairs, named Segment0..8 and
        // Marker0..8.
        for (int i = 0; i < 9; i++)
        {
            Child(segments, "Segment" + i, Vector3.zero, typeof(MeshFilter), typeof(MeshRenderer), typeof(LineGenerator))
                .GetComponent<Renderer>().material = Mat(Color.red);
            Text(Part(shipMarkers, "Marker" + i, Vector3.zero), "Time", "", Vector3.zero);
        }
    }

    // "MapCamera" rig (CameraMove) with the chart camera "Main Camera" looking down; CameraSelect finds the four.
    static void Cameras()
    {
        // The chart rig starts 1000 up, inside the 200..4000 height range CameraMove is given.
        // Each scroll step zooms by 500.
        GameObject rig = Go("MapCamera", null, typeof(CameraMove));
        rig.transform.position = new Vector3(0, 1000, 0);
        CameraMove move = rig.GetComponent<CameraMove>();
        move.m_minHeight = 200f;
        move.m_maxHeight = 4000f;
        move.m_scrollWheelZoomRate = 500f;
        GameObject chart = Child(rig, "Main Camera", Vector3.zero, typeof(Camera), typeof(AudioListener));
        // A 90 degree pitch makes the chart camera look straight down from the rig.
        chart.transform.localEulerAngles = new Vector3(90, 0, 0);
        // The MainCamera tag makes this chart camera Camera.main.
        chart.tag = "MainCamera";
        Cam(chart, 60f);
        chart.GetComponent<Camera>().orthographic = true;
        // An orthographic size of 2000 is half the view height, so the chart shows 4000 world
        // units top to bottom.
        chart.GetComponent<Camera>().orthographicSize = 2000f;
        Go("CameraSelect", null, typeof(CameraSelect));
    }

    // "OceanSurface" (OceanSelector): low-detail water with a WaterMesh, the others blank.
    static void Ocean()
    {
        GameObject ocean = Go("OceanSurface", null, typeof(OceanSelector));
        // Only Water_Low gets a WaterMesh. The high-detail and SM2 surfaces are plain gray meshes.
        Child(ocean, "Water_Low", Vector3.zero, typeof(MeshFilter), typeof(MeshRenderer), typeof(WaterMesh));
        Part(ocean, "Water_High", Vector3.zero);
        Part(ocean, "Water_SM2", Vector3.zero);
    }

    // ---- ships: a transport for each level the convoy can roll, armed merchants and escorts ----

    // The ship types (the patrol map counts ships by this list too).
    public static void ShipDatabase(GameObject shell)
    {
        // The position in the prefab array is the ship type index. ChallengeConvoy's constants
        // (Cargo 0 … Destroyer 5) depend on the order Ships returns.
        Set(Go("ShipDatabase", null, typeof(ShipDatabase)).GetComponent<ShipDatabase>(), "ShipPrefabs", Ships(shell));
    }

    static GameObject[] Ships(GameObject shell)
    {
        GameSettings.e_Difficulty easy = GameSettings.e_Difficulty.Easy;
        // Arguments are type, role, level, length, speed, health, first difficulty and names.
        // Displacement is derived from length, so the cargo ship's 120 m gives 6000.
        GameObject cargo = Ship("Cargo Ship", ShipInfo.RoleType.Transport, 0, 120, 5f, 200f, easy,
            new[] { "SS Anna", "SS Brenda", "SS Clyde", "SS Dover", "SS Elmira", "SS Falkirk" });
        GameObject armed = Ship("Armed Merchant", ShipInfo.RoleType.Transport, 0, 130, 5f, 300f, easy,
            new[] { "SS Gorse", "SS Harwich", "SS Ilford" });
        // Only the armed merchant fires back: it gets ConvoyArmedShip and a deck gun 25 m forward,
        // 8 up.
        ConvoyArmedShip gunner = armed.AddComponent<ConvoyArmedShip>();
        gunner.m_attackDistance = 1500f;
        gunner.m_homeInShells = 3;
        gunner.m_homeInError = 60f;
        Gun(armed, shell, new Vector3(0, 8, 25));
        GameObject tanker = Ship("Tanker", ShipInfo.RoleType.Transport, 1, 150, 4.5f, 400f, easy,
            new[] { "MV Jura", "MV Kelso", "MV Larne" });
        GameObject liner = Ship("Troop Liner", ShipInfo.RoleType.Transport, 2, 220, 6f, 700f, easy,
            new[] { "RMS Montrose", "RMS Nairn" });
        // Escorts are built as ships first, then Escort adds the hunting behaviour, depth charges,
        // periscope detection and gun.
        GameObject corvette = Escort(Ship("Corvette", ShipInfo.RoleType.Escort, 0, 62, 8f, 300f, easy,
            new[] { "HMS Oxlip", "HMS Primrose", "HMS Quince", "HMS Rose" }), shell);
        GameObject destroyer = Escort(Ship("Destroyer", ShipInfo.RoleType.Escort, 1, 100, 10f, 500f, easy,
            new[] { "HMS Sabre", "HMS Tynedale", "HMS Ursa", "HMS Vanoc" }), shell);
        // This order must stay in step with the index constants in ChallengeConvoy.
        return new[] { cargo, armed, tanker, liner, corvette, destroyer };
    }

    // Each challenge's convoy, placed under "Convoy" as its scene held it (Convoy.GetExistingConvoy takes it over):
    // transports in rows 600 apart and 1000 deep, escorts at the corners, as Convoy.Create lays a convoy out; ships
    // with a harder first difficulty sail only from that difficulty on (Convoy.PurgeShipsByDifficulty).
    static void ChallengeConvoy(int index)
    {
        // Ships are parented to this object and placed in its local space. Its position and yaw
        // set where the whole formation sits and heads.
        GameObject convoy = Go("Convoy");
        GameSettings.e_Difficulty easy = GameSettings.e_Difficulty.Easy, medium = GameSettings.e_Difficulty.Medium,
            hard = GameSettings.e_Difficulty.Hard;
        // These indices mirror the order of the array Ships returns.
        const int Cargo = 0, Armed = 1, Tanker = 2, Liner = 3, Corvette = 4, Destroyer = 5;
        if (index == 1)
        {
            // A lightly escorted convoy crossing the sub's path: three transports and a corvette.
            convoy.transform.position = new Vector3(-1500, 0, 1500);
            convoy.transform.eulerAngles = new Vector3(0, 110, 0);
            // With transports at x 0/600 and z 0/-1000, the escorts stand 400 out from each
            // corner: (-400, 400), (1000, 400), (1000, -1400), (-400, -1400). Here Easy sails four
            // ships, Medium adds the armed merchant (five), and Hard adds the second corvette
            // (six).
            Placed(convoy, Cargo, 0, 0, easy);
            Placed(convoy, Cargo, 600, 0, easy);
            Placed(convoy, Tanker, 0, -1000, easy);
            Placed(convoy, Armed, 600, -1000, medium);
            Placed(convoy, Corvette, 1000, 400, easy);
            Placed(convoy, Corvette, -400, -1400, hard);
        }
        else if (index == 2)
        {
            // A night convoy of big ships behind a screen of escorts.
            convoy.transform.position = new Vector3(1800, 0, 1800);
            convoy.transform.eulerAngles = new Vector3(0, 235, 0);
            // Easy sails five ships here, Medium seven (second tanker and a destroyer), and Hard
            // all eight.
            Placed(convoy, Tanker, 0, 0, easy);
            Placed(convoy, Liner, 600, 0, easy);
            Placed(convoy, Cargo, 0, -1000, easy);
            Placed(convoy, Tanker, 600, -1000, medium);
            Placed(convoy, Corvette, -400, 400, easy);
            Placed(convoy, Corvette, 1000, -1400, easy);
            Placed(convoy, Destroyer, 1000, 400, medium);
            Placed(convoy, Destroyer, -400, -1400, hard);
        }
        else
        {
            // Destroyers that hunt the sub around a small convoy.
            convoy.transform.position = new Vector3(-1600, 0, -1400);
            convoy.transform.eulerAngles = new Vector3(0, 60, 0);
            // Easy sails four ships here, Medium six (armed merchant and a third destroyer), and
            // Hard all seven.
            Placed(convoy, Cargo, 0, 0, easy);
            Placed(convoy, Cargo, 600, 0, easy);
            Placed(convoy, Armed, 0, -1000, medium);
            Placed(convoy, Destroyer, -400, 400, easy);
            Placed(convoy, Destroyer, 1000, -1400, easy);
            Placed(convoy, Destroyer, 1000, 400, medium);
            Placed(convoy, Destroyer, -400, -1400, hard);
        }
    }

    // A ship of the ship database's type at `type`, at a place in the convoy, named, sailing from difficulty `from` on.
    static void Placed(GameObject convoy, int type, float x, float z, GameSettings.e_Difficulty from)
    {
        // Placed reads the prefab from ShipDatabase.Instance, so the database built in Battle must
        // already be set up.
        GameObject ship = (GameObject)UnityEngine.Object.Instantiate(global::ShipDatabase.Instance.ShipPrefabs[type]);
        // The ship is parented before the name count below, so that count includes the ship itself
        // and is at least 1.
        ship.transform.parent = convoy.transform;
        ship.transform.localPosition = new Vector3(x, 0, z);
        ship.transform.localRotation = Quaternion.identity;
        // Ship builds every size in local units for this doubling.
        ship.transform.localScale = new Vector3(2, 2, 2);   // Convoy.m_shipScale
        ShipInfo info = ship.GetComponent<ShipInfo>();
        // This overrides the first difficulty the prefab was built with, for this placement only.
        info.m_minDifficulty = from;
        int same = 0;
        foreach (ShipInfo other in convoy.GetComponentsInChildren<ShipInfo>()) if (other.Type == info.Type) same++;
        // Names cycle by how many ships of the same Type the convoy now holds. The second corvette
        // gives same = 2 → Names[1] "HMS Primrose". A seventh cargo ship would wrap back to
        // Names[0].
        info.Name = info.Names[(same - 1) % info.Names.Length];
    }

    static GameObject Ship(string type, ShipInfo.RoleType role, int level, int length, float speed, float health,
        GameSettings.e_Difficulty minDifficulty, string[] names)
    {
        // The prefab name is the type without spaces, e.g. "Cargo Ship" → "CargoShip".
        GameObject ship = Prefab(type.Replace(" ", ""), typeof(ShipInfo), typeof(Pathing));
        ShipInfo info = ship.GetComponent<ShipInfo>();
        info.Role = role;
        info.Type = type;
        info.Level = level;
        info.Length = length;
        info.Displacement = length * 50;
        info.maxSpeed = speed;
        info.maxHealth = health;
        info.m_minDifficulty = minDifficulty;
        info.Names = names;
        Pathing pathing = ship.GetComponent<Pathing>();
        // The pathing radius is half the length: 60 for the 120 m cargo ship.
        pathing.m_objectRadius = length / 2f;
        pathing.m_lookaheadTime = 10f;
        pathing.m_turnRate = 3f;
        // Only transports get ConvoyCargoShip. Escorts get their movement from ConvoyDestroyer in
        // Escort.
        if (role == ShipInfo.RoleType.Transport)
            ship.AddComponent<ConvoyCargoShip>().m_maxAcceleration = 0.5f;

        // Sizes are local: the convoy scales each ship by Convoy.m_shipScale (2).
        Part(ship, "Hull", Vector3.zero);
        GameObject box = Child(ship, "CollisionBox", new Vector3(0, 2, 0), typeof(BoxCollider), typeof(ShipCollision));
        // The box is length/10 wide and length/2 long in local units. For cargo that is 12 × 10 ×
        // 60, which the convoy's scale of 2 doubles to 24 × 20 × 120, the ship's full 120 m
        // length.
        box.GetComponent<BoxCollider>().size = new Vector3(length / 10f, 10f, length / 2f);
        // The box is on the "Enemy" layer and reacts to sight, shells, torpedoes and ships.
        box.layer = LayerMask.NameToLayer("Enemy");
        ShipCollision collision = box.GetComponent<ShipCollision>();
        collision.m_sight = collision.m_shells = collision.m_torpedoes = collision.m_ships = true;
        Child(ship, "HUDMarkerAttachPoint", new Vector3(0, 15, 0));
        // The fore and aft explosion points sit a sixth of the length either side of centre, ±20
        // for cargo.
        Child(ship, "ExplosionAttachPointFore", new Vector3(0, 4, length / 6f), typeof(ExplosionAttachPoint));
        Child(ship, "ExplosionAttachPointAft", new Vector3(0, 4, -length / 6f), typeof(ExplosionAttachPoint));
        // The chart bracket uses the same width and length as the collision box.
        Bracket(ship, length / 10f, length / 2f);
        return ship;
    }

    static GameObject Escort(GameObject ship, GameObject shell)
    {
        ConvoyDestroyer d = ship.AddComponent<ConvoyDestroyer>();
        d.m_maxTurnRate = 6f;
        d.m_maxAcceleration = 1f;
        d.m_maxDeceleration = 2f;
        // m_surfaceAttackSpeed and m_maxSearchTime each have four entries, like the gun's cooldown
        // and error arrays.
        d.m_surfaceAttackSpeed = new[] { 8, 9, 10, 11 };
        d.m_surfaceSightingDistance = 3000f;
        d.m_surfaceAttackDistance = 1500f;
        d.m_surfaceSteeringDistance = 300f;
        d.m_SurfaceAttackMinTime = 20f;
        d.m_collisionAvoidanceTime = 10f;
        d.m_targetSearchInterval = 5f;
        d.m_pingReplyDelayAt1000M = 1f;
        d.m_minSonarSpeed = 2f;
        d.m_maxSonarSpeed = 6f;
        d.m_subSpeedSonarDistanceBoost = 100f;
        d.m_subDepthSonarDistancePenalty = 1f;
        d.m_submergedDetectMaxDistance = 1200f;
        d.m_submergedAttackMaxTime = 60f;
        d.m_submergedAttackSpeed = 8f;
        d.m_maxSearchTime = new[] { 60f, 90f, 120f, 180f };
        d.m_rejoinConvoySpeed = 8f;
        d.m_rejoinConvoyDistance = 200f;
        d.m_submergedListenSpeed = 2f;
        d.m_submergedListenMinTime = 10f;
        d.m_submergedListenMaxTime = 20f;
        // Each Escort call builds its own DepthCharge prefab, so corvette and destroyer prefabs do
        // not share one.
        d.m_depthChargeObj = Prefab("DepthCharge", typeof(MeshRenderer), typeof(DepthCharge));
        d.m_dropChargesSpeed = 9f;
        d.m_dropChargesMaxDistance = 150f;
        d.m_dropChargesMaxTime = 20f;
        d.m_dropChargeInterval = 2f;
        // Charges drop from either side of the stern, 20 m aft. The launch velocities throw them 8
        // sideways outward and 5 up.
        d.m_dropChargePointLeft = Child(ship, "DropChargePointLeft", new Vector3(-4, 3, -20));
        d.m_dropChargePointRight = Child(ship, "DropChargePointRight", new Vector3(4, 3, -20));
        d.m_dropChargeVelocityLeft = new Vector3(-8, 5, 0);
        d.m_dropChargeVelocityRight = new Vector3(8, 5, 0);
        d.m_thermoclineMaxSonarRangeReduction = 0.5f;
        d.m_subSightedPositionErrorMax = 100f;
        d.m_sonarDetectChanceAtMinDist = 90f;    // percent: compared with Random.Range(0, 100)
        // Detection chance falls from 90 percent at the minimum distance to 20 percent at the
        // maximum.
        d.m_sonarDetectChanceAtMaxDist = 20f;
        d.m_sonarPositionErrorMax = 100f;
        d.m_zigzagTime = 20f;
        d.m_zigzagAngle = 30f;
        d.m_decoyFurtherSuccessPercent = 50f;
        d.m_homeInShells = 4;
        d.m_homeInError = 50f;
        // Escorts can also spot a raised periscope out to 800 m.
        PeriscopeDetection detection = ship.AddComponent<PeriscopeDetection>();
        detection.m_detectPeriscopeMaxDist = 800f;
        detection.m_detectPeriscopeTimeAtMax = 10f;
        detection.m_detectPeriscopeSubSpeedMultiplier = 1f;
        Gun(ship, shell, new Vector3(0, 8, 20));
        return ship;
    }

    // A DeckGunFire with its muzzle (flash, smoke, smoke burst) at local position muzzle.
    static void Gun(GameObject owner, GameObject shell, Vector3 muzzle)
    {
        // An existing DeckGunFire is reused (the sub already has one); ships get a new one added.
        DeckGunFire gun = owner.GetComponent<DeckGunFire>() ?? owner.AddComponent<DeckGunFire>();
        GameObject m = Child(owner, "DeckGunMuzzle", muzzle);
        gun.m_shellObject = shell;
        gun.m_muzzleTransform = m.transform;
        // The muzzle object serves as both the aim point and the pitch pivot.
        gun.m_pitchTransform = m.transform;
        gun.m_muzzleFlash = Part(m, "MuzzleFlash", Vector3.zero);
        // The muzzle flash starts with its renderer hidden.
        gun.m_muzzleFlash.GetComponent<Renderer>().enabled = false;
        gun.m_muzzleSmoke = Child(m, "MuzzleSmoke", Vector3.zero, typeof(ParticleSystem));
        gun.m_smokeBurst = Child(m, "SmokeBurst", Vector3.zero, typeof(ParticleSystem));
        gun.m_cooldownTime = new[] { 3f, 3.5f, 4f, 5f };
        gun.m_cooldownRandomTime = 0.5f;
        gun.m_muzzleSmokeTime = 5f;
        gun.m_muzzleVelocity = 400f;
        gun.m_gravity = 9.8f;
        gun.m_errorAt1000M = new[] { 5f, 10f, 15f, 20f };
        gun.m_fireSoundName = "DeckGunFire";
    }

    // ---- weapons ----

    public static GameObject ShellPrefab()
    {
        // The shell is a kinematic trigger sphere of radius 1 with no gravity.
        GameObject shell = Prefab("DeckGunShell", typeof(MeshRenderer), typeof(SphereCollider), typeof(Rigidbody), typeof(DeckGunShell));
        Trigger(shell, 1f);
        // A shell landing within 500 m of an escort can alert it.
        shell.GetComponent<DeckGunShell>().m_alertEscortRange = 500f;
        return shell;
    }

    static GameObject TorpedoPrefab()
    {
        GameObject torpedo = Prefab("Torpedo", typeof(SphereCollider), typeof(Rigidbody), typeof(Pathing), typeof(Torpedo));
        // The torpedo is a kinematic trigger sphere of radius 2. Its pathing radius is 5 with a 5
        // s look-ahead.
        Trigger(torpedo, 2f);
        torpedo.GetComponent<Pathing>().m_objectRadius = 5f;
        torpedo.GetComponent<Pathing>().m_lookaheadTime = 5f;
        Trail(torpedo, "WakeGenerator", typeof(WakeGenerator), Vector3.zero);
        Trail(torpedo, "WaveGenerator", typeof(WaveGenerator), Vector3.zero);
        Part(torpedo, "Torpedo01Mesh", Vector3.zero);
        Child(torpedo, "PropSplashParticle", new Vector3(0, 0, -3), typeof(ParticleSystem));
        // The torpedo's chart bracket is 4 wide and 12 long.
        Bracket(torpedo, 4f, 12f);
        return torpedo;
    }

    static GameObject DecoyPrefab()
    {
        GameObject decoy = Prefab("Decoy", typeof(MeshRenderer), typeof(Decoy));
        // A decoy lasts 60 s at depth -30.
        decoy.GetComponent<Decoy>().m_lifespan = 60f;
        decoy.GetComponent<Decoy>().m_depth = -30f;
        return decoy;
    }

    // ---- effects, in FXManager.FxType order ----

    static Transform[] Effects()
    {
        // The last-known-position prefab holds a marker mesh, an estimated-position mesh, and two
        // line meshes.
        GameObject lkp = Prefab("LastKnownPosition", typeof(LastKnownPosition));
        Part(Child(lkp, "LKTMarker", Vector3.zero), "LKTMesh", Vector3.zero);
        Part(lkp, "ETMarker", Vector3.zero);
        Child(lkp, "Line", Vector3.zero, typeof(MeshFilter), typeof(MeshRenderer), typeof(LineGenerator));
        Child(lkp, "PointerLine", Vector3.zero, typeof(MeshFilter), typeof(MeshRenderer), typeof(LineGenerator));

        GameObject ping = Prefab("PingRing", typeof(PingRing));
        Part(ping, "PingRingMesh", Vector3.zero);
        ping.GetComponent<PingRing>().m_maxRange = 1000f;

        GameObject reply = Prefab("PingReply", typeof(PingRingReply));
        GameObject alignment = Child(reply, "Alignment", Vector3.zero);
        // The ping reply has three single meshes, stepped 1, 2 and 3 along z.
        for (int i = 1; i <= 3; i++) Part(alignment, "SinglePolyMesh" + i, new Vector3(0, 0, i));

        GameObject marker = Prefab("HUDShipMarker", typeof(HUDShipMarker));
        GameObject mesh = Child(marker, "HUDShipMarkerMesh", Vector3.zero);
        for (int i = 1; i <= 3; i++) Part(mesh, i.ToString(), Vector3.zero);
        Text(mesh, "TextMesh", "", new Vector3(0, -20, 0));

        GameObject flare = Prefab("StarFlare", typeof(Rigidbody), typeof(StarFlare));
        Part(flare, "Star", Vector3.zero);
        Child(flare, "Light", Vector3.zero, typeof(Light)).GetComponent<Light>().intensity = 2f;

        GameObject[] pieces = new GameObject[3];
        // Three debris piece prefabs, each able to float on the water surface and pitch and roll,
        // are handed to the Debris prefab as its meshes.
        for (int i = 0; i < pieces.Length; i++)
            pieces[i] = Prefab("DebrisPiece" + i, typeof(MeshRenderer), typeof(AttachToWaterSurface), typeof(PitchAndRoll), typeof(DebrisPiece));
        GameObject debris = Prefab("Debris", typeof(Debris));
        debris.GetComponent<Debris>().m_debrisMeshes = pieces;

        // The position in this array is the FxType value used to look an effect up, as Battle does
        // for HUDShipMarker. Inserting or reordering entries changes which effect each FxType
        // gets.
        return new[] {
            Particles("UnderwaterExplosion"), Particles("ShellHitExplosion"), Particles("Fire1"), Particles("SmokeBurst"),
            Particles("SmokeWisps"), Particles("BoilingWater"), Particles("WaterSplash"), Particles("Explosion01"),
            Particles("FireLarge"), Prefab("DepthChargeExplosionIcon", typeof(MeshRenderer)).transform,
            lkp.transform, ping.transform, reply.transform, marker.transform, flare.transform, debris.transform,
            Particles("ExplosionDebris"),
        };
    }

    static Transform Particles(string name)
    {
        // Each particle effect is a bare prefab with a ParticleSystem, returned by its transform.
        return Prefab(name, typeof(ParticleSystem)).transform;
    }

    // ---- resources ----

    static GameObject ImplosionPrefab()
    {
        GameObject implosion = Prefab("ImplosionEffect", typeof(ImplosionEffect));
        // The collapsing ring is a disc with an inner radius of 50.
        Child(implosion, "CollapsingRing", Vector3.zero, typeof(MeshFilter), typeof(MeshRenderer), typeof(DiscGenerator))
            .GetComponent<DiscGenerator>().m_innerRadius = 50f;
        return implosion;
    }

    // The damage map panel: a mesh per damage location under DamageMap/TypeVIIDamageMapMesh.
    static GameObject DamageMapPrefab()
    {
        GameObject map = Prefab("GUIDamageMap", typeof(GUIDamageMap));
        // The text starts empty rather than null.
        map.GetComponent<GUIDamageMap>().m_textString = "";    // Unity serializes a public string as "", never null
        // The panel is centred on the 1024 × 768 screen and sits at z -30.
        map.transform.position = new Vector3(MenuLevels.Width / 2, MenuLevels.Height / 2, -30);
        Sliced(map, "BG", 900, 500, Vector3.zero);
        Text(map, "TextTitleMesh", "", new Vector3(0, 200, -1));
        Text(map, "TextDescriptionMesh", "", new Vector3(0, -150, -1));
        // The Close button sends "Close" to the panel itself.
        Button(map, "CloseButton", "Close", map, "Close", new Vector3(0, -220, -1));
        GameObject damageMap = Child(map, "DamageMap", new Vector3(0, 30, -1));
        GameObject geo = Child(damageMap, "TypeVIIDamageMapMesh", Vector3.zero);
        // The location meshes are laid out in the Locations order, 60 apart.
        for (int i = 0; i < Locations.Length; i++) Part(geo, Locations[i], new Vector3(-300 + 60 * i, 0, 0));
        Part(geo, "DamageMatHolder", Vector3.zero);
        // The damage map has its own camera, 50 behind the meshes.
        Child(damageMap, "DamageMapCamera", new Vector3(0, 0, -50), typeof(Camera), typeof(tk2dCamera));
        return map;
    }

    // ---- the HUD under the GUI camera ----

    static GameObject Hud(GameObject gui)
    {
        // GUIMenu updates before GUI2D, so the Escape that opens the menu is not also read as the menu's Back.
        GameObject g = Go("GUI2D", null, typeof(GUIMenu), typeof(GUI2D), typeof(GUIShipInfo), typeof(GUIDebug));
        // GUIMenu is switched on through MenuLevels.MenuOn. The damage indicator prefab reaches
        // GUI2D by field name through Set.
        MenuLevels.MenuOn(g.GetComponent<GUIMenu>());
        Set(g.GetComponent<GUI2D>(), "m_damagePrefab", DamageIndicatorPrefab());

        GameObject hud = Go("HUD", gui.transform);
        // The HUD root sits at the world origin, so child positions below are screen coordinates.
        hud.transform.position = Vector3.zero;
        // The camera masks sit at the screen centre (512, 384), behind the HUD at z 10.
        Child(hud, "CameraMasks", new Vector3(512, 384, 10));
        GameObject anchor = Child(hud, "AnchorBottomRight", new Vector3(MenuLevels.Width, 0, 0));
        // The world position is set as well, which pins the anchor to the bottom-right screen
        // corner.
        anchor.transform.position = new Vector3(MenuLevels.Width, 0, 0);

        // Left panel: battery, throttle, speed.
        GameObject battery = Child(hud, "Batteries", new Vector3(60, 700, 0));
        Part(battery, "BatteriesNeedleRotate", Vector3.zero);
        Led(battery, "BatteriesLED", new Vector3(30, 0, 0));
        GameObject throttle = Child(hud, "ThrottleControl", new Vector3(60, 300, 0));
        string[] speeds = { "Back", "Stop", "Slow", "Half", "Full" };
        // Buttons 1..5 sit at y 0, 60, …, 240 above the throttle root. Each sends
        // Throttle1Pressed..Throttle5Pressed, from Back up to Full.
        for (int i = 1; i <= speeds.Length; i++)
            HudButton(throttle, "ThrottleButton" + i, speeds[i - 1], g, "Throttle" + i + "Pressed", new Vector3(0, -60 + 60 * i, 0))
                .AddComponent<tk2dUIMultiStateToggleButton>();
        Text(hud, "SubSpeed", "0 kt", new Vector3(60, 260, 0));

        // Depth: gauge wheels, target and dive / ascend.
        GameObject depth = Child(hud, "DepthGauge", new Vector3(180, 700, 0));
        // The ones, tens and hundreds wheels sit at x 30, 0 and -30, so the ones are rightmost.
        for (int i = 0; i < 3; i++)
            Part(depth, "DepthGauge" + new[] { "1s", "10s", "100s" }[i], new Vector3(30 - 30 * i, 0, 0));
        Led(depth, "DepthGaugeLED", new Vector3(60, 0, 0));
        GameObject target = Child(hud, "DepthTarget", new Vector3(180, 560, 0));
        // Ascend and Dive pass no click message. They act only on press and release, so a dive or
        // ascent lasts while the button is held.
        Sliced(HudButton(target, "Ascend", "Up", g, null, new Vector3(0, 60, 0), "AscendButtonDown", "AscendButtonReleased"),
            "AscendArrow", 40, 40, new Vector3(0, 0, -2));
        Sliced(HudButton(target, "Dive", "Dive", g, null, new Vector3(0, -60, 0), "DiveButtonDown", "DiveButtonReleased"),
            "DiveArrow", 40, 40, new Vector3(0, 0, -2));
        Text(target, "AscendDepthTargetText", "", new Vector3(60, 60, 0));
        Text(target, "DiveDepthTargetText", "", new Vector3(60, -60, 0));

        // Rudder, compass, view; the view column stands left of where GUI2D stacks the damage indicators (x 869..1019).
        GameObject left = HudButton(hud, "RudderLeft", "Left", g, "RudderLeftButtonPressed", new Vector3(380, 60, 0));
        left.AddComponent<tk2dUIToggleButton>();
        Child(left, "TurnLeft", Vector3.zero);
        HudButton(hud, "RudderRight", "Right", g, "RudderRightButtonPressed", new Vector3(640, 60, 0)).AddComponent<tk2dUIToggleButton>();
        GameObject compass = HudButton(hud, "Compass", "", g, "CompassButtonPressed", new Vector3(512, 60, 0));
        Part(compass, "CompassRotary", new Vector3(0, 0, -1));
        Part(compass, "CompassBoat", new Vector3(0, 0, -2));
        Text(hud, "ViewBearing", "", new Vector3(512, 120, 0));
        // The view column's 60-wide buttons at x 820 span 790..850, clear of the damage indicators
        // from x 869.
        Sliced(HudButton(hud, "ViewToggle", "View", g, "ViewToggleButtonPressed", new Vector3(820, 700, 0)),
            "ViewToggleButtonGraphic", 60, 60, new Vector3(0, 0, -2));
        HudButton(hud, "CenterView", "Center", g, "CenterViewButtonPressed", new Vector3(820, 640, 0));
        HudButton(hud, "ZoomIn", "Zoom +", g, "ZoomInButtonPressed", new Vector3(820, 580, 0));
        HudButton(hud, "ZoomOut", "Zoom -", g, "ZoomOutButtonPressed", new Vector3(820, 520, 0));
        Text(hud, "ZoomText", "1X", new Vector3(740, 580, 0));
        GameObject timeScale = HudButton(hud, "TimeScale", "Faster", g, "TimeScaleButtonPressed", new Vector3(820, 460, 0));
        Text(timeScale, "TimeScaleText", "1x", new Vector3(-80, 0, 0));
        // The time-scale text and both fraction sprites share one spot, 80 left of the button.
        Sliced(timeScale, "FractionQuarter", 30, 30, new Vector3(-80, 0, -1));
        Sliced(timeScale, "FractionHalf", 30, 30, new Vector3(-80, 0, -1));
        HudButton(hud, "TimeScaleDown", "Slower", g, "TimeScaleDownButtonPressed", new Vector3(820, 400, 0));
        HudButton(hud, "ToggleMenu", "Menu", g, "MenuButtonPressed", new Vector3(960, 760, 0));
        Part(hud, "BridgeReticleMesh", new Vector3(512, 384, 5));

        // Scope.
        GameObject scope = Child(hud, "Scope", new Vector3(300, 700, 0));
        // Both toggle switches (scope and tubes) get a sliced sprite added on top of the button.
        HudButton(scope, "PeriscopeToggleSwitch", "Scope", g, "ScopeToggleButtonPressed", Vector3.zero).AddComponent<tk2dSlicedSprite>();
        Led(scope, "PeriscopeUpLED", new Vector3(40, 20, 0));
        Led(scope, "PeriscopeDownLED", new Vector3(40, -20, 0));
        Timer(scope, "PeriscopeUpTimer", new Vector3(80, 20, 0));
        Timer(scope, "PeriscopeDownTimer", new Vector3(80, -20, 0));

        // Weapons.
        GameObject weapons = Child(hud, "Weapons", new Vector3(800, 60, 0));
        HudButton(weapons, "TorpedoToggleSwitch", "Tubes", g, "TorpedoTubeToggleButtonPressed", new Vector3(-100, 80, 0))
            .AddComponent<tk2dSlicedSprite>();
        GameObject bow = Child(weapons, "TorpedoTubeBowLEDs", new Vector3(-100, 130, 0));
        // The four bow LEDs sit at x -15, 15, 45 and 75 relative to their root.
        for (int i = 1; i <= 4; i++) Led(bow, "LED" + i, new Vector3(-45 + 30 * i, 0, 0));
        Led(Child(weapons, "TorpedoTubeAftLEDs", new Vector3(-100, 130, 0)), "LED1", Vector3.zero);
        Led(weapons, "TorpedoesBowLED", new Vector3(-160, 100, 0));
        Led(weapons, "TorpedoesAftLED", new Vector3(-160, 60, 0));
        // Torpedo fire uses press and release rather than a click.
        HudButton(weapons, "TorpedoFireButton", "Fire", g, null, Vector3.zero, "FireTorpedoButtonDown", "FireTorpedoButtonReleased");
        HudButton(weapons, "DeckGun", "Gun", g, "FireDeckGunButtonPressed", new Vector3(80, 0, 0));
        HudButton(weapons, "Decoy", "Decoy", g, "FireDecoyButtonPressed", new Vector3(160, 0, 0));
        Led(weapons, "TorpedoLED", new Vector3(0, 40, 0));
        Led(weapons, "DeckGunLED", new Vector3(80, 40, 0));
        Led(weapons, "DecoyLED", new Vector3(160, 40, 0));
        Timer(weapons, "TorpedoTimer", new Vector3(0, 70, 0));
        Timer(weapons, "DeckGunTimer", new Vector3(80, 70, 0));
        Timer(weapons, "DecoyTimer", new Vector3(160, 70, 0));
        Text(weapons, "TorpedoCount", "", new Vector3(0, -30, 0));
        Text(weapons, "ShellCount", "", new Vector3(80, -30, 0));
        Text(weapons, "DecoyCount", "", new Vector3(160, -30, 0));

        // Enemy search state, thermocline, notifications, clock, ship card, solution bar.
        GameObject search = Child(hud, "SearchStatus", new Vector3(420, 720, 0));
        Led(search, "EnemyStatusLED", Vector3.zero);
        Timer(search, "EnemyStatusTimer", new Vector3(40, 0, 0));
        GameObject thermo = Child(hud, "Thermocline", new Vector3(240, 620, 0));
        // The thermocline bounds are 20 × 100, centred on their root. The indicator starts at -50,
        // the bottom edge.
        Child(thermo, "ThermoclineBounds", Vector3.zero, typeof(BoxCollider)).GetComponent<BoxCollider>().size = new Vector3(20, 100, 1);
        Part(thermo, "ThermoclineIndicator", new Vector3(0, -50, -1)).AddComponent<Thermocline>();
        GameObject bar = Child(hud, "NotificationBar", new Vector3(512, 740, 0), typeof(Notifications));
        Sliced(bar, "BG", 600, 40, Vector3.zero);
        Text(bar, "Text", "", new Vector3(0, 0, -1));
        GameObject clock = Child(hud, "Clock", new Vector3(880, 740, 0), typeof(Clock));
        Part(clock, "Minutes", Vector3.zero);
        Part(clock, "Seconds", Vector3.zero);
        Text(clock, "Time", "", new Vector3(0, -20, -1));
        GameObject card = Child(hud, "ShipInfoCard", new Vector3(150, 150, 0));
        Sliced(card, "BG", 280, 200, Vector3.zero);
        GameObject info = Child(card, "Info", new Vector3(0, 0, -1));
        string[] fields = { "Name", "Class", "Displacement", "Speed", "Heading", "Range", "Bearing" };
        // The seven card fields stack from y 80 down in 25 steps, ending at -70.
        for (int i = 0; i < fields.Length; i++) Text(info, fields[i], "", new Vector3(-120, 80 - 25 * i, 0));
        GameObject solution = Child(hud, "TorpedoSolutionBar", new Vector3(512, 180, 0));
        Sliced(solution, "Bar", 300, 16, Vector3.zero);
        Text(solution, "Text", "", new Vector3(0, 20, -1));
        return hud;
    }

    // A damage indicator (GUI2D makes one per damage location under AnchorBottomRight).
    static GameObject DamageIndicatorPrefab()
    {
        // Each damage indicator is a 150-wide clickable bar. 150 is the width of the 869..1019
        // column it stacks in.
        GameObject ind = Prefab("DamageIndicator", typeof(BoxCollider), typeof(tk2dUIItem), typeof(DamageIndicator));
        ind.tag = "GUI";
        ind.GetComponent<BoxCollider>().size = new Vector3(150, 30, 1);
        // A click sends "ButtonClicked".
        ind.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "ButtonClicked";
        Led(ind, "StatusLight", new Vector3(-60, 0, -1));
        Sliced(ind, "LightBar", 100, 10, new Vector3(10, -8, -1));
        Sliced(Child(ind, "Repairs", new Vector3(60, 0, -1)), "WrenchGraphic", 20, 20, Vector3.zero);
        Text(ind, "Name", "", new Vector3(0, 6, -1));
        return ind;
    }

    // ---- the training level ----

    static void Training(GameObject hud)
    {
        // The tutorial hangs under the HUD Battle returns. Its arrow sits at (640, 400), in front
        // at z -5.
        GameObject tutorial = Child(hud, "Tutorial", Vector3.zero, typeof(Tutorial));
        Part(tutorial, "Arrow", new Vector3(640, 400, -5));
        MenuLevels.MenuOn(Go("MenuTutorial", null, typeof(MenuTutorial)).GetComponent<MenuTutorial>());
        // The training convoys start on the circle they sail around the sub, far enough off that none runs over it.
        Go("ConvoyStartPoint").transform.position = new Vector3(0, 0, 1500);
        GameObject line = Go("WaypointsPatrolLine");
        // The line the training transports spawn on (z = 1000), so a moving one keeps its course east.
        Child(line, "Waypoint01", new Vector3(-1000, 0, 1000));
        Child(line, "Waypoint02", new Vector3(1000, 0, 1000));
        GameObject circle = Go("WaypointsCircle");
        for (int i = 0; i < 8; i++)
        {
            // Eight waypoints are placed every 45 degrees on a 1500 radius, clockwise from north.
            // i = 2 gives a = π/2 → (1500, 0, 0). The names run Waypoint01..Waypoint08.
            float a = i * Mathf.PI / 4f;
            Child(circle, "Waypoint0" + (i + 1), new Vector3(1500 * Mathf.Sin(a), 0, 1500 * Mathf.Cos(a)));
        }
    }

    // ---- small shapes ----

    // A HUD button (tagged GUI) whose tk2dUIItem sends click / down / release to target.
    static GameObject HudButton(GameObject parent, string name, string caption, GameObject target, string click, Vector3 pos,
        string down = null, string release = null)
    {
        // HudButton relies on Button having added a BoxCollider and a tk2dUIItem, since it reads
        // both.
        GameObject button = Button(parent, name, caption, target, click, pos);
        button.tag = "GUI";
        button.GetComponent<BoxCollider>().size = new Vector3(60, 50, 1);
        tk2dUIItem item = button.GetComponent<tk2dUIItem>();
        // A null click clears the click message, so only the down and release messages given are
        // sent.
        if (click == null) item.SendMessageOnClickMethodName = "";
        if (down != null) item.SendMessageOnDownMethodName = down;
        if (release != null) item.SendMessageOnReleaseMethodName = release;
        return button;
    }

    static GameObject Led(GameObject parent, string name, Vector3 pos)
    {
        // An LED is a sliced sprite driven by LEDController.
        return Child(parent, name, pos, typeof(MeshRenderer), typeof(tk2dSlicedSprite), typeof(LEDController));
    }

    static GameObject Timer(GameObject parent, string name, Vector3 pos)
    {
        // A rotary timer draws with a disc child.
        GameObject timer = Child(parent, name, pos, typeof(RotaryTimer));
        Child(timer, "Disc", Vector3.zero, typeof(MeshFilter), typeof(MeshRenderer), typeof(DiscGenerator));
        return timer;
    }

    // A blank mesh.
    static GameObject Part(GameObject parent, string name, Vector3 pos)
    {
        GameObject part = Child(parent, name, pos, typeof(MeshFilter), typeof(MeshRenderer));
        // Every part gets a gray material, so it shows even without a real mesh.
        part.GetComponent<Renderer>().material = Mat(Color.gray);
        return part;
    }

    // A wake or wave trail mesh.
    static void Trail(GameObject parent, string name, Type trail, Vector3 pos)
    {
        // Trails get a white material. The trail type decides whether it is a wake or a wave.
        Child(parent, name, pos, typeof(MeshFilter), typeof(MeshRenderer), trail).GetComponent<Renderer>().material = Mat(Color.white);
    }

    // The chart bracket: four corner meshes.
    static void Bracket(GameObject parent, float width, float length)
    {
        GameObject bracket = Child(parent, "ChartBracket", Vector3.zero, typeof(ChartBracket));
        for (int i = 1; i <= 4; i++) Part(bracket, "Corner" + i, Vector3.zero);
        // The corner size is fixed at 1. Width and length come from the caller: length/10 and
        // length/2 for ships, 4 and 12 for the torpedo.
        ChartBracket b = bracket.GetComponent<ChartBracket>();
        b.m_bracketSize = 1f;
        b.m_width = width;
        b.m_length = length;
    }

    static void Trigger(GameObject go, float radius)
    {
        // Trigger needs a SphereCollider and a Rigidbody already on the object. Both the shell and
        // torpedo prefabs add them.
        go.GetComponent<SphereCollider>().radius = radius;
        go.GetComponent<SphereCollider>().isTrigger = true;
        go.GetComponent<Rigidbody>().useGravity = false;
        go.GetComponent<Rigidbody>().isKinematic = true;
    }

    static void Cam(GameObject go, float fov)
    {
        Camera camera = go.GetComponent<Camera>();
        // The 6000 far plane reaches past the chart rig's 4000 maximum height.
        camera.fieldOfView = fov;
        camera.nearClipPlane = 0.5f;
        camera.farClipPlane = 6000f;
    }
}
