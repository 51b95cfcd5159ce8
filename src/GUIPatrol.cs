/*
 * Drives the patrol map screen: each frame it advances the patrol clock in game minutes, spawns
 * convoy reports, starts encounters, warns about fuel, and refreshes the header, lighting and
 * camera. Persistent patrol state lives in Patrol.Instance, which this class reads and writes.
 * Start builds resupply and convoy-report markers from that state. Coroutines handle the modal
 * flows: resupply, sub status, running out of fuel, returning to base, convoy engagement and the
 * end of the patrol. Most flows pause through GameSettings while a dialog is open and unpause
 * afterwards. Some end by loading another level.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GUIPatrol : MonoBehaviour {
      
	private tk2dTextMesh m_timeTextMesh;
	private tk2dTextMesh m_fuelTextMesh;
	private tk2dTextMesh m_fuelPercentMesh;

	private tk2dTextMesh m_fuelTextShadowMesh;
	private tk2dTextMesh m_fuelPercentShadowMesh;
  private tk2dSlicedSprite m_fuelBar;
  private float m_fuelBarWidth;
  
  private Vector2 m_daylightHours = new Vector2(5f, 18f);
  private float m_daylightFadeDuration = 4f;
  private Light m_sunLight;
  private Vector2 m_lightRange = new Vector2(0.4f, 1f);
  public float m_daylightValue;
  public float m_currentLightValue;

  private Vector2 m_zoomRange = new Vector2(50f, 300f);
  private float m_zoomRate = 0.1f;
  private GameObject m_subIcon;
  private GameObject m_mapCamera;
  private bool m_patrolEnded = false;
  private bool m_rangeToBaseWarned = false;

  public Transform m_resupplyPointParent;
  public GameObject m_resupplyMarker;
  private List<GameObject> m_resupplyMarkers;
  private GameObject m_touchedResupplyMarker;
  public Transform m_destinationMarker;
  public GameObject m_ConvoySpotMarker;
  private Transform m_homeBaseMarker;
  private Bounds m_mapBounds;
  private Vector3 m_zoomStartPosition;

  private bool m_convoyEngaged;

  /// <summary>
  /// Cached by the Instance getter and cleared again in OnApplicationQuit.
  /// </summary>
  private static GUIPatrol instance;
  
  /// <summary>
  /// Looks up the object named "GUIPatrol" lazily on first access. If no such object exists, the
  /// getter returns null and tries again on the next access.
  /// </summary>
  public static GUIPatrol Instance {
    get {
      if (instance == null) {
        GameObject instanceObj = GameObject.Find("GUIPatrol");
        if (instanceObj) {
          instance = instanceObj.GetComponent<GUIPatrol>();
        }
      }
      return instance;
    }
  }  

  public void OnApplicationQuit() {
    instance = null;
  }

  /// <summary>
  /// Caches scene objects by name, so every one of these objects must exist or the lookup throws.
  /// </summary>
  void Awake() {    
    m_subIcon = GameObject.Find("PatrolSubIcon");
    m_destinationMarker = GameObject.Find("DestinationMarker").transform;
    m_mapCamera = GameObject.Find("MapCamera");
    m_sunLight = GameObject.Find("Sun").GetComponent<Light>();

    m_timeTextMesh = GameObject.Find("TimeText").GetComponent<tk2dTextMesh>();
		m_fuelTextMesh = GameObject.Find("FuelText").GetComponent<tk2dTextMesh>();
    m_fuelPercentMesh = GameObject.Find("FuelPercent").GetComponent<tk2dTextMesh>();
    m_fuelTextShadowMesh = GameObject.Find("FuelTextShadow").GetComponent<tk2dTextMesh>();
    m_fuelPercentShadowMesh = GameObject.Find("FuelPercentShadow").GetComponent<tk2dTextMesh>();
    m_fuelBar = GameObject.Find("FuelBar").GetComponent<tk2dSlicedSprite>();
    // The bar's full width at 100% fuel; UpdateHeader scales it by the fuel fraction.
    m_fuelBarWidth = m_fuelBar.dimensions.x;
    m_resupplyPointParent = GameObject.Find("ResupplyPoints").transform;

    BoxCollider mapBoundsCollider = GameObject.Find("PatrolBounds").GetComponent<BoxCollider>();
    m_mapBounds = mapBoundsCollider.bounds;
  }

  void Start() {

    // Init runs only while Patrol has no resupply list yet, so a reloaded patrol keeps its state.
    if (Patrol.Instance.m_resupplyPoints == null) {
      Patrol.Instance.Init();
    }

    Time.timeScale = 1.0f;

    // Progress 0 means a fresh patrol. It picks resupply point indices and seeds convoy reports at
    // unused points with time 0, then schedules the next report.
    if (Patrol.Instance.m_progress == 0) {
      Patrol.Instance.m_resupplyPoints = Extensions.GetRandomInts(new Vector2(0, m_resupplyPointParent.childCount), 
                                                                  Patrol.Instance.m_resupplyCount);
      for (int x = 1; x <= Random.Range(2, 4); x++) {
        Patrol.Instance.m_convoyReports.Add(GetUnusedPointIndex());
        Patrol.Instance.m_convoyReportTimes.Add(0);        
      }      
      SetNextConvoySpotTime();        
    }    

    Transform resupplyMarkerFolder = new GameObject("Resupply Markers").transform;
    m_resupplyMarkers = new List<GameObject>();
    foreach(int pntIdx in Patrol.Instance.m_resupplyPoints) {      
      GameObject resupplyMarkerObj = (GameObject) Instantiate(m_resupplyMarker, 
                                                              m_resupplyPointParent.GetChild(pntIdx).transform.position,
                                                              Quaternion.identity);
      // The marker is named after its point index so Resupply can parse the index back with
      // int.Parse.
      resupplyMarkerObj.name = pntIdx.ToString();
      resupplyMarkerObj.transform.parent = resupplyMarkerFolder;
      m_resupplyMarkers.Add(resupplyMarkerObj);
    }

    Transform convoyReportsParent = new GameObject("Convoy Spotted Markers").transform;
    for (int x = 0; x < Patrol.Instance.m_convoyReports.Count; x++) {      
      ConvoySpotMarker.Add(Patrol.Instance.m_convoyReports[x], Patrol.Instance.m_convoyReportTimes[x]);
    }
    
    if (Patrol.Instance.m_progress == 0) {
      PatrolSubIcon.Instance.SetDestination(
          GameObject.Find("InitialDestination").transform.position);
    }
    
    m_homeBaseMarker = GameObject.Find("HomeBaseMarker").transform;
    
    CameraFade.FadeInFromBlack(1f);
    SoundManager.Instance.FadeInSounds(1.5f);
    
    GameSettings.Instance.m_lightRig = Lighting.e_LightRig.Random;
    GameSettings.Instance.m_timeScale = 1f;
    
    // This runs after the initial-destination call, so the sub heads for m_targetDestination.
    PatrolSubIcon.Instance.SetDestination(Patrol.Instance.m_targetDestination);

    UpdateAmmoText();
  }
  
  private void UpdateAmmoText() {
    tk2dTextMesh ammoTextMesh = GameObject.Find("AmmoText").GetComponent<tk2dTextMesh>();
    
    ammoTextMesh.text = "torpedoes: " + Patrol.Instance.m_torpedoes +
                        "        shells: " + Patrol.Instance.m_shells + 
                        "        decoys: " + Patrol.Instance.m_decoys;
  }
  
  /// <summary>
  /// Game time is counted in minutes. If the patrol is complete or a convoy is engaged, the method
  /// returns before the clock advances, so the clock freezes.
  /// </summary>
  void Update() {
    
    if (Patrol.Instance.m_endState == Patrol.PatrolEndState.Complete) {
      return;
    }
    
    if (m_convoyEngaged) {
      return;
    }

    float timeInc = Time.deltaTime * Patrol.m_gameSpeed;
    Patrol.Instance.m_progress += timeInc;
    
    // OutOfFuel starts once; m_patrolEnded stops it from restarting on later frames.
    if (Patrol.Instance.m_fuel <= 0f) {
      if (!m_patrolEnded) {
        m_patrolEnded = true;
        StartCoroutine(OutOfFuel());
      }
      return;
    }

    if (Patrol.Instance.m_progress >= Patrol.Instance.m_nextConvoyReportedTime) {
      int pointIdx = GetUnusedPointIndex();
      ConvoySpotMarker.Add(pointIdx, (int)Patrol.Instance.m_progress);
      Patrol.Instance.m_convoyReports.Add(pointIdx);
      Patrol.Instance.m_convoyReportTimes.Add((int)Patrol.Instance.m_progress);
      SetNextConvoySpotTime();
    }

    // Encounters can only start after the first game day, which is 1440 minutes.
    if ((Patrol.Instance.m_timeToNextEncounter <= 0) && (Patrol.Instance.m_progress > 24*60)) {
      StartCoroutine(ConvoySpotted());
    }

    CheckFuelRangeToBase();

    // m_progress is in minutes; for example, 1500 gives 1 day and 1 hour.
    System.TimeSpan span = System.TimeSpan.FromMinutes(Patrol.Instance.m_progress);

    UpdateHeader(span);
    
    SetLighting(span);

    PositionMapCamera();
  }

  /// <summary>
  /// Picks a random child index used by neither a convoy report nor a resupply point. The reports
  /// are cleared when both lists together reach childCount - 1 entries, and the resupply points
  /// when they alone do, so at least one free index remains and the recursion can end.
  /// </summary>
  public int GetUnusedPointIndex() {
      
    if (Patrol.Instance.m_convoyReports.Count + Patrol.Instance.m_resupplyPoints.Count >= Instance.m_resupplyPointParent.childCount - 1) {
      Patrol.Instance.m_convoyReports.Clear();
      Patrol.Instance.m_convoyReportTimes.Clear();
    }
    
    if (Patrol.Instance.m_resupplyPoints.Count >= Instance.m_resupplyPointParent.childCount - 1) {
      Patrol.Instance.m_resupplyPoints.Clear();
    }
    
    int idx = Random.Range(0, Instance.m_resupplyPointParent.childCount);
    if (Patrol.Instance.m_convoyReports.Contains(idx) || Patrol.Instance.m_resupplyPoints.Contains(idx)) {
      return GetUnusedPointIndex();
    }
    return idx;    
  }

  /// <summary>
  /// Random.Range with ints excludes the upper bound, so the gap is 5 to 9 days. For example,
  /// progress 100 with 5 days gives 100 + 7200 = 7300.
  /// </summary>
  private void SetNextConvoySpotTime() {
    int days = Random.Range(5, 10);
    int nextTime = (int)Patrol.Instance.m_progress + (days * 60 * 24);
    Patrol.Instance.m_nextConvoyReportedTime = nextTime;
  }
  
  /// <summary>
  /// Yields every frame until m_progress, which Update advances, has grown by duration game
  /// minutes. If the clock stops, the wait does not end.
  /// </summary>
  public static IEnumerator WaitForProgress(float duration) {
    float end = Patrol.Instance.m_progress + duration;
    while (Patrol.Instance.m_progress < end) {
      yield return 0;
    }
    yield break;
  }

  /// <summary>
  /// Asks the player to confirm the stop. On yes, it consumes the touched resupply point, refuels
  /// and shows a progress bar while game time runs for the resupply duration in minutes, then
  /// restocks and re-arms the fuel warning.
  /// </summary>
  public IEnumerator Resupply(GameObject resupplyMarker) {
    m_touchedResupplyMarker = resupplyMarker;
    Pause();

    int duration = Patrol.Instance.GetResupplyDuration();
    System.TimeSpan span = System.TimeSpan.FromMinutes(duration);
    yield return StartCoroutine(GUIYesNoBox.Instance.QueryUser("Stop for resupply/repairs?\nIt will take about " + 
                                                               span.TotalHours + " hours."));
    if (GUIYesNoBox.Instance.m_response) {

      // penalize time if the next encounter would come less than 2 hours after the resupply
      if ((Patrol.Instance.m_timeToNextEncounter < (duration + 2*60))) {
        // For example, with a 360-minute resupply, a next encounter 400 minutes away is below 480,
        // so it becomes 520.
        Patrol.Instance.m_timeToNextEncounter += 2*60;
      }

      float startTime = Patrol.Instance.m_progress;
      float endTime = Patrol.Instance.m_progress + duration;

      PatrolSubIcon.StopSub();
        
      // Recovers the point index from the marker name set in Start; removing it prevents the point
      // from being offered again.
      int idx = int.Parse(m_touchedResupplyMarker.name);
      foreach(int pntidx in Patrol.Instance.m_resupplyPoints) {
        if (pntidx == idx) {
          Patrol.Instance.m_resupplyPoints.Remove(pntidx);
          break;
        }
      }

      Destroy(m_touchedResupplyMarker);
      // The waits below depend on Update advancing m_progress, so the game has to be unpaused
      // before them.
      Unpause();

      StartCoroutine(GUIProgressBar.Instance.Display("Resupplying...", "Resupply complete!", 
        () => { return ((Patrol.Instance.m_progress - startTime) / (endTime - startTime));}
      ));
      StartCoroutine(Patrol.Refuel(duration));

      // Each pass waits 12 game hours, then 4 more per destroyed section while showing a repair
      // label, until endTime.
      while (Patrol.Instance.m_progress < endTime) {
        yield return StartCoroutine(WaitForProgress(12*60));
        foreach(SubDamage.e_Location loc in Patrol.Instance.m_subDestroyedLocations) {
          GUIProgressBar.Instance.SetText("Repairing " + loc.ToString() + "...");
          yield return StartCoroutine(WaitForProgress(4*60));
        }
        GUIProgressBar.Instance.SetText("Resupply complete! ");
        yield return 0;
      }

      PatrolSubIcon.StartSub();

      Patrol.Instance.Resupply();

      UpdateAmmoText();

      // Resets the warning flag so CheckFuelRangeToBase can warn again on the next low-fuel run.
      m_rangeToBaseWarned = false;
    }
    Unpause();

    yield return 0;
  }

  public IEnumerator ShowSubStatus() {

	// Inline colour codes embedded in the text mesh string.
	string red = "^cF00F";
  string green = "^c0F0F";
  string white = "^cFFFF";
  string blue = "^c9DFF";

    // display the info box about the sub's status and damage
	string msg = blue + "Your sub's status:\n\n";
	msg += blue + "Model: "  + white + Patrol.Instance.m_subType.ToString() + "\n\n";
	msg += green + "ammo:\n";	
	msg += white + "torpedoes: " + Patrol.Instance.m_torpedoes;
	msg += "     shells: " + Patrol.Instance.m_shells;
	msg += "     decoys: " + Patrol.Instance.m_decoys;
	msg += "\n\n";

	msg += red + "Damaged sections:\n";
	if (Patrol.Instance.m_subDestroyedLocations.Count == 0) {
		msg += green + "none";
	} else {
		msg += white;
		int columnCount = 0;

		// columnCount is incremented before the check, so names 1 to 3 are followed by spacing and
		// the fourth by a newline, giving four names per row.
		for (int idx = 0; idx < Patrol.Instance.m_subDestroyedLocations.Count; idx++) {
			columnCount++;
			SubDamage.e_Location loc = Patrol.Instance.m_subDestroyedLocations[idx];
			msg += StringLib.CamelToSpaces(loc.ToString());
			if (columnCount <= 3) {
				msg += "       ";
			} else {
				columnCount = 0;
				msg += "\n";
			}
		}
		msg += "\n\n";
		msg += red + "These can be repaired at\nthe next resupply rendezvous.";
	}

    yield return StartCoroutine(GUIInfoBox.Instance.Display(msg));
    // Unpauses even though the caller AmmoBarPressed unpauses again afterwards.
    GameSettings.Instance.Unpause();

    yield return 0;
  }
  
  public void MenuButtonPressed() {
    MenuPatrol.Instance.ShowMenu();
    // If a yes/no box is open, it is hidden and stored in MenuPatrol's m_reactivateObjects list.
    GameObject yesNoBoxObj = GameObject.Find("MenuYesNoBox(Clone)");
    if (yesNoBoxObj) {
      MenuPatrol.Instance.m_reactivateObjects = new List<GameObject>();
      MenuPatrol.Instance.m_reactivateObjects.Add(yesNoBoxObj);
      yesNoBoxObj.SetActive(false);
    }
  }
  
  IEnumerator AmmoBarPressed() {
    Pause();

    Patrol.UpdateScoreCard();

    yield return StartCoroutine(Instance.ShowSubStatus());

    Unpause();
    yield break;
  }
  
  public void Pause() {
    Pause(false);
  }
  
  public void Pause(bool pauseSounds) {
    GameSettings.Instance.Pause(pauseSounds);
  }
  
  public void Unpause() {
    GameSettings.Instance.Unpause();
  }
  
  private void SetLighting(System.TimeSpan span) {
    
    // Fractional hours, for example 6:30 gives 6.5.
    float nowHours = span.Hours + (span.Minutes/60f);
    float dayRange = (m_daylightHours.y - m_daylightHours.x) + m_daylightFadeDuration;
    
    float hoursSinceDawn = Mathf.Clamp(nowHours - m_daylightHours.x, 0, dayRange);
    m_daylightValue = hoursSinceDawn / dayRange;
    
    float lightValue = 0f;
    GameSettings.Instance.m_timeOfDay = Lighting.e_TimeOfDay.Night;
    if (nowHours > m_daylightHours.x && nowHours < m_daylightHours.y + m_daylightFadeDuration) {
      if (nowHours > m_daylightHours.y) {
        lightValue = 1f - ((nowHours - m_daylightHours.y) / m_daylightFadeDuration);
        GameSettings.Instance.m_timeOfDay = Lighting.e_TimeOfDay.Sunset;
      } else if (nowHours < m_daylightHours.x + m_daylightFadeDuration) {
        lightValue = ((nowHours - m_daylightHours.x) / m_daylightFadeDuration);
        GameSettings.Instance.m_timeOfDay = Lighting.e_TimeOfDay.Sunrise;
      } else {
        lightValue = 1f;
        GameSettings.Instance.m_timeOfDay = Lighting.e_TimeOfDay.Daytime;
      }
    }
    
    // global illumination
    m_currentLightValue = lightValue;
    float lightIntens = Mathf.Lerp(m_lightRange.x, m_lightRange.y, lightValue);
    m_sunLight.intensity = lightIntens;
  }

  /// <summary>
  /// Deletes the save before recording the end state. A Complete state makes Update stop advancing
  /// the patrol. The method then scores the patrol, shows the results and loads the "Wrapper"
  /// level.
  /// </summary>
  public IEnumerator PatrolFinished(Patrol.PatrolEndState endState) {
    Pause();

    Patrol.DeleteSave();

    Patrol.Instance.m_endState = endState;

    Patrol.UpdateScoreCard();

    // Campaign progress advances only when the current difficulty equals the stored progress level
    // and at least one ship was sunk.
    if (((int)GameSettings.Difficulty == GameSettings.GetProgress(GameSettings.e_GameType.Patrol)) && (ScoreCard.Instance.m_shipsSunk.Count > 0)) {
      GameSettings.AdvanceProgress(GameSettings.e_GameType.Patrol);
    }
    GameStats.Stop();

    Highscores.SaveLocalPatrolScore();

    yield return StartCoroutine(ScoreCard.Instance.ShowScoreSheet("Patrol Ended. Final Score:", "Day"));

    yield return StartCoroutine(GameStats.Instance.DisplayStats());

    // The leaderboard check runs only for difficulties below 4 and a positive score. The player is
    // asked to submit only when the total beats the fetched minimum.
    if ((int)GameSettings.Difficulty < 4) {
      int score = ScoreCard.GetTotalScore();

      if (score > 0) {
        yield return StartCoroutine(Highscores.Instance.GetMinLeaderboardScore(GameSettings.Difficulty, GameSettings.Instance.m_gameType, GameSettings.GetGameIndex()));
        if (ScoreCard.GetTotalScore() > Highscores.Instance.m_minHighScore) {
          yield return StartCoroutine(GameStats.Instance.AskSaveNetworkHighScore(score, 0f));
        }
      }
    }

    LoadingScreen.loadLevel("Wrapper");
  }
  
  /// <summary>
  /// Returns "s" for every value except 1, so 0 gives "escorts", as in "no escorts".
  /// </summary>
  private string pluralize(int val) {
    if (val == 1) {
      return string.Empty;
    } 
    return "s";
  }
  
  public bool RollForRescue(float rangeToBase) {
    float chanceMin = 0.5f;
    float chanceMax = 1f;
    float rangeLimit = 300;
    float rangeLockIn = 25;
    // rangeValue is 1 within 25 units of base and falls to 0 at 325. For example, a range of 175
    // gives 1 - 150/300 = 0.5, a chance of 0.75, and rescue when the roll is at least 0.25.
    float rangeValue = Mathf.Clamp01(1f - ((rangeToBase-rangeLockIn) / rangeLimit));
    float chance = Mathf.Lerp(chanceMin, chanceMax, rangeValue);
    float roll = Random.Range(0.0f, 1.0f);
    bool rescued = roll >= (1f - chance);
    
    Debug.Log("rangetoBase: " + rangeToBase + " rangeValue: " + rangeValue + " rescue Chance: " + chance + " roll: " + roll + " rescued: " + rescued);
    
    return rescued;
  }
  
  /// <summary>
  /// Stops the sub and rolls for rescue by distance to base. Rescue ends the patrol as Complete;
  /// otherwise it ends as Sunk.
  /// </summary>
  public IEnumerator OutOfFuel() {
    PatrolSubIcon.StopSub();
    yield return StartCoroutine(GUIInfoBox.Instance.Display("You've run out of fuel."));
    yield return StartCoroutine(Extensions.WaitForSeconds(1.0f));
    bool rescued = RollForRescue(GetRangeToBase());
    string msg;
    if (rescued) {
      msg = "Kriegsmarine HQ was able to locate and rescue your boat.\nYou and your crew live to fight another day.";
      yield return StartCoroutine(GUIInfoBox.Instance.Display(msg));
      StartCoroutine(PatrolFinished(Patrol.PatrolEndState.Complete));
    } else {
      msg = "Your boat was lost at sea and never heard from again.";
      yield return StartCoroutine(GUIInfoBox.Instance.Display(msg));
      StartCoroutine(PatrolFinished(Patrol.PatrolEndState.Sunk));
    }
    yield return 0;
  }
  
  public IEnumerator ReturnedToBase() {
    Pause();
    string msg = "Return to base and complete your Patrol?";
    
    yield return StartCoroutine(GUIYesNoBox.Instance.QueryUser(msg));
    if (GUIYesNoBox.Instance.m_response) {
      PatrolSubIcon.StopSub();
      // PatrolFinished is started rather than awaited, so Unpause below runs right away.
      StartCoroutine(PatrolFinished(Patrol.PatrolEndState.Complete));
    }
    Unpause();
  }
  
  /// <summary>
  /// Counts the encounter and schedules the next one before saving, so a reload does not repeat
  /// this encounter.
  /// </summary>
  public IEnumerator ConvoySpotted() {
    Patrol.Instance.m_encounterCount++;

    Pause();
      
    Patrol.Instance.SetNextEncounterTime();
    
    Patrol.Instance.Save();

    GUIProgressBar.Instance.Close();

    // Records whether the sub was on a reported convoy spot, then removes that spot.
    Patrol.Instance.m_convoySpotted =  PatrolSubIcon.m_currentConvoySpot != null;

    if (PatrolSubIcon.m_currentConvoySpot != null) {
      PatrolSubIcon.m_currentConvoySpot.Remove();
    }
        
    Patrol.m_convoyShipCounts = Convoy.GetShipCounts();
      
    string escortCount = Patrol.m_convoyShipCounts.y.ToString();

    if (escortCount == "0") {
      escortCount = "no";
    }
      
    string msg = "Convoy spotted! Lookouts report\n";
    // For counts (3, 2) the message reads "3 transports with 2 escorts". For (0, 1) it reads "1
    // escort." followed by "No transports in sight".
    if (Patrol.m_convoyShipCounts.x > 0) {
      msg += "" + Patrol.m_convoyShipCounts.x + " transport" + pluralize((int)Patrol.m_convoyShipCounts.x) + " with ";
    }
    msg += escortCount + " escort" + pluralize((int)Patrol.m_convoyShipCounts.y);
    if (Patrol.m_convoyShipCounts.x == 0) {
      msg += ".\nNo transports in sight";
    }
    msg += ".\nEngage?";
    yield return StartCoroutine(GUIYesNoBox.Instance.QueryUser(msg));
    if (GUIYesNoBox.Instance.m_response) {
      // Setting this flag stops Update from running. The saved camera position is the start point
      // of the zoom.
      m_convoyEngaged = true;
      m_zoomStartPosition = m_mapCamera.transform.position;
      
      PatrolSubIcon.StopSub();
      SoundManager.Instance.PlayClip("DiveKlaxon"); 
      StartCoroutine(GUIInfoBox.Instance.Display("Engaging convoy. Battle stations!", false));      
      yield return StartCoroutine(Extensions.WaitForSeconds(1.0f));
      
      StartCoroutine(ZoomToEngagement());
      Unpause();
    } else {
      Unpause();
    }
    yield break;
  }
  
  /// <summary>
  /// Each frame raises the zoom rate by 1.5 and shrinks the orthographic size until it reaches 50,
  /// then loads "RandomMission".
  /// </summary>
  private IEnumerator ZoomToEngagement() {      
    while (m_mapCamera.GetComponent<Camera>().orthographicSize > m_zoomRange.x) {
      m_zoomRate += 1.5f;
      m_mapCamera.GetComponent<Camera>().orthographicSize += -m_zoomRate * Time.deltaTime;
      // Normalised size: 1 at 300 and 0 at 50. For example, size 175 gives 0.5, so the camera sits
      // halfway to the sub and the black overlay has alpha 0.5.
      float zoomValue = (m_mapCamera.GetComponent<Camera>().orthographicSize - m_zoomRange.x) / (m_zoomRange.y - m_zoomRange.x);
      // Audio fades with the zoom but never exceeds the player's volume setting.
      AudioListener.volume = Mathf.Clamp(zoomValue, 0f, GameSettings.Instance.m_volume);
      Vector3 camPos = Vector3.Lerp(m_zoomStartPosition, m_subIcon.transform.position, 1f - zoomValue);
      camPos.z = -10f;
      m_mapCamera.transform.position = camPos;
      CameraFade.SetScreenOverlayColor(Color.Lerp(new Color(0f, 0f, 0f, 0f), new Color(0f, 0f, 0f, 1f), 1f - zoomValue));
      yield return 0;
    }
    LoadingScreen.loadLevel("RandomMission");
  }
  
  /// <summary>
  /// Centres the map camera on the sub, but shrinks the map bounds by the camera's half-extents so
  /// the view never shows past the map edge.
  /// </summary>
  private void PositionMapCamera() {
    Vector3 centeredPosition = m_subIcon.transform.position;
    centeredPosition.z = -10;
    
    Bounds bounds = m_mapBounds;
    // Orthographic size is the vertical half-extent, and size times aspect is the horizontal one,
    // which is applied to x.
    float mapCamVertExtent = m_mapCamera.GetComponent<Camera>().orthographicSize;
    float mapCamHorzExtent = mapCamVertExtent * GameSettings.Instance.m_aspectRatio;
    bounds.min = new Vector3(bounds.min.x + mapCamHorzExtent, bounds.min.y + mapCamVertExtent, 0f);
    bounds.max = new Vector3(bounds.max.x - mapCamHorzExtent, bounds.max.y - mapCamVertExtent, 0f);
    
    centeredPosition.x = Mathf.Clamp(centeredPosition.x, bounds.min.x, bounds.max.x);
    centeredPosition.y = Mathf.Clamp(centeredPosition.y, bounds.min.y, bounds.max.y);
    
    m_mapCamera.transform.position = centeredPosition;
  }

  /// <summary>
  /// Shows the day counting from 1, then the time and fuel. For example, 1500 minutes reads "Day 2,
  /// 01:00".
  /// </summary>
  private void UpdateHeader(System.TimeSpan span) {
	
	m_timeTextMesh.text = "Day " + 
                        (span.Days + 1) + ", " + 
                        span.Hours.ToString("D2") + ":" + 
                        span.Minutes.ToString("D2");
    string fuelStr = Patrol.Instance.m_fuel.ToString("F2") + " t";
    m_fuelTextMesh.text = fuelStr;
    m_fuelTextShadowMesh.text = fuelStr;

    float fuelPercent = Patrol.Instance.m_fuel / Patrol.m_maxFuelCapacity;
    string percentStr = "(" + ((int)(fuelPercent * 100)).ToString() + "%)";
    m_fuelPercentMesh.text = percentStr;
    m_fuelPercentShadowMesh.text = percentStr;

    Color barColor;

    // The bar blends green to yellow above half fuel and yellow to red below it. For example, 75%
    // gives halfway between yellow and green, and 25% halfway between red and yellow.
    if (fuelPercent >= 0.5f) {
      barColor = Color.Lerp(Color.yellow, Color.green, (fuelPercent - 0.5f) * 2f);
    } else {
      barColor = Color.Lerp(Color.red, Color.yellow, fuelPercent * 2f);
    }
    m_fuelBar.color = barColor;
    m_fuelBar.dimensions = new Vector2(m_fuelBarWidth * fuelPercent, m_fuelBar.dimensions.y);
  }
  
  private IEnumerator WarnBaseRange(string msg) {
    Pause();
    yield return StartCoroutine(GUIInfoBox.Instance.Display(msg));
    Unpause();
    
    yield break;
  }
  
  private float CheckFuelRangeToBase() {
    // returns the ratio of the fuel range to the distance to the base
    // and warns once when that ratio gets low
    float fuelRange = Patrol.GetFuelRange();
    float rangeToBase = GetRangeToBase();
    // For example, a fuel range of 120 against a distance of 100 gives 1.2, which triggers the
    // "just enough" warning; 90 against 100 gives 0.9, which triggers the resupply warning.
    float rangeScale = fuelRange / rangeToBase;

    if ((!m_rangeToBaseWarned) && (rangeScale <= 1.2f)) {
      string msg = "Warning: You have just enough fuel to make it back to base.\nYou should head for home base immediately!";
      if (rangeScale < 1.0f) {
        msg = "Warning: You do not have enough fuel to make it back to base.\nYou should head for the nearest resupply point immediately!";
      }
      StartCoroutine(WarnBaseRange(msg));
      m_rangeToBaseWarned = true;
    }
    return rangeScale;
  }
  
  private float GetRangeToBase() {
    // Straight-line world distance from the sub icon to the home base marker.
    return Vector3.Distance(PatrolSubIcon.Instance.transform.position, m_homeBaseMarker.position);
  }
}
