// The start's menu levels, as their Unity scenes held them: "Wrapper" (title menu, challenges) and "Patrol"
// (the patrol map), plus Common(): the objects and dialog prefabs every level has.
using System;
using System.Collections.Generic;
using UnityEngine;
using static Scene;

public static class MenuLevels
{
    public const float Width = 1024, Height = 768;   // the GUI camera's native resolution
    /// <summary>
    /// Dialog prefabs built once and reused by every later Common call, in PrefabManager.e_Prefab
    /// order; index 0, the menu button, is the entry Common tests to tell whether the cached
    /// objects still exist.
    /// </summary>
    static Transform[] s_prefabs;

    /// <summary>
    /// Matches the level name exactly and case-sensitively; any other name builds nothing and
    /// returns false.
    /// </summary>
    public static bool Build(string level)
    {
        if (level == "Wrapper") Wrapper();
        else if (level == "Patrol") Patrol();
        else return false;
        return true;
    }

    // Shared objects; returns the level's GUI camera "GUICamera" (put a level's HUD under it, do not make another).
    public static GameObject Common()
    {
        Go("ES2Init", null, typeof(ES2Init));   // first: its Awake fills Easy Save's serializer table
        // Rebuilt when never built or when its first prefab has been destroyed, since Unity's ==
        // reports a destroyed object as null, so an array left over from an unloaded scene is
        // replaced rather than handed to PrefabManager.
        if (s_prefabs == null || s_prefabs[0] == null) s_prefabs = DialogPrefabs();
        // The persistent ones (DontDestroyOnLoad) come once; later scenes would only destroy their copies.
        if (GameObject.Find("PrefabManager") == null)
            Set(Go("PrefabManager", null, typeof(PrefabManager)).GetComponent<PrefabManager>(), "m_prefabs", s_prefabs);
        // These lookups go by object name, so the names "GameInfo", "HighScores" and
        // "GameSettings" must stay as written here or a second copy is made on every level.
        if (GameObject.Find("GameInfo") == null) GameInfoOn(Go("GameInfo"));
        if (GameObject.Find("HighScores") == null) HighScores();
        if (GameObject.Find("GameSettings") == null) Go("GameSettings", null, typeof(GameSettings));

        // Unlike the persistent objects above, the SoundManager is made on every call and is given
        // the full clip list and an empty group list.
        GameObject sound = Go("SoundManager", null, typeof(SoundManager));
        Set(sound.GetComponent<SoundManager>(), "audioClips", Clips());
        Set(sound.GetComponent<SoundManager>(), "audioGroups", new SoundManager.AudioGroup[0]);

        // Its centre is at the middle of the native screen, so world x, y are GUI pixels (origin bottom left); the GUI's
        // touch rays (100 deep) reach the HUD and the damage indicators GUI2D places at z = 1.
        GameObject gui = Go("GUICamera", null, typeof(Camera), typeof(tk2dCamera), typeof(AudioListener));
        // Example: world (512, 384) is the centre of the screen. At z = -50 the camera sits in
        // front of everything built in this file, whose GUI objects lie between z = -40 and z = 0.
        gui.transform.position = new Vector3(Width / 2, Height / 2, -50);
        gui.GetComponent<Camera>().orthographic = true;
        // orthographicSize is half the visible height, so 384 shows exactly 768 world units from
        // top to bottom, one per native pixel.
        gui.GetComponent<Camera>().orthographicSize = Height / 2;
        gui.GetComponent<tk2dCamera>().NativeResolution = new Vector2(Width, Height);
        // The score card is made on every call, like the SoundManager, and not looked up by name.
        ScoreCardOn(Go("ScoreCard", null, typeof(ScoreCard)));
        return gui;
    }

