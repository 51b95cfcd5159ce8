/*
 * Keeps game-wide and per-convoy combat statistics in one persistent object, saves and loads them
 * through ES2, shows them as a colored text summary, and posts them to an online stats service.
 * Game-wide fields and the list of ConvoyStats live on the single instance. The static methods
 * update the newest convoy, which is the last entry in that list. A game runs Start, then
 * AddConvoy and EndConvoy once per convoy with ship and shot counts added in between, then Stop.
 * Stop uploads the game and its convoys, and the returned game ID is later attached to any high
 * score post.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameStats : MonoBehaviour
{
  /// <summary>
  /// Counters for one convoy encounter. The two arrays hold one slot per ship type, indexed by
  /// ShipDatabase type index and sized when the object is built.
  /// </summary>
  public class ConvoyStats
  {
    /// <summary>
    /// Matches convoyCount at creation, so it starts at 1, and it names the save key "ConvoyStats_"
    /// + index.
    /// </summary>
    public int index;
    public int torpedoesFired;
    public int torpedoesHit;
    public int spreadsFired;
    public int shellsFired;
    public int shellsHit;
    public int decoysFired;
    public int subPinged;
    public int decoyPinged;
    public int enemyShellsFired;
    public int enemyShellsHit;
    public int depthChargesDropped;
    public int depthChargeDamageTaken;
    public int collisionDamageTaken;
    public System.DateTime realStartTime;
    public System.DateTime realEndTime;
    /// <summary>
    /// Patrol progress when the convoy began in patrol mode, otherwise 0.
    /// </summary>
    public float gameStartTime;
    public float gameDuration;
    public GameSettings.e_MissionEndState endState;
    public int[] shipTypesEncountered = new int[ShipDatabase.ShipTypeCount];
    public int[] shipTypesSunk = new int[ShipDatabase.ShipTypeCount];
  }

  public System.DateTime startTime;
  public System.DateTime endTime;
  public int resupplies;


  public int convoyCount;
  /// <summary>
  /// Builds the list and a first convoy on demand, so callers never get null. It returns the last
  /// element because AddConvoy appends, which makes the newest convoy the current one.
  /// </summary>
  public static ConvoyStats currentConvoy { get { if (Instance.Convoys == null) { Instance.Convoys = new List<ConvoyStats>(); } if (Instance.Convoys.Count == 0) { AddConvoy(); } return Instance.Convoys[Instance.Convoys.Count - 1]; } }
  public List<ConvoyStats> Convoys;
  /// <summary>
  /// Set by PostGame from the server reply. It stays 0 when offline or when the reply is not a
  /// number, and SaveNetworkHighScore sends it as gameid.
  /// </summary>
  int m_gameID = 0;
  public int m_rank = 0;

  static GameStats instance;
  public static GameStats Instance
  {
    get
    {
      // Looks for an object named "GameStats" first so a scene-placed copy is reused. Otherwise it
      // creates one, and Awake then keeps it across scene loads.
      if (instance == null)
      {
        // attempt to find existing instance
        GameObject find_obj = GameObject.Find("GameStats");
        if (find_obj)
          instance = find_obj.GetComponent<GameStats>();
        // if still no instance, create one
        if (instance == null)
          instance = new GameObject("GameStats").AddComponent<GameStats>();
      }
      return instance;
    }
  }

  public void OnApplicationQuit()
  {
    // Clears the static reference so a later access during shutdown does not return the torn-down
    // component.
    instance = null;
  }

  public void SaveConvoy(ConvoyStats convoy)
  {
    Debug.Log("Saving Convoy #" + convoy.index);
    try
    {
      // Fields are written in a fixed order with no names, so Load must read them in exactly this
      // order. Any field added here must be added there at the same position.
      using (ES2Writer writer = ES2Writer.Create("ConvoyStats_" + convoy.index, GameSettings.Instance.m_ES2Settings))
      {
        writer.Write(convoy.index);
        writer.Write(convoy.torpedoesFired);
        writer.Write(convoy.torpedoesHit);
        writer.Write(convoy.spreadsFired);
        writer.Write(convoy.shellsFired);
        writer.Write(convoy.shellsHit);
        writer.Write(convoy.decoysFired);
        writer.Write(convoy.subPinged);
        writer.Write(convoy.decoyPinged);
        writer.Write(convoy.enemyShellsFired);
        writer.Write(convoy.enemyShellsHit);
        writer.Write(convoy.depthChargesDropped);
        writer.Write(convoy.depthChargeDamageTaken);
        writer.Write(convoy.collisionDamageTaken);
        // Dates are stored as strings and parsed back with TryParse, so a string that fails to
        // parse loads as the default DateTime.
        writer.Write(convoy.realStartTime.ToString());
        writer.Write(convoy.realEndTime.ToString());
        writer.Write(convoy.gameStartTime);
        writer.Write(convoy.gameDuration);
        writer.Write((int)convoy.endState);
        // Sunk is written before encountered, and Load reads them in that same order.
        writer.Write<int>(convoy.shipTypesSunk);
        writer.Write<int>(convoy.shipTypesEncountered);
        writer.Save(false);
      }
    }
    catch (System.Exception ex)
    {
      // Write failures are shown to the player and not rethrown.
      ErrorHandler.ShowWriteErrorMessage(ex.Message);
    }
  }
  
  public void Save()
  {
    if (Convoys == null)
      return;

    // Only game-wide totals go under this key. Each convoy has its own key, written by SaveConvoy.
    using (ES2Writer writer = ES2Writer.Create("gameStatsSave", GameSettings.Instance.m_ES2Settings))
    {
      writer.Write(startTime.ToString());
      writer.Write(resupplies);
      writer.Write(convoyCount);
      writer.Save(false);
    }

    // Only an existing convoy is saved: going through currentConvoy on an empty list would create one.
    if (Convoys.Count > 0)
      Instance.SaveConvoy(GameStats.currentConvoy);
  }

  public void Load()
  {
    // With no save present, the current in-memory state is kept untouched.
    if (ES2.Exists("gameStatsSave") == false)
      return;

    using (ES2Reader reader = ES2Reader.Create("gameStatsSave", GameSettings.Instance.m_ES2Settings))
    {
      System.DateTime.TryParse(reader.Read<string>(), out startTime);
      resupplies = reader.Read<int>();
      convoyCount = reader.Read<int>();
      // Replaces any convoys in memory. Each one is then rebuilt from its own key.
      Convoys = new List<ConvoyStats>();
    }

    // Indexes run from 1 to convoyCount because AddConvoy increments the count before assigning
    // the index.
    for (int ConvoyIndex = 1; ConvoyIndex <= convoyCount; ConvoyIndex++)
    {
      Debug.Log("Loading Convoy #" + ConvoyIndex);
      string tag = "ConvoyStats_" + ConvoyIndex;
      if (ES2.Exists(tag) == false)
      {
        Debug.LogError("Patrol.Load error: Could not find convoy #" + ConvoyIndex);
        // A missing convoy is logged and skipped, so Convoys can end up shorter than convoyCount.
        continue;
      }

      using (ES2Reader reader = ES2Reader.Create(tag, GameSettings.Instance.m_ES2Settings))
      {
        ConvoyStats convoy = new ConvoyStats();
        convoy.index = reader.Read<int>();
        convoy.torpedoesFired = reader.Read<int>();
        convoy.torpedoesHit = reader.Read<int>();
        convoy.spreadsFired = reader.Read<int>();
        convoy.shellsFired = reader.Read<int>();
        convoy.shellsHit = reader.Read<int>();
        convoy.decoysFired = reader.Read<int>();
        convoy.subPinged = reader.Read<int>();
        convoy.decoyPinged = reader.Read<int>();
        convoy.enemyShellsFired = reader.Read<int>();
        convoy.enemyShellsHit = reader.Read<int>();
        convoy.depthChargesDropped = reader.Read<int>();
        convoy.depthChargeDamageTaken = reader.Read<int>();
        convoy.collisionDamageTaken = reader.Read<int>();
        System.DateTime.TryParse(reader.Read<string>(), out convoy.realStartTime);
        System.DateTime.TryParse(reader.Read<string>(), out convoy.realEndTime);
        convoy.gameStartTime = reader.Read<float>();
        convoy.gameDuration = reader.Read<float>();
        convoy.endState = (GameSettings.e_MissionEndState)reader.Read<int>();
        convoy.shipTypesSunk     = reader.ReadArray<int>();
        convoy.shipTypesEncountered = reader.ReadArray<int>();
        Convoys.Add(convoy);
      }
    }

  }

  /// <summary>
  /// Key is tinted yellow and value white. Passing false ends the row with three spaces, so the
  /// next row continues on the same line, as with "Patrol days" followed by "tonnage sunk".
  /// </summary>
  public static string GetStatsRow(string key, string value, bool includeNewLine)
  {
    string msg = Colors.ColorToHex(Color.yellow) + key + ": ";
    msg += Colors.ColorToHex(Color.white) + value;
    if (includeNewLine)
      msg += "\n";
    else
      msg += "   ";
    return msg;
  }
  string GetStatsRow(string key, string value)
  {
    return GetStatsRow(key, value, true);
  }

  /// <summary>
  /// Returns a rounded share in brackets. For example, 3 and 4 give 75, shown as " (75%)". A zero
  /// divisor gives an empty string, so no percentage is shown.
  /// </summary>
  string getPercentageString(int val1, int val2)
  {
    if (val2 == 0)
      return string.Empty;
    
    float percentage = ((float)val1 / val2) * 100f;
    return " (" + Mathf.RoundToInt(percentage) + "%)";
  }

  /// <summary>
  /// Sums every convoy into totals, builds the summary text, then yields until the info box display
  /// coroutine finishes.
  /// </summary>
  public IEnumerator DisplayStats()
  {
    Patrol.UpdateScoreCard();

    string msg = string.Empty;
    int tonnageSunk = 0;

    int torpedoesFired = 0;
    int spreadsFired = 0;
    int torpedoesHit = 0;
    int shellsFired = 0;
    int shellsHit = 0;
    int decoysFired = 0;
    int enemyShellsFired = 0;
    int enemyShellsHit = 0;
    int depthChargesDropped = 0;
    int depthChargeDamageTaken = 0;
    int subPinged = 0;
    int decoyPinged = 0;
    int collisionDamageTaken = 0;

    int shipsEncountered = 0;
    int shipsSunk = 0;
    int escortsEncountered = 0;
    int escortsSunk = 0;
    int transportsEncountered = 0;
    int transportsSunk = 0;

    // Make sure Convoys have been loaded
    if (Convoys.Count < convoyCount)
      Load();

    int typeIndex;
    foreach (ConvoyStats convoy in Convoys)
    {
      torpedoesFired += convoy.torpedoesFired;
      spreadsFired += convoy.spreadsFired;
      torpedoesHit += convoy.torpedoesHit;
      shellsFired += convoy.shellsFired;
      shellsHit += convoy.shellsHit;
      decoysFired += convoy.decoysFired;
      enemyShellsFired += convoy.enemyShellsFired;
      enemyShellsHit += convoy.enemyShellsHit;
      depthChargesDropped += convoy.depthChargesDropped;
      depthChargeDamageTaken += convoy.depthChargeDamageTaken;
      subPinged += convoy.subPinged;
      decoyPinged += convoy.decoyPinged;
      collisionDamageTaken += convoy.collisionDamageTaken;

      // Calculate Tonnage Sunk and number of ships sunk
      for (typeIndex = 0; typeIndex < ShipDatabase.ShipTypeCount; ++typeIndex)
      {
        ShipInfo shipInfo = ShipDatabase.GetShipInfo(typeIndex);

        int encounteredCount = convoy.shipTypesEncountered[typeIndex];
        int sunkCount        = convoy.shipTypesSunk[typeIndex];
        shipsEncountered += encounteredCount;
        shipsSunk        += sunkCount;
        // Any role other than Escort is counted as a transport.
        if (shipInfo.Role == ShipInfo.RoleType.Escort)
        {
          escortsEncountered += encounteredCount;
          escortsSunk        += sunkCount;
        }
        else
        {
          transportsEncountered += encounteredCount;
          transportsSunk        += sunkCount;
        }

        // Tonnage is count times displacement. For example, 2 ships of displacement 5000 add
        // 10,000.
        tonnageSunk += sunkCount * shipInfo.Displacement;
      }
    }

    msg += Colors.ColorToHex(Color.cyan) + "Game Statistics:\n";
    // Wall-clock time between Start and Stop. Only its hours, minutes and seconds fields are
    // shown.
    System.TimeSpan span = endTime - startTime;

    // Patrol progress is taken as minutes, and only whole days are shown. For example, 2880 shows
    // as 2.
    System.TimeSpan gameSpan = System.TimeSpan.FromMinutes(Patrol.Instance.m_progress);
    msg += GetStatsRow("Patrol days", gameSpan.Days.ToString(), false);
    msg += GetStatsRow("tonnage sunk",     tonnageSunk.ToString("N0"));
    msg += GetStatsRow("play time",        span.Hours.ToString("D2") + ":" + span.Minutes.ToString("D2") + ":" + span.Seconds.ToString("D2"));
    msg += GetStatsRow("resupplies", resupplies.ToString(), false);

    msg += GetStatsRow("convoys encountered", Convoys.Count.ToString());
    msg += GetStatsRow("ships sunk/encountered", shipsSunk.ToString() + "/" + shipsEncountered.ToString() + getPercentageString(shipsSunk, shipsEncountered));
    msg += GetStatsRow("escorts", escortsSunk.ToString() + "/" + escortsEncountered.ToString() + getPercentageString(escortsSunk, escortsEncountered), false);
    msg += GetStatsRow("transports", transportsSunk.ToString() + "/" + transportsEncountered.ToString() + getPercentageString(transportsSunk, transportsEncountered));

    msg += Colors.ColorToHex(Color.cyan) + "\nyour actions:\n";
    msg += GetStatsRow("torpedoes hit/fired",   torpedoesHit.ToString() + "/" + torpedoesFired.ToString() + getPercentageString(torpedoesHit, torpedoesFired));
    msg += GetStatsRow("shells hit/fired",      shellsHit.ToString() + "/" + shellsFired.ToString() + getPercentageString(shellsHit, shellsFired));
    msg += GetStatsRow("torpedoes spreads fired", spreadsFired.ToString(), false);
    msg += GetStatsRow("decoys launched",       decoysFired.ToString());

    msg += Colors.ColorToHex(Color.cyan) + "\nenemy actions:\n";
    msg += GetStatsRow("enemy shells hit/fired", enemyShellsHit.ToString() + "/" + enemyShellsFired.ToString() + getPercentageString(enemyShellsHit, enemyShellsFired));
    msg += GetStatsRow("depth charges dropped",  depthChargesDropped.ToString());
    msg += GetStatsRow("depth charge damage",    depthChargeDamageTaken.ToString());
    msg += GetStatsRow("collision damage",       collisionDamageTaken.ToString());

    yield return StartCoroutine(GUIInfoBox.Instance.Display(msg, 1f));
  }

  /// <summary>
  /// Does nothing until the list exists, either from Start or from the currentConvoy getter. For
  /// example, the third call after Start gives convoyCount 3 and index 3.
  /// </summary>
  public static void AddConvoy()
  {
    if (Instance.Convoys == null)
      return;

    Instance.convoyCount++;
    Instance.Convoys.Add(new ConvoyStats());
    // The new entry is the last in the list, so currentConvoy now returns it.
    currentConvoy.index = Instance.convoyCount;
    currentConvoy.realStartTime = System.DateTime.Now;
    if (GameSettings.PatrolMode())
      currentConvoy.gameStartTime = Patrol.Instance.m_progress;
    else
      currentConvoy.gameStartTime = 0f;
  }

  /// <summary>
  /// Writes the end data into whichever convoy is last in the list, so it belongs after the
  /// matching AddConvoy.
  /// </summary>
  public static void EndConvoy()
  {
    currentConvoy.realEndTime = System.DateTime.Now;
    currentConvoy.gameDuration = Convoy.Instance.m_encounterTime;
    currentConvoy.endState = GameSettings.Instance.m_endState;
  }

  public static void AddShipSunk(ShipInfo shipInfo)
  {
    // The type index selects the array slot. The arrays have ShipTypeCount slots.
    int shipTypeIndex = ShipDatabase.GetIndexOfType(shipInfo.Type);
    currentConvoy.shipTypesSunk[shipTypeIndex]++;
  }

  public static void AddShipEncountered(ShipInfo shipInfo)
  {
    currentConvoy.shipTypesEncountered[ShipDatabase.GetIndexOfType(shipInfo.Type)]++;
  }

  void Awake()
  {
    DontDestroyOnLoad(this);
  }

  /// <summary>
  /// Static method named Start. It resets the game's start time, the convoy list and counts, and the
  /// resupplies. It is called directly and is not Unity's per-instance Start message.
  /// </summary>
  public static void Start()
  {
    Instance.startTime = System.DateTime.Now;
    Instance.Convoys = new List<ConvoyStats>();
    Instance.convoyCount = 0;
    Instance.resupplies = 0;
  }

  /// <summary>
  /// endTime must be set before PostGame runs, because it is sent in the upload.
  /// </summary>
  public static void Stop()
  {
    Instance.endTime = System.DateTime.Now;
    Instance.StartCoroutine(Instance.PostGame());
  }

  IEnumerator PostGame()
  {
    // Reset first so a failed or offline post leaves 0. The convoy upload and the high score rank
    // both treat 0 as having no game.
    m_gameID = 0;
    yield return StartCoroutine(Database.Instance.CheckNetworkConnection());
    if (Database.Instance.m_connected != true)
      yield break;

    {
      // One request for the game record, then one request per convoy that references the ID
      // returned by the first.
      string post_url = Database.GetAddStatsURL();
      post_url += "&mode=game";
      post_url += "&model=" + WWW.EscapeURL(SystemInfo.deviceModel);
      post_url += "&platform=" + Application.platform;
      post_url += "&graphics_hardware=" + WWW.EscapeURL(SystemInfo.graphicsDeviceVendor + " " + SystemInfo.graphicsDeviceName + " " + SystemInfo.graphicsDeviceVersion);
      post_url += "&graphics_ram=" + SystemInfo.graphicsMemorySize;
      post_url += "&system_ram=" + SystemInfo.systemMemorySize;
      post_url += "&resolution=" + Screen.width + "x" + Screen.height;
      // Times are sent in a fixed sortable format and URL-escaped because of the space and colons.
      post_url += "&start_time=" + WWW.EscapeURL(startTime.ToString("yyyy-MM-dd HH:mm:ss"));
      post_url += "&end_time=" + WWW.EscapeURL(endTime.ToString("yyyy-MM-dd HH:mm:ss"));
      float gameendtime;
      if (GameSettings.PatrolMode())
        gameendtime = Patrol.Instance.m_progress;
      else
        gameendtime = Convoy.Instance.m_encounterTime;
      post_url += "&game_end_time=" + gameendtime.ToString();
      post_url += "&version=" + GameInfo.Instance.bundleVersion;
      post_url += "&game_type=" + (int)GameSettings.Instance.m_gameType;
      post_url += "&difficulty=" + (int)GameSettings.Difficulty;
      // Patrol mode reads the end state from Patrol, while other modes use the GameSettings value
      // that EndConvoy also records.
      if (GameSettings.PatrolMode())
        post_url += "&end_state=" + (int)Patrol.Instance.m_endState;
      else
        post_url += "&end_state=" + (int)GameSettings.Instance.m_endState;
      post_url += "&resupplies=" + resupplies;
      WWW hs_post = new WWW(post_url);
      yield return hs_post;
      if (hs_post.error != null)
      {
        Debug.Log("There was an error posting the game: " + hs_post.error);
      }
      else
      {
        // The server reply body is expected to be the new game's numeric ID.
        bool res = int.TryParse(hs_post.text, out m_gameID);
        if (!res)
          Debug.Log("Failed to get gameID: " + hs_post.text);

        else
          Debug.Log("Saved Game stats. Game # " + m_gameID);
      }

      // Convoys are posted only after the game post returned a positive ID.
      if (m_gameID > 0 && Convoys != null)
      {
        foreach (ConvoyStats convoy in Convoys)
        {
          post_url = Database.GetAddStatsURL();
          post_url += "&mode=convoy";
          post_url += "&gameid=" + m_gameID;
          post_url += "&torpedoes_fired=" + convoy.torpedoesFired;
          post_url += "&torpedoes_hit=" + convoy.torpedoesHit;
          post_url += "&spreads_fired=" + convoy.spreadsFired;
          post_url += "&shells_fired=" + convoy.shellsFired;
          post_url += "&shells_hit=" + convoy.shellsHit;
          post_url += "&decoys_fired=" + convoy.decoysFired;
          post_url += "&sub_pinged=" + convoy.subPinged;
          post_url += "&decoy_pinged=" + convoy.decoyPinged;
          post_url += "&enemy_shells_fired=" + convoy.enemyShellsFired;
          post_url += "&enemy_shells_hit=" + convoy.enemyShellsHit;
          post_url += "&depth_charges_dropped=" + convoy.depthChargesDropped;
          post_url += "&depth_charge_damage_taken=" + convoy.depthChargeDamageTaken;
          post_url += "&collision_damage_taken=" + convoy.collisionDamageTaken;
          post_url += "&real_start_time=" + WWW.EscapeURL(convoy.realStartTime.ToString("yyyy-MM-dd HH:mm:ss"));
          post_url += "&real_end_time=" + WWW.EscapeURL(convoy.realEndTime.ToString("yyyy-MM-dd HH:mm:ss"));
          post_url += "&game_start_time=" + convoy.gameStartTime;
          post_url += "&game_duration=" + convoy.gameDuration;
          // Each array is sent as repeated "name[]=" parameters in type-index order, encountered
          // first and then sunk.
          foreach (int count in convoy.shipTypesEncountered)
            post_url += "&ship_types_encountered[]=" + count.ToString();
          foreach (int count in convoy.shipTypesSunk)
            post_url += "&ship_types_sunk[]=" + count.ToString();
          WWW convoy_post = new WWW(post_url);
          yield return convoy_post;
          if (convoy_post.error != null)
            Debug.LogError("Error posting convoy stats: " + convoy_post.error);
        }
      }
    }
  }

  public IEnumerator AskSaveNetworkHighScore(int score, float time)
  {
    // Every step that follows can stop the chain: a no answer, a cancelled name entry or no
    // connection ends it without posting.
    yield return StartCoroutine(GUIYesNoBox.Instance.QueryUser("Would you like to post your score to\nthe Crash Dive leaderboard?", "Menu"));
    if (GUIYesNoBox.Instance.m_response == true)
    {
      // get player's name to associate with score
      string username = GameSettings.LoadUserName();
      // The saved name is offered as the default, and a null response means the player cancelled.
      yield return StartCoroutine(GUITextInput.Instance.GetUserString("Enter your name for high score list:", username));
      if (GUITextInput.Instance.m_response == null)
        yield break;
      username = GUITextInput.Instance.m_response;
      GameSettings.SaveUserName(username);

      yield return StartCoroutine(Database.Instance.CheckNetworkConnection(true));
      if (Database.Instance.m_connected != true)
        yield break;
      
      // Runs before Show so that m_rank holds the new rank when the leaderboard opens.
      yield return StartCoroutine(Instance.SaveNetworkHighScore(username, score, time));

      yield return StartCoroutine(Highscores.Instance.Show(Highscores.e_Mode.Network, GameSettings.Difficulty, GameSettings.Instance.m_gameType, GameSettings.GetGameIndex(), m_rank, m_gameID));
    }
  }

  public IEnumerator SaveNetworkHighScore(string playername, int score, float time)
  {
    string post_url = Database.GetAddStatsURL();
    post_url += "&mode=highscore";
    // Uses the leaderboard version from Database, not the bundle version sent with game stats.
    post_url += "&version=" + Database.leaderboardVersion;
    post_url += "&playername=" + WWW.EscapeURL(playername);
    post_url += "&gameid=" + m_gameID;
    post_url += "&difficulty=" + (int)GameSettings.Difficulty;
    post_url += "&gametype=" + (int)GameSettings.Instance.m_gameType;
    post_url += "&gameindex=" + GameSettings.GetGameIndex();
    post_url += "&score=" + score.ToString();
    post_url += "&time=" + time.ToString();
    WWW hs_post = new WWW(post_url);
    yield return hs_post;
    if (hs_post.error != null)
    {
      Debug.Log("There was an error posting the high score: " + hs_post.error);
    }
    else if (m_gameID > 0)
    {
      bool res = int.TryParse(hs_post.text, out Instance.m_rank);
      if (!res)
        Debug.LogError("SaveNetworkHighScore: Failed to get rank: " + hs_post.text);
      else
        Debug.Log("Saved high score. Rank: " + Instance.m_rank);
    }
  }
}