    // Every clip name the code plays (SoundManager.PlayClip* and GetAudioClipByName), with a length in seconds.
    static AudioClip[] Clips()
    {
        // A name left out of this list is also missing from SoundManager's audioClips, so a play
        // request by that name finds no clip there.
        return new[] {
            Clip("BellSignal2", 2f), Clip("DeckGunLoad", 1.5f), Clip("DecoyLaunch", 1.5f), Clip("DiveKlaxon", 3f),
            Clip("Error", 0.5f), Clip("Explosion", 3f), Clip("GeneralQuarters1", 4f), Clip("GeneralQuarters2", 4f),
            Clip("IncomingShell", 2f), Clip("IncomingShell2", 2f), Clip("KnifeSlash", 0.3f), Clip("LoadTorpedo", 3f),
            Clip("PingReply3", 2f), Clip("ShipCollision", 2f), Clip("ShipSinking01", 6f), Clip("SingleBell", 1f),
            Clip("SonarPing", 2f), Clip("TorpedoClang1", 1f), Clip("TorpedoExplosion", 3f), Clip("TorpedoFiring1", 2f),
            Clip("TypewriterLoop", 1f), Clip("WaterExplosion1", 3f), Clip("WhoopAlarm1", 2f),
            Clip("ShipFromUnderwater", 10f), Clip("CargoShipEngine", 10f), Clip("DeckGunFire", 1.5f),
        };
    }

    /// <summary>
    /// Used both for the live "GameInfo" object and for the GameInfo prefab in DialogPrefabs, so
    /// both carry the same bundleVersion.
    /// </summary>
    static void GameInfoOn(GameObject go)
    {
        GameInfo info = go.AddComponent<GameInfo>();
        info.bundleVersion = "1.2.0";
    }

    // ---- dialog prefabs, in PrefabManager.e_Prefab order ----

    static Transform[] DialogPrefabs()
    {
        GameObject info = Panel("GUIInfoBox", typeof(GUIInfoBox));
        // The info box gets "BGNoButton" in addition to the "BG" that Panel already gives every
        // panel.
        Sliced(info, "BGNoButton", 1000, 400, Vector3.zero);
        // Each dialog's buttons send their message to the dialog root itself, and sit 150 below
        // its centre.
        Button(info, "OKButton", "OK", info, "OKButtonPressed", new Vector3(0, -150, -1));

        GameObject yesNo = Panel("MenuYesNoBox", typeof(GUIYesNoBox));
        // Yes and No sit at x = -150 and +150, symmetric about the panel's centre.
        Button(yesNo, "YesButton", "Yes", yesNo, "YesClicked", new Vector3(-150, -150, -1));
        Button(yesNo, "NoButton", "No", yesNo, "NoClicked", new Vector3(150, -150, -1));

        GameObject progress = Panel("GUIProgressBar", typeof(GUIProgressBar));
        // The bar's parent "ProgressBar" is 150 below the centre, and the 800-wide bar is centred
        // on it.
        GameObject root = Child(progress, "ProgressBar", new Vector3(0, -150, -1));
        Sliced(root, "Bar", 800, 40, Vector3.zero);

        // Built with Prefab rather than Panel, so it has no "TextMesh" child. It carries a "Label"
        // instead and sits at z = -40, in front of the panels at -30.
        GameObject input = Prefab("GUITextInput", typeof(GUITextInput));
        input.transform.position = new Vector3(Width / 2, Height / 2, -40);
        Sliced(input, "BG", 1000, 400, Vector3.zero);
        Text(input, "Label", "", new Vector3(0, 120, -1));
        // The BoxCollider gives the tk2dUITextInput an area that receives touches.
        Child(input, "TextInput", new Vector3(0, 0, -1), typeof(BoxCollider), typeof(tk2dUITextInput));
        Button(input, "OKButton", "OK", input, "OKButtonPressed", new Vector3(-150, -150, -1));
        Button(input, "CancelButton", "Cancel", input, "CancelButtonPressed", new Vector3(150, -150, -1));

        GameObject slider = Prefab("MenuSlider", typeof(BoxCollider), typeof(tk2dUIScrollbar));
        // The scrollbar reports changes as "ValueChanged" to the slider object itself.
        Scrollbar(slider.GetComponent<tk2dUIScrollbar>(), slider, "ValueChanged");
        Sliced(slider, "BG", 600, 100, Vector3.zero);
        // The caption sits left of centre at x = -150 and the value text right of centre at x =
        // +200, both inside the 600-wide background.
        Text(slider, "Text", "", new Vector3(-150, 0, -1));
        Text(slider, "TextValue", "", new Vector3(200, 0, -1));

        GameObject camera = Prefab("MenuCamera", typeof(Camera), typeof(tk2dCamera));
        GameObject gameInfo = Prefab("GameInfo");
        // Gives this prefab the same bundleVersion as the live GameInfo.
        GameInfoOn(gameInfo);

        // Positions must follow PrefabManager.e_Prefab: menu button 0, camera 1, slider 2, info 3,
        // progress 4, input 5, yes/no 6, GameInfo 7. Reordering these breaks every lookup by that
        // enum, and moving the menu button also changes what Common's cache test checks.
        return new[] { MenuButtonPrefab().transform, camera.transform, slider.transform, info.transform,
            progress.transform, input.transform, yesNo.transform, gameInfo.transform };
    }

    // A GUIItem prefab: the panel, its background "BG" and its text "TextMesh" (GUIItem.Awake finds them).
    static GameObject Panel(string name, Type item)
    {
        GameObject panel = Prefab(name, item);
        // Every panel is centred on the native screen at z = -30, in front of the score cards at
        // -20 and the menus at -10.
        panel.transform.position = new Vector3(Width / 2, Height / 2, -30);
        Sliced(panel, "BG", 1000, 400, Vector3.zero);
        Text(panel, "TextMesh", "", new Vector3(0, 150, -1));
        return panel;
    }

    // MenuItemBase.Init needs a BoxCollider, children "BG" and "Text"; MenuButton.Create adds the MenuButton.
    static GameObject MenuButtonPrefab()
    {
        GameObject button = Prefab("MenuButton", typeof(BoxCollider), typeof(tk2dUIItem));
        // The 600 x 100 background matches m_buttonWidth and m_buttonHeight set in MenuOn.
        Sliced(button, "BG", 600, 100, Vector3.zero);
        Text(button, "Text", "", new Vector3(0, 0, -1));
        return button;
    }

    // ---- score cards ----

    // ScoreCard.Start's children; the sheet starts hidden and its Close button calls CloseScoreSheet.
    static void ScoreCardOn(GameObject card)
    {
        // The row prefab's three columns sit at x = -300, 0 and 300, the same as the headers
        // below, so copied rows line up under them.
        GameObject row = Prefab("ScoreDataRow");
        Text(row, "Name", "", new Vector3(-300, 0, 0));
        Text(row, "Class", "", new Vector3(0, 0, 0));
        Text(row, "Displacement", "", new Vector3(300, 0, 0));
        Set(card.GetComponent<ScoreCard>(), "m_dataRowObj", row);

        card.transform.position = new Vector3(Width / 2, Height / 2, -20);
        GameObject sheet = Child(card, "ScoreSheet", Vector3.zero);
        Sliced(sheet, "BG", 900, 600, Vector3.zero);
        // The children sit at y = 270 (top bar), 220 (headers), 180 (list), -220 (totals) and -270
        // (close), all inside the sheet's 600-high background, which spans -300 to 300.
        GameObject area = Child(sheet, "ScrollableArea", new Vector3(0, 180, -1), typeof(tk2dUIScrollableArea));
        // Rows added to the list go under "Content", the scroll area's container.
        area.GetComponent<tk2dUIScrollableArea>().contentContainer = Child(area, "Content", Vector3.zero);
        GameObject headers = Child(sheet, "ColumnHeaders", new Vector3(0, 220, -1));
        Text(headers, "Name", "Name", new Vector3(-300, 0, 0));
        Text(headers, "Class", "Class", new Vector3(0, 0, 0));
        Text(headers, "Displacement", "Displacement", new Vector3(300, 0, 0));
        Text(Child(sheet, "TopBar", new Vector3(0, 270, -1)), "Title", "", Vector3.zero);
        GameObject totals = Child(sheet, "Totals", new Vector3(0, -220, -1));
        Text(totals, "ShipCount", "", new Vector3(-300, 0, 0));
        Text(totals, "Displacement", "", new Vector3(300, 0, 0));
        // The message goes to the card, not the sheet, so the handler lives on the object that
        // stays active while the sheet is hidden.
        Button(sheet, "CloseButton", "Close", card, "CloseScoreSheet", new Vector3(0, -270, -1));
        // Hidden only after every child has been made.
        sheet.SetActive(false);
    }

    // The persistent "HighScores" card with its 1000 pre-made rows (Highscores.GetDataRows finds them by name).
    static void HighScores()
    {
        GameObject go = Go("HighScores", null, typeof(Highscores));
        // At z = -20, like the score card, so dialog panels at -30 draw in front of it.
        go.transform.position = new Vector3(Width / 2, Height / 2, -20);
        GameObject row = Prefab("HighScoreDataRow");
        Text(row, "Index", "", new Vector3(-350, 0, 0));
        Text(row, "Name", "", new Vector3(-150, 0, 0));
        Text(row, "Score", "", new Vector3(300, 0, 0));
        Set(go.GetComponent<Highscores>(), "m_dataRowObj", row);

        GameObject card = Child(go, "HighScoreCard", Vector3.zero);
        Sliced(card, "BG", 900, 700, Vector3.zero);
        // The scroll area lies two levels down, card then "HighScoreList", and starts 250 above
        // the card's centre.
        GameObject area = Child(Child(card, "HighScoreList", new Vector3(0, 0, -1)), "ScrollableArea", new Vector3(0, 250, 0),
            typeof(tk2dUIScrollableArea));
        GameObject scores = Child(area, "Scores", Vector3.zero);
        area.GetComponent<tk2dUIScrollableArea>().contentContainer = scores;
        // 50 units per row times 1000 rows: 50000.
        area.GetComponent<tk2dUIScrollableArea>().ContentLength = 50 * 1000;
        Child(scores, "RowHighlight", Vector3.zero);
        for (int i = 0; i < 1000; i++)
        {
            // Row i sits at y = -50 * i, so the last row, 999, is at -49950, just inside the 50000
            // content length. Example: the fourth row is named "HighScoreDataRow(Clone) 3" and
            // shows "4:".
            GameObject r = Child(scores, "HighScoreDataRow(Clone) " + i, new Vector3(0, -50 * i, 0));
            Text(r, "Index", (i + 1) + ":", new Vector3(-350, 0, 0));
            Text(r, "Name", "", new Vector3(-150, 0, 0));
            Text(r, "Score", "", new Vector3(300, 0, 0));
        }
        GameObject top = Child(card, "TopBar", new Vector3(0, 320, -1));
        Text(Child(top, "TitleBar", Vector3.zero), "Title", "", Vector3.zero);
        GameObject difficulty = Child(top, "DifficultyButtons", new Vector3(0, -50, 0));
        // Each button's message is its name plus "ButtonPressed", e.g. "SimButtonPressed". The x
        // positions work out to -300, -100, 100 and 300, and the buttons are named "0" to "3" by
        // index.
        string[] names = { "Easy", "Medium", "Hard", "Sim" };
        for (int i = 0; i < names.Length; i++)
            Button(difficulty, i.ToString(), names[i], go, names[i] + "ButtonPressed", new Vector3(-300 + 200 * i, 0, 0))
                .AddComponent<tk2dSlicedSprite>();   // tinted by SetDifficultyButtons
        GameObject buttons = Child(card, "Buttons", new Vector3(0, -320, -1));
        // Back and Next sit at x = -300 and +300 with Close between them. All three send to the
        // "HighScores" root, and Close calls "Hide".
        Button(buttons, "BackButton", "Back", go, "BackButtonPressed", new Vector3(-300, 0, 0));
        Button(buttons, "NextButton", "Next", go, "NextButtonPressed", new Vector3(300, 0, 0));
        Button(buttons, "CloseButton", "Close", go, "Hide", Vector3.zero);
    }

    // Menu's Inspector fields (a menu root at the GUI's origin, its offset and button size).
    public static void MenuOn(Menu menu)
    {
        // The root is named after the menu, e.g. "MenuWrapperRoot" for "MenuWrapper".
        Set(menu, "m_menuRootObj", Go(menu.name + "Root"));
        Set(menu, "m_menuOffset", Vector2.zero);
        // Kept equal to the 600 x 100 background of MenuButtonPrefab.
        Set(menu, "m_buttonWidth", 600);
        Set(menu, "m_buttonHeight", 100);
    }

    // ---- the title menu ----

    static void Wrapper()
    {
        // Common runs first, so the persistent objects, prefabs and GUI camera exist before the
        // menus are made.
        Common();
        // Continue Patrol loads the saved convoys, whose counts are per ship type of "ShipDatabase".
        CombatLevels.ShipDatabase(CombatLevels.ShellPrefab());
        // MenuOn gives the wrapper menu its root and button size.
        MenuOn(Go("MenuWrapper", null, typeof(MenuWrapper)).GetComponent<MenuWrapper>());

        GameObject menu = Go("ChallengeMenu", null, typeof(ChallengeMenu));
        // At z = -10 the challenge menu lies behind the score cards (-20) and the dialogs (-30) as
        // the GUI camera sees them.
        menu.transform.position = new Vector3(Width / 2, Height / 2, -10);
        GameObject ui = Child(menu, "UI", Vector3.zero);
        Sliced(ui, "BG", 900, 700, Vector3.zero);
        GameObject text = Child(ui, "Text", new Vector3(0, 0, -1));
        Text(text, "TitleText", "", new Vector3(0, 300, 0));
        Text(text, "TypeText", "", new Vector3(0, 250, 0));
        Text(text, "DescriptionText", "", new Vector3(0, -80, 0));
        // The challenge image is drawn by this SpriteRenderer, and each Challenge supplies a blank
        // sprite for it.
        Child(ui, "Image", new Vector3(0, 100, -1), typeof(SpriteRenderer));
        GameObject buttons = Child(ui, "Buttons", new Vector3(0, -300, -1));
        Button(buttons, "BackButton", "Back", menu, "PreviousChallenge", new Vector3(-300, 0, 0));
        Button(buttons, "PlayButton", "Play", menu, "ShowDifficulty", new Vector3(0, 0, 0));
        Button(buttons, "NextButton", "Next", menu, "NextChallenge", new Vector3(300, 0, 0));
        Button(buttons, "ExitButton", "Exit", menu, "Exit", new Vector3(0, -60, 0));
        // The difficulty chooser sits at local z = -5, in front of the UI's buttons at -1, so it
        // covers them while shown.
        GameObject difficulty = Child(ui, "Difficulty", new Vector3(0, 0, -5));
        Sliced(difficulty, "BG", 700, 500, Vector3.zero);
        // Two columns: difficulty buttons at x = -150 and best times at +150. Row i is at y = 150
        // - 100 * i, giving 150, 50, -50 and -150.
        GameObject levels = Child(difficulty, "Buttons", new Vector3(-150, 0, -1));
        GameObject times = Child(difficulty, "BestTimes", new Vector3(150, 0, -1));
        string[] names = { "Easy", "Medium", "Hard", "Sim" };
        for (int i = 0; i < names.Length; i++)
        {
            // The message name is built from the difficulty, e.g. "PlayChallengeHardClicked" for i
            // = 2.
            Button(levels, i.ToString(), names[i], menu, "PlayChallenge" + names[i] + "Clicked", new Vector3(0, 150 - 100 * i, 0));
            // Each time text is named by its index, "0" to "3", the same as the button on its row.
            Text(times, i.ToString(), "", new Vector3(0, 150 - 100 * i, 0));
        }
        Button(difficulty, "CancelButton", "Cancel", menu, "CancelPlay", new Vector3(0, -250, -1));

        // The array is in challenge order 1, 2, 3, and each entry's numbers go straight into that
        // Challenge's fields.
        Set(menu.GetComponent<ChallengeMenu>(), "m_challenges", new[] {
            Challenge(menu, 1, "Convoy Ambush", "Attack",
                "A lightly escorted convoy crosses your path at noon.\nSink every ship, escorts too.",
                Lighting.e_TimeOfDay.Daytime, Lighting.e_LightRig.Clear, -1, -1, -1, false),
            Challenge(menu, 2, "Night Raid", "Stealth attack",
                "Slip past the escorts in the dark with six torpedoes\nand no deck gun ammunition.",
                Lighting.e_TimeOfDay.Night, Lighting.e_LightRig.Hazy, 6, 0, 2, true),
            Challenge(menu, 3, "Running the Gauntlet", "Survival",
                "Destroyers hunt you at sunset.\nSink the convoy before they sink you.",
                Lighting.e_TimeOfDay.Sunset, Lighting.e_LightRig.Overcast, 10, 50, 5, true),
        });
    }

    static Challenge Challenge(GameObject menu, int index, string name, string type, string description,
        Lighting.e_TimeOfDay timeOfDay, Lighting.e_LightRig rig, int torpedoes, int shells, int decoys, bool submerged)
    {
        // Each challenge is a child of the menu named "Challenge" plus its index, e.g.
        // "Challenge2".
        Challenge c = Child(menu, "Challenge" + index, Vector3.zero, typeof(Challenge)).GetComponent<Challenge>();
        c.index = index;
        c.name = name;
        c.type = type;
        c.description = description;
        // The sprite is keyed by the same "Challenge" plus index name.
        c.image = BlankSprite("Challenge" + index);
        c.timeOfDay = timeOfDay;
        c.lightRig = rig;
        c.torpedoCount = torpedoes;
        c.shellCount = shells;
        c.decoyCount = decoys;
        c.startSubmerged = submerged;
        return c;
    }

    // ---- the patrol map ----

    static void Patrol()
    {
        Common();

        GameObject map = Go("MapCamera", null, typeof(Camera));
        map.transform.position = new Vector3(0, 0, -10);
        map.GetComponent<Camera>().orthographic = true;
        // orthographicSize 300 shows 600 world units of the map from top to bottom.
        map.GetComponent<Camera>().orthographicSize = 300;
        Go("Sun", null, typeof(Light)).GetComponent<Light>().type = LightType.Directional;
        BoxCollider bounds = Go("PatrolBounds", null, typeof(BoxCollider)).GetComponent<BoxCollider>();
        // Centred at the origin, the trigger box spans x -800 to 800 and y -500 to 500.
        bounds.size = new Vector3(1600, 1000, 10);
        bounds.isTrigger = true;

        GameObject points = Go("ResupplyPoints");
        for (int i = 0; i < 16; i++)
            Child(points, "Point" + i, new Vector3(-500 + 330 * (i % 4), -330 + 220 * (i / 4), 0));
        Go("InitialDestination").transform.position = new Vector3(-400, -150, 0);
        GameObject home = Go("HomeBaseMarker");
        // The sub starts at (-560, -270), which is 40 right of and 30 above home, so 50 units
        // away.
        home.transform.position = new Vector3(-600, -300, 0);
        // Gives the home marker a 15-radius trigger area.
        Sphere(Child(home, "HomeBaseMarkerSphere", Vector3.zero), 15);
        Text(home, "Label", "Home Base", new Vector3(0, -25, 0));
        Go("DestinationMarker", null, typeof(MeshRenderer));

        GameObject sub = Go("PatrolSubIcon", null, typeof(CharacterController), typeof(PatrolSubIcon));
        sub.transform.position = new Vector3(-560, -270, 0);
        // A 5-unit radius for the sub's CharacterController.
        sub.GetComponent<CharacterController>().radius = 5;
        Child(sub, "FuelRangeDisc", Vector3.zero, typeof(MeshFilter), typeof(MeshRenderer), typeof(DiscGenerator));

        // A child of the map camera at local z = 5, so the clouds follow the camera and stay 5
        // units in front of it.
        GameObject clouds = Go("PatrolClouds", map.transform, typeof(MeshRenderer), typeof(PatrolClouds));
        clouds.transform.localPosition = new Vector3(0, 0, 5);
        clouds.GetComponent<Renderer>().material = Mat(Color.white);
        PatrolClouds pc = clouds.GetComponent<PatrolClouds>();
        pc.m_opacity = new Vector2(0, 0.3f);
        pc.m_xOffset = 100;
        pc.m_shiftXOffset = 0;

        // The header and buttons in GUI pixels (tagged "GUI": a press there does not move the sub), in front of the
        // map's bounds box, so the GUI camera's hit test meets a button first.
        GameObject gui = Go("GUI");
        gui.transform.position = new Vector3(0, 0, -10);
        // The header runs along y = 768 - 40 = 728, near the top of the GUI.
        GameObject header = Child(gui, "Header", new Vector3(0, Height - 40, -1));
        Text(header, "TimeText", "", new Vector3(100, 0, 0));
        // Each shadow is offset by (+2, -2) and placed 1 unit further back than its text, so the
        // text draws over it.
        Text(header, "FuelTextShadow", "", new Vector3(402, -2, 1));
        Text(header, "FuelText", "", new Vector3(400, 0, 0));
        Text(header, "FuelPercentShadow", "", new Vector3(552, -2, 1));
        Text(header, "FuelPercent", "", new Vector3(550, 0, 0));
        Sliced(header, "FuelBar", 300, 20, new Vector3(800, 0, 0));
        GameObject patrol = Go("GUIPatrol", null, typeof(GUIPatrol));
        // The ammo bar sits at the bottom centre (512, 30), and the menu toggle near the top right
        // at (944, 678).
        GameObject ammo = Button(gui, "AmmoBar", "", patrol, "AmmoBarPressed", new Vector3(Width / 2, 30, -1));
        Text(ammo, "AmmoText", "", new Vector3(0, 0, -1));
        GameObject toggle = Button(gui, "ToggleMenu", "Menu", patrol, "MenuButtonPressed", new Vector3(Width - 80, Height - 90, -1));
        // Unity accepts only tags defined in the project, so "GUI" must exist there.
        ammo.tag = toggle.tag = "GUI";

        // The prefabs GUIPatrol copies.
        GameObject resupply = Prefab("ResupplyMarker", typeof(MeshRenderer));
        // A 10-radius trigger on each resupply marker.
        Sphere(Child(resupply, "ResupplyMarkerSphere", Vector3.zero), 10);
        GameObject spot = Prefab("ConvoySpotMarker", typeof(ConvoySpotMarker));
        // The convoy disc uses half-transparent red.
        Child(spot, "Disc", Vector3.zero, typeof(MeshRenderer)).GetComponent<Renderer>().material = Mat(new Color(1, 0, 0, 0.5f));
        Text(spot, "Label", "Convoy reported", new Vector3(0, -45, 0));
        // The convoy spot's 40-radius trigger is the largest of the map's marker areas.
        Sphere(Child(spot, "ConvoySpotArea", Vector3.zero), 40);
        // GUIPatrol receives both marker prefabs through these fields.
        Set(patrol.GetComponent<GUIPatrol>(), "m_resupplyMarker", resupply);
        Set(patrol.GetComponent<GUIPatrol>(), "m_ConvoySpotMarker", spot);

        // The map counts and scores ships by the battles' ship list, so it has the same "ShipDatabase".
        CombatLevels.ShipDatabase(CombatLevels.ShellPrefab());
        MenuPatrol menu = Go("MenuPatrol", null, typeof(MenuPatrol)).GetComponent<MenuPatrol>();
        // MenuOn gives the patrol menu its root "MenuPatrolRoot" and the button size shared with
        // the title menu.
        MenuOn(menu);
        menu.m_reactivateObjects = new List<GameObject>();   // a serialized list is never null
        // "Patrol" itself is not part of the scene: it is persistent, made by Patrol.Instance or kept from the menu.
    }

    static void Sphere(GameObject go, float radius)
    {
        // A trigger, so the marker has a hit area but does not block the sub's
        // CharacterController.
        SphereCollider sphere = go.AddComponent<SphereCollider>();
        sphere.radius = radius;
        sphere.isTrigger = true;
    }
}
