/*
 * Drives the submarine's 2D cockpit panel. Each frame it reads state from SubMovement, SubWeapons,
 * SubInfo, SubDamage and CameraSelect, and writes it into gauges, LEDs, text meshes and sprites
 * that Start finds by name. Button callbacks work the other way: they write throttle, rudder,
 * scope, tube and weapon commands back into those systems. CheckForLongPress times the hold
 * actions, and a shared m_longPress flag stops the matching release handler from also running the
 * short action. A once-per-second SlowUpdate refreshes the enemy search status, and TouchedGUI
 * tells callers whether a touch landed on a panel control or on a chart ship. Start must run
 * before Update, because Update uses the references Start fills in.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GUI2D : MonoBehaviour
{
  public static string pkMb64p1 = "YOUR_LICENSE_KEY_PART_1";
    /// <summary>
    /// Set by CheckForLongPress when a held button has already run its long action. The next
    /// release handler of any of the three timed buttons clears it and skips its own short action.
    /// The flag is shared, so one long press suppresses only one release.
    /// </summary>
    bool m_longPress = false;
    public Transform m_cameraMasks;
    public DeckGunFire m_deckGun;

    tk2dUIItem m_deckGunFireButton = null;
    public string m_lastButtonTouched;

    /// <summary>
    /// How long a button must be held before its long action fires, in real seconds. Press times
    /// come from Time.realtimeSinceStartup, so the time-scale setting does not stretch or shrink
    /// this hold.
    /// </summary>
    public static float m_buttonHoldTime = .75f;

 
    // Main Panel
    Transform m_batteryNeedle;
    LEDController m_batteryLED;

    GameObject[] m_depthGaugeNumbers;
    LEDController m_depthLED;

    /// <summary>
    /// Slot 0 holds null so that slots 1 to 5 line up with the button names ThrottleButton1 to
    /// ThrottleButton5.
    /// </summary>
    List<tk2dUIMultiStateToggleButton> m_throttleButtons;
    tk2dTextMesh m_subSpeed;
    /// <summary>
    /// Rows are chosen in SetThrottlebuttons from SubMovement.m_maxThrottle: 0 for above 0.5, 1 for
    /// at most 0.5, 2 for exactly 0. Each row holds one enabled flag per throttle button, in button
    /// order.
    /// </summary>
    bool[][] m_allowedThrottleLevels;

    tk2dSlicedSprite m_ascendButtonSprite;
    tk2dUIItem m_ascendButton;
    tk2dSlicedSprite m_diveButtonSprite;
    tk2dUIItem m_diveButton;
    float m_diveButtonStartTime;
    float m_ascendButtonStartTime;
    Color m_diveButtonColor;
    Color m_ascendButtonColor;


    /// <summary>
    /// Countdown in scaled seconds until the next SlowUpdate pass. Starting at 1 delays the first
    /// pass by about a second.
    /// </summary>
    float m_lastSlowUpdate = 1f;

    /// <summary>
    /// Rudder command in the range -1 (left) to 1 (right). Touch steering, held buttons and toggle
    /// presses all write it, and UpdateRudder copies it into SubMovement.m_rotationAmount each
    /// frame.
    /// </summary>
    float m_rudderInput = 0;
    tk2dUIToggleButton m_rudderToggleLeft;
    tk2dUIToggleButton m_rudderToggleRight;
    tk2dUIItem m_rudderButtonLeft;
    tk2dUIItem m_rudderButtonRight;

    tk2dTextMesh m_ascendDepthTargetText;
    tk2dTextMesh m_diveDepthTargetText;

    GameObject m_compassRotary;
    GameObject m_compassBoat;
    Vector3 m_compassRotation;
    Vector3 m_compassBoatRotation;

    tk2dTextMesh m_viewBearing;

    // Scope buttons
    tk2dSlicedSprite m_toggleViewButtonGraphic;
    tk2dSlicedSprite m_periscopeToggle;
    LEDController m_periscopeUpLED;
    LEDController m_periscopeDownLED;
    public RotaryTimer m_periscopeUpTimer;
    public RotaryTimer m_periscopeDownTimer;

    // Torpedo graphics
    tk2dSlicedSprite m_torpedoTubeToggle;
    Transform m_torpedoesBowObj;
    Transform m_torpedoesAftObj;
    LEDController m_torpedoesBowLED;
    LEDController m_torpedoesAftLED; 
    List<LEDController> m_torpedoLEDsBow;
    List<LEDController> m_torpedoLEDsAft;                       

    int m_activeTorpedoTube;
    tk2dUIItem m_torpedoFireButton;
    float m_torpedoFireButtonStartTime;
    LEDController m_torpedoLED;
    public LEDController m_deckGunLED;
    public LEDController m_decoyLED;
    public RotaryTimer m_torpedoTimer;
    public RotaryTimer m_deckGunTimer;
    public RotaryTimer m_decoyTimer;

    tk2dTextMesh m_torpedoCountText;
    tk2dTextMesh m_shellCountText;
    tk2dTextMesh m_decoyCountText;

    GameObject[] m_DamageIndicators;
    public GameObject m_damagePrefab;

    public GameObject m_bridgeReticle;
    public tk2dTextMesh m_ZoomText;
    public tk2dTextMesh m_timeScaleText;
    public tk2dSlicedSprite m_timeScaleQuarter;
    public tk2dSlicedSprite m_timeScaleHalf;

    // Search Status
    GameObject m_SearchStatusGUI;

    LEDController m_enemyStatusLED;
    public RotaryTimer m_enemyStatusTimer;

    SubMovement m_subMovementScript;
    public tk2dCamera m_GUIcam;
    public tk2dCamera m_GUIcamNoZoom;
    Transform m_GUIroot;

    /// <summary>
    /// Bit mask built in Start from the TouchShip layer, so the chart raycast in TouchedGUI only
    /// hits ship colliders.
    /// </summary>
    int m_shipTouchMask;

    

    /// <summary>
    /// Lazily found singleton. The first access looks for a scene object named GUI2D and takes its
    /// component. If there is none, it creates a new GameObject with a fresh GUI2D.
    /// OnApplicationQuit clears the cached reference.
    /// </summary>
    private static GUI2D instance;
    public static GUI2D Instance { 
        get { 
            if (instance == null)
            {
                GameObject gUI2D = GameObject.Find("GUI2D");
                if (gUI2D)
                {
                    instance = gUI2D.GetComponent<GUI2D>();
                }
                if (instance == null)
                {
                    instance = new GameObject("GUI2D").AddComponent<GUI2D>();
                }
            }
            return instance;
        } 
    }


	public void OnApplicationQuit() {
        instance = null;
    }

    void Awake()
    {
        
        // Mutes all audio at once. Start later asks SoundManager to fade sounds in over the same
        // 1.5 seconds as the camera fade from black.
        AudioListener.volume = 0;
        
        m_GUIcam = GameObject.Find("GUICamera").GetComponent<tk2dCamera>();
                
        // With no separate fixed GUI camera, both fields point at the same camera. TouchedGUI then
        // casts the same ray twice.
        if (GameObject.Find("FixedGUICamera"))
        {
            m_GUIcamNoZoom = GameObject.Find("FixedGUICamera").GetComponent<tk2dCamera>();
        }
        else
        {
            m_GUIcamNoZoom = m_GUIcam;
        }

        // On screens 640 pixels tall or less, the GUI camera zooms in by 1.15. The throttle
        // control is squashed vertically by the inverse, 1/1.15 ≈ 0.87, which leaves its on-screen
        // height unchanged while the rest of the panel grows.
        if (Screen.height <= 640)
        {
            m_GUIcam.ZoomFactor = 1.15f;
            float scaleY = 1f / m_GUIcam.ZoomFactor;
            GameObject.Find("ThrottleControl").transform.localScale = new Vector3(1, scaleY, 1);
        }

    }

	// Use this for initialization 
	void Start () 
    {
        m_allowedThrottleLevels = new bool[][] {
            new bool[] { true, true, true, true, true },    // Nominal throttle
            new bool[] { true, true, true, false, false },  // Silent running
            new bool[] { false, true, false, false, false }}; // Stopped

        m_shipTouchMask = 1 << LayerMask.NameToLayer("TouchShip");

        m_cameraMasks = GameObject.Find("CameraMasks").transform;

        // Special mask camera FOV changes based on aspect ratio.
        GameObject maskCamera = GameObject.Find("MasksCamera");
        if (maskCamera)
        {
            // Maps the aspect ratio onto 0–1 between 4:3 (1.333) and 16:9 (1.778). Mathf.Lerp
            // clamps the blend, so 4:3 or narrower gets zoom 1.2 and 16:9 or wider gets 1.0. For
            // 16:10 the values are (1.6 − 1.333) / 0.444 ≈ 0.6 and zoom ≈ 1.2 − 0.2 × 0.6 = 1.08.
            float aspectBlend = (GameSettings.Instance.m_aspectRatio - 1.3333333f) / 0.44444454f;
            maskCamera.GetComponent<tk2dCamera>().ZoomFactor = Mathf.Lerp(1.2f, 1.0f, aspectBlend);
        }


        GameObject sub = GameObject.Find("Sub");
        m_deckGun = sub.GetComponent<DeckGunFire>();
        m_subMovementScript = sub.GetComponent<SubMovement>();

        // Main Panel 
        m_batteryNeedle = GameObject.Find("BatteriesNeedleRotate").transform;
        m_batteryLED = GameObject.Find("BatteriesLED").GetComponent<LEDController>();

        m_throttleButtons = new List<tk2dUIMultiStateToggleButton>();
        m_throttleButtons.Add(null);
        for (int i = 1; i <= 5; i++)
        {
            // GameObject.Find returns null for a missing button, so each of ThrottleButton1 to
            // ThrottleButton5 must exist in the scene, or this line throws.
            m_throttleButtons.Add(GameObject.Find("ThrottleButton" + i.ToString()).GetComponent<tk2dUIMultiStateToggleButton>());
        }
        m_subSpeed = GameObject.Find("SubSpeed").GetComponent<tk2dTextMesh>();

        // Index 0 is the ones wheel, 1 the tens and 2 the hundreds. This order matches the digit
        // argument (i + 1) that UpdateDepthGauge passes to GetNumberWheelVs.
        m_depthGaugeNumbers = new GameObject[3];
        m_depthGaugeNumbers[0] = GameObject.Find("DepthGauge1s");    //1s
        m_depthGaugeNumbers[1] = GameObject.Find("DepthGauge10s");    //10s
        m_depthGaugeNumbers[2] = GameObject.Find("DepthGauge100s");   //100s
        m_depthLED = GameObject.Find("DepthGaugeLED").GetComponent<LEDController>();

        m_ascendButton = GameObject.Find("Ascend").GetComponent<tk2dUIItem>();
        m_ascendButtonSprite = GameObject.Find("AscendArrow").GetComponent<tk2dSlicedSprite>();
        m_diveButton = GameObject.Find("Dive").GetComponent<tk2dUIItem>();
        m_diveButtonSprite = GameObject.Find("DiveArrow").GetComponent<tk2dSlicedSprite>();
        m_ascendDepthTargetText = GameObject.Find("AscendDepthTargetText").GetComponent<tk2dTextMesh>();
        m_diveDepthTargetText = GameObject.Find("DiveDepthTargetText").GetComponent<tk2dTextMesh>();

        // The arrows' starting colors are kept so that Update can restore them when the sub is not
        // diving or surfacing.
        m_diveButtonColor = m_diveButtonSprite.color;
        m_ascendButtonColor = m_ascendButtonSprite.color;


        m_rudderToggleLeft = GameObject.Find("RudderLeft").GetComponent<tk2dUIToggleButton>();
        m_rudderToggleRight = GameObject.Find("RudderRight").GetComponent<tk2dUIToggleButton>();
        m_rudderButtonLeft = GameObject.Find("RudderLeft").GetComponent<tk2dUIItem>();
        m_rudderButtonRight = GameObject.Find("RudderRight").GetComponent<tk2dUIItem>();

        m_compassRotary = GameObject.Find("CompassRotary");
        m_compassBoat = GameObject.Find("CompassBoat");
        m_compassRotation = new Vector3(0,0,0);
        m_viewBearing = GameObject.Find("ViewBearing").GetComponent<tk2dTextMesh>();

        // Scope buttons
        m_toggleViewButtonGraphic = GameObject.Find("ViewToggleButtonGraphic").gameObject.GetComponent<tk2dSlicedSprite>();
        m_periscopeToggle = GameObject.Find("PeriscopeToggleSwitch").gameObject.GetComponent<tk2dSlicedSprite>();
        m_periscopeDownLED = GameObject.Find("PeriscopeDownLED").GetComponent<LEDController>();
        m_periscopeUpLED = GameObject.Find("PeriscopeUpLED").GetComponent<LEDController>();
        m_periscopeUpTimer = GameObject.Find("PeriscopeUpTimer").GetComponent<RotaryTimer>();
        m_periscopeDownTimer = GameObject.Find("PeriscopeDownTimer").GetComponent<RotaryTimer>();

        // Torpedo graphics
        m_torpedoTubeToggle = GameObject.Find("TorpedoToggleSwitch").GetComponent<tk2dSlicedSprite>();

        m_torpedoesBowObj = GameObject.Find("TorpedoTubeBowLEDs").transform;
        m_torpedoesAftObj = GameObject.Find("TorpedoTubeAftLEDs").transform;
        m_torpedoesBowLED = GameObject.Find("TorpedoesBowLED").GetComponent<LEDController>();
        m_torpedoesAftLED = GameObject.Find("TorpedoesAftLED").GetComponent<LEDController>();


        m_torpedoLEDsAft = new List<LEDController>();
        m_torpedoLEDsBow = new List<LEDController>();

        // Only one aft tube LED is collected, against four for the bow. UpdateTorpedos indexes
        // these lists by tube number up to SubInfo's tube counts.
        m_torpedoLEDsAft.Add(m_torpedoesAftObj.transform.FindChild("LED1").gameObject.GetComponent<LEDController>());

        for (int i = 1; i <= 4; i++)
        {
            m_torpedoLEDsBow.Add(m_torpedoesBowObj.transform.FindChild("LED" + i.ToString()).gameObject.GetComponent<LEDController>());
        }

        m_torpedoFireButton = GameObject.Find("TorpedoFireButton").GetComponent<tk2dUIItem>();
        m_deckGunFireButton = GameObject.Find("DeckGun").GetComponent<tk2dUIItem>();

        m_torpedoLED = GameObject.Find("TorpedoLED").GetComponent<LEDController>();
        m_deckGunLED = GameObject.Find("DeckGunLED").GetComponent<LEDController>();
        m_decoyLED = GameObject.Find("DecoyLED").GetComponent<LEDController>();
        m_torpedoTimer = GameObject.Find("TorpedoTimer").GetComponent<RotaryTimer>();
        m_deckGunTimer = GameObject.Find("DeckGunTimer").GetComponent<RotaryTimer>();
        m_decoyTimer = GameObject.Find("DecoyTimer").GetComponent<RotaryTimer>();
        

        m_torpedoCountText = GameObject.Find("TorpedoCount").GetComponent<tk2dTextMesh>();
        m_shellCountText = GameObject.Find("ShellCount").GetComponent<tk2dTextMesh>();
        m_decoyCountText = GameObject.Find("DecoyCount").GetComponent<tk2dTextMesh>();

        m_bridgeReticle = GameObject.Find("BridgeReticleMesh");
        // The reticle starts hidden. Update shows it only for the bridge camera at a zoom level
        // above 0.
        m_bridgeReticle.SetActive(false);

        m_ZoomText = GameObject.Find("ZoomText").GetComponent<tk2dTextMesh>();
        m_timeScaleText = GameObject.Find("TimeScaleText").GetComponent<tk2dTextMesh>();
        m_timeScaleQuarter = GameObject.Find("FractionQuarter").GetComponent<tk2dSlicedSprite>();
        m_timeScaleHalf = GameObject.Find("FractionHalf").GetComponent<tk2dSlicedSprite>();

        // This call must come after the time-scale text and fraction sprites are looked up, since
        // it toggles and colors them.
        SetTimeScalebuttonText();

        // Search status
        m_SearchStatusGUI = GameObject.Find("SearchStatus");

        m_enemyStatusLED = GameObject.Find("EnemyStatusLED").GetComponent<LEDController>();
        // The enemy status LED starts steady green. SlowUpdate changes it only while the search
        // state is visible.
        m_enemyStatusLED.SetState(LEDController.LEDState.On); 
        m_enemyStatusLED.SetColor(LEDController.LEDColor.Green);
        m_enemyStatusTimer = GameObject.Find("EnemyStatusTimer").GetComponent<RotaryTimer>();

        AddDamageIndicators();

        // Syncs the tube switch and LEDs with SubWeapons' active tube before the first Update.
        // Until this call, m_activeTorpedoTube is still its default of 0.
        SwitchTorpedoTubes(SubWeapons.Instance.m_activeTorpedoTube);

        CameraFade.FadeInFromBlack(1.5f);
        SoundManager.Instance.FadeInSounds(1.5f);

        // Applies the search-status visibility setting once at start. The static
        // UpdateGUIVisibility can be called again when the setting changes.
        UpdateGUIVisibility();

	}
	
    void AddDamageIndicators() {

        // Builds one clickable indicator per SubDamage location. Each indicator is parented to the
        // bottom-right anchor and spawned at the same offset from it, 80 units left and y = -20.
        // The indicator is linked in both directions, with the script holding its location data
        // and the location holding the script.
        m_DamageIndicators = new GameObject[SubDamage.Instance.m_locations.Count];

         Transform anchorObj = GameObject.Find("AnchorBottomRight").transform;
         // Walks the locations from last to first. Index i is also cast to SubDamage.e_Location
         // for the name and label, so the list order must match the enum order.
         for (int i = SubDamage.Instance.m_locations.Count - 1; i >=0; i--) {

            GameObject ind = (GameObject)Instantiate(m_damagePrefab, new Vector3(anchorObj.position.x - 80.0f, -20.0f, 1.0f), Quaternion.identity);
            ind.name = "DamageIndicator: " + ((SubDamage.e_Location)i).ToString();
            ind.transform.parent = anchorObj;
            tk2dUIItem button = ind.GetComponent<tk2dUIItem>();

            DamageIndicator script = ind.GetComponent<DamageIndicator>();
            script.m_locationDamage = SubDamage.Instance.m_locations[i];
            script.m_location = SubDamage.Instance.m_locations[i].location;
            SubDamage.Instance.m_locations[i].GUIdamageIndicator = script;

            // Points the UI item's messages at the indicator itself, so its DamageIndicator script
            // receives the button events.
            button.sendMessageTarget = ind;

            tk2dTextMesh textMesh = ind.transform.FindChild("Name").GetComponent<tk2dTextMesh>();
            textMesh.text = ((SubDamage.e_Location)i).ToString();
            // The label is committed at once so the new text is rebuilt right away.
            textMesh.Commit();

            m_DamageIndicators[i] = ind;
         }



    }
	// Update is called once per frame
	void Update () 
    {
        // Gauges, tubes and scope are refreshed before the buttons and weapons below. Later steps
        // in the frame then see this frame's panel state.
        SetThrottlebuttons();
        UpdateBatteryGauge();
        UpdateTorpedos();
        UpdateDepthGauge();
        UpdateScopeToggle();

        // Keeps the camera mask overlay turned the same way as whichever camera is active.
        m_cameraMasks.rotation = CameraSelect.m_currentCamera.transform.rotation;

        // Ascend Dive buttons
        tk2dTextMesh activeDepthText = null;
        // The ascend arrow's current alpha is reused for both arrows. Only the hue changes: green
        // while the matching dive state is active, otherwise the stored color.
        float alpha = m_ascendButtonSprite.color.a;
        Color color = m_ascendButtonColor;
        // Both depth-target labels are hidden first. The one for the active dive state is shown
        // again below, and when neither state is active both stay hidden.
        m_ascendDepthTargetText.gameObject.SetActive(false);
        if (SubMovement.m_diveState == SubMovement.DiveState.surfacing)
        { 
            color = Color.green;
            activeDepthText = m_ascendDepthTargetText;
        }
        color.a = alpha;
        m_ascendButtonSprite.color = color;

        color = m_diveButtonColor;
        m_diveDepthTargetText.gameObject.SetActive(false);
        if (SubMovement.m_diveState == SubMovement.DiveState.diving)
        { 
            color = Color.green;
            activeDepthText = m_diveDepthTargetText;
            // A dive target deeper than the last safe target index turns the dive arrow red
            // instead of green.
            if (SubMovement.m_targetDepthIndex > SubMovement.m_maxSafeDepthTargetindex)
            {
                color = Color.red;
            }
        }
        color.a = alpha;
        m_diveButtonSprite.color = color;

        if (activeDepthText != null)
        {
            activeDepthText.gameObject.SetActive(true);
            // Depth targets are stored as negative numbers, so the label shows their absolute
            // value. For example, a target of -80 reads "80".
            activeDepthText.text = Mathf.Abs(SubMovement.m_depthTargets[SubMovement.m_targetDepthIndex]).ToString();
 
        }
        
        // The compass rotary turns with the camera's yaw. The boat icon turns by the camera yaw
        // minus the sub's heading, so it shows the sub relative to the view.
        m_compassRotation.z = CameraSelect.m_currentCamera.transform.eulerAngles.y;
        m_compassRotary.transform.eulerAngles = m_compassRotation;

        m_compassBoatRotation.z = CameraSelect.m_currentCamera.transform.eulerAngles.y - SubMovement.Instance.rotationy;
        m_compassBoat.transform.eulerAngles = m_compassBoatRotation;


        // The relative bearing is truncated to whole degrees, then wrapped once in each direction
        // into 0–359. For example, a camera at 10° and a sub at 350° give -340, which wraps to 20.
        int viewBearing = (int)(CameraSelect.m_currentCamera.transform.eulerAngles.y - SubMovement.Instance.rotationy);
        if (viewBearing < 0)
        {
            viewBearing = 360+viewBearing;
        }
        if (viewBearing >= 360)
        {
            viewBearing -= 360;
        }
        m_viewBearing.text = viewBearing.ToString() + "°";

        if (CameraSelect.m_currentCameraType != CameraSelect.CameraType.Chart)
        {
            m_toggleViewButtonGraphic.spriteId = 18; // GUIroot spriteId for Chart icon
        }
        else
        {
            CameraSelect.CameraType firstPerson = CameraSelect.GetCurrentFirstPersonCameraType();

            if (firstPerson == CameraSelect.CameraType.Periscope)
            {
                m_toggleViewButtonGraphic.spriteId = 16; // GUIroot spriteId for Bridge icon (squished)
            }
            else if (firstPerson == CameraSelect.CameraType.Bridge)
            {
                m_toggleViewButtonGraphic.spriteId = 6; // GUIroot spriteId for Periscope icon
            }
            else
            {
                m_toggleViewButtonGraphic.spriteId = 18; // GUIroot spriteId for Chart icon 

            }
        }


        // Weapons 
        if (SubWeapons.Instance.m_torpedosEnabled)
        {
            // Torpedo LED: 2 or fewer left flashes red, 3–4 flashes yellow, 5 or more is steady
            // green. A disabled torpedo system shows steady red whatever the count.
            if (SubWeapons.Instance.m_torpedoCount <= 2)
            {
                m_torpedoLED.SetLED(LEDController.LEDColor.Red, LEDController.LEDState.Flashing);
            }
            else if (SubWeapons.Instance.m_torpedoCount <= 4)
            {
                m_torpedoLED.SetLED(LEDController.LEDColor.Yellow, LEDController.LEDState.Flashing);
            }
            else
            {
                m_torpedoLED.SetLED(LEDController.LEDColor.Green, LEDController.LEDState.On);
            }
        }
        else
        {
            m_torpedoLED.SetLED(LEDController.LEDColor.Red, LEDController.LEDState.On);
        }

        // Order matters here. Destruction and empty or low ammo override the enabled check for the LED.
        if (SubDamage.Instance.GetDamageState(SubDamage.e_Location.deckGun) == SubDamage.e_DamageState.destroyed)
        {
            m_deckGunLED.SetLED(LEDController.LEDColor.Red, LEDController.LEDState.Flashing);
        }
        else if (SubWeapons.Instance.m_shellCount == 0)
        {
            m_deckGunLED.SetLED(LEDController.LEDColor.Red, LEDController.LEDState.Flashing);
        }
        else if (SubWeapons.Instance.m_shellCount <= 10)
        {
            m_deckGunLED.SetLED(LEDController.LEDColor.Yellow, LEDController.LEDState.Flashing);
        }
        else if (SubWeapons.Instance.m_deckGunEnabled)
        {
            if (m_deckGun.CanFire())
            {
                m_deckGunLED.SetLED(LEDController.LEDColor.Green, LEDController.LEDState.On);
            }
            else
            {
                m_deckGunLED.SetLED(LEDController.LEDColor.Red, LEDController.LEDState.On);
            }
        }
        else
        {
            m_deckGunLED.SetLED(LEDController.LEDColor.Red, LEDController.LEDState.Off);
        }

        // Holding the deck gun button fires through this poll every frame, low ammo included. The
        // rate and the enabled check are left to FireDeckGun.
        if (m_deckGunFireButton.IsPressed)
        {
            SubWeapons.Instance.FireDeckGun();
        }

        // Decoy LED in priority order: none left flashes red, 1–2 flashes yellow, a reload in
        // progress flashes green, otherwise steady green.
        if (SubWeapons.Instance.m_decoyCount == 0)
        {
            m_decoyLED.SetLED(LEDController.LEDColor.Red, LEDController.LEDState.Flashing);
        }
        else if (SubWeapons.Instance.m_decoyCount <= 2)
        {
            m_decoyLED.SetLED(LEDController.LEDColor.Yellow, LEDController.LEDState.Flashing);
        }
        else if (SubWeapons.Instance.m_decoyLoadTimer > 0)
        {
            m_decoyLED.SetLED(LEDController.LEDColor.Green, LEDController.LEDState.Flashing);
        }
        else
        {
            m_decoyLED.SetLED(LEDController.LEDColor.Green, LEDController.LEDState.On);
        }
        
        // Each count label is assigned only when its text differs from the current value, so an
        // unchanged mesh is not rewritten every frame.
        if (m_torpedoCountText.text != SubWeapons.Instance.m_torpedoCount.ToString())
        {
            m_torpedoCountText.text = SubWeapons.Instance.m_torpedoCount.ToString();
        }
        if (m_shellCountText.text != SubWeapons.Instance.m_shellCount.ToString())
        {
            m_shellCountText.text = SubWeapons.Instance.m_shellCount.ToString();
        }
        if (m_decoyCountText.text != SubWeapons.Instance.m_decoyCount.ToString())
        {
            m_decoyCountText.text = SubWeapons.Instance.m_decoyCount.ToString();
        }
       

        // The zoom readout is hidden on the chart view, which has no zoom text.
        Instance.m_ZoomText.gameObject.SetActive(CameraSelect.m_currentCameraType != CameraSelect.CameraType.Chart);
        m_bridgeReticle.SetActive((CameraSelect.m_currentCameraType == CameraSelect.CameraType.Bridge) && (CameraSelect.m_zoomLevel > 0));


        // Escape opens the menu only on key release, and only when the menu is closed and no quit
        // confirmation or quit is under way.
        if ((Input.GetKeyUp(KeyCode.Escape) == true) && (GUIMenu.Instance.m_showMenu == false) && (GUIMenu.Instance.m_mode != GUIMenu.Mode.QuitConfirm) && (GUIMenu.Instance.m_mode != GUIMenu.Mode.Quit))
        {

            MenuButtonPressed();
        }

        // Check for nothing touched 
        if (Input.GetMouseButton(0) == false)
        {
            TouchStopped();
        }
        // The order matters: long presses are checked before the rudder, and SlowUpdate runs last
        // on its own one-second timer.
        CheckForLongPress();
        UpdateRudder();

        SlowUpdate();
	}

    void UpdateRudder()
    {
        // Apply touch to rudder input
        if (SubMovement.m_touchControl)
        {
            // Touch steering sets the input first; a held turn button overrides it.
            m_rudderInput = Mathf.Clamp(SubMovement.GetTouchBearing(), -1f,1f);
        }

        // Apply click to rudder input
        if (GameSettings.Instance.m_toggleTurnButtons == false )
        {
            if (m_rudderButtonLeft.IsPressed)
            {
                m_rudderInput = -1f;
            }
            else if (m_rudderButtonRight.IsPressed)
            {
                m_rudderInput = 1f;
            }
            else if (!SubMovement.m_touchControl)
            { 
                m_rudderInput = 0f;
            }

        }

        // Update graphics
        m_rudderToggleLeft.IsOn = m_rudderInput < -0.1f;
        m_rudderToggleRight.IsOn = m_rudderInput > 0.1f;
        if (m_rudderInput != 0f)
        {
            SubMovement.m_rotationAmount = m_rudderInput;
        }
        else
        {
            SubMovement.m_rotationAmount = 0f;
        }
    }
    

    public void SetRudder(float dir)
    {
        m_rudderInput = dir;
    }

    /// <summary>
    /// Toggle behaviour, which also turns off touch steering. If the rudder is not already hard
    /// left (above -0.1) it goes to -1; if it is, it returns to 0. RudderRightButtonPressed mirrors
    /// this for the right side.
    /// </summary>
    public void RudderLeftButtonPressed()
    {
        SubMovement.m_touchControl = false;
        if (m_rudderInput > -0.1f)
        {
            m_rudderInput = -1f;
        }
        else
        {
            m_rudderInput = 0f;
        }
    }
    public void RudderRightButtonPressed()
    {
        SubMovement.m_touchControl = false;
        if (m_rudderInput < .1f)
        {
            m_rudderInput = 1f;
        }
        else
        {
            m_rudderInput = 0f;
        }
    }
    public static void UpdateGUIVisibility()
    {
        // Reads the cached instance field directly, not the lazy Instance property, and skips the
        // work if no search status object was found.
        if (instance.m_SearchStatusGUI)
        {
            instance.m_SearchStatusGUI.SetActive(GameSettings.Instance.m_visibleSearchState);
        }
    }

    void CheckForLongPress() {


        // Once a timed button has been held past m_buttonHoldTime, its long action runs: a torpedo
        // spread, a crash dive or an ascent to periscope depth. Exit() is then called on the item
        // and m_longPress is set, so the release that follows skips the short action.
        if (m_torpedoFireButton.IsPressed && Time.realtimeSinceStartup - m_torpedoFireButtonStartTime > m_buttonHoldTime)
        {
            StartCoroutine(SubWeapons.Instance.FireTorpedoSpread());
            m_longPress = true;
            m_torpedoFireButton.Exit();
        }
        if (m_diveButton.IsPressed && Time.realtimeSinceStartup - m_diveButtonStartTime > m_buttonHoldTime)
        {
            SubMovement.CrashDive();
            m_longPress = true;
            m_diveButton.Exit();
        }
        if (m_ascendButton.IsPressed && Time.realtimeSinceStartup - m_ascendButtonStartTime > m_buttonHoldTime)
        {
            SubMovement.AscendToPeriscopeDepth();
            m_longPress = true;
            m_ascendButton.Exit();
        }
    }

    void SlowUpdate()
    {
        // Counts down in scaled time, so a faster time scale makes these checks more frequent in
        // real time. The timer resets to 1 second after each pass.
        m_lastSlowUpdate -= Time.deltaTime;

        if (m_lastSlowUpdate > 0)
        {
            return;
        }

        m_lastSlowUpdate = 1f;


        // Update Enemy Status LED
        if (GameSettings.Instance.m_visibleSearchState)
        {
            LEDController.LEDColor color = LEDController.LEDColor.Red;
            LEDController.LEDState state = LEDController.LEDState.Flashing;

            // Red flashing means disengaging is not yet allowed, and steady green means it is.
            if (GameSettings.Instance.GetAllowDisengage())
            {
                color = LEDController.LEDColor.Green;
                state = LEDController.LEDState.On;
            }

            // Color and state are pushed only when the color changes, so an LED that is already
            // flashing is not reset every second.
            if (color != m_enemyStatusLED.m_color)
            {
                m_enemyStatusLED.SetColor(color);
                m_enemyStatusLED.SetState(state);
            }

            // The timer dial is set every pass from the convoy's computed time-to-disengage value.
            m_enemyStatusTimer.SetState(Convoy.Instance.ComputeUnitTimeToDisengage());
        }

    }

    public void UpdateBatteryGauge()
    {
        // The needle sweeps 0–30° in proportion to the battery fraction, and Mathf.Lerp clamps the
        // fraction to 0–1. For example, half charge points to 15°. Below 25%, the battery LED
        // flashes.
        float batteryRatio = SubInfo.Instance.m_batteryLife / SubInfo.MaxBatteryLife;

        float angle = Mathf.Lerp(0f, 30f, batteryRatio);


        LEDController.LEDState state = LEDController.LEDState.Off;
        if (batteryRatio < 0.25)
        {
            state = LEDController.LEDState.Flashing;
        }

        m_batteryLED.SetState(state);
        m_batteryNeedle.localEulerAngles = new Vector3(0f, 0f, angle);
    }

    public void UpdateDepthGauge()
    {
        // Scratch array that GetNumberWheelVs fills digit by digit. The wheels must be processed
        // ones first, because each higher wheel reads the result of the wheel below it.
        float[] digits = new float[3];
        for (int i = 0; i < 3; i++)
        {
            float vs = GetNumberWheelVs(Mathf.Abs(SubMovement.Instance.positiony), (i + 1), ref digits);
            // Each number wheel is one texture scrolled vertically. A V offset of 0.1 moves it by
            // one digit.
            m_depthGaugeNumbers[i].renderer.material.SetTextureOffset("_MainTex", new Vector2(0f, vs));
        }

        // The depth LED flashes red once positiony reaches -200 or below.
        if (SubMovement.Instance.positiony <= -200)
        {
            m_depthLED.SetLED(LEDController.LEDColor.Red, LEDController.LEDState.Flashing);
        }
        else
        {
            m_depthLED.SetLED(LEDController.LEDColor.Red, LEDController.LEDState.Off);
        }
    }


    public void UpdateScopeToggle()
    {

        string toggleSwitch;
        if (SubMovement.Instance.m_scopeUp)
        {
            toggleSwitch = "ToggleSwitchUp";
        }
        else
        {
            toggleSwitch = "ToggleSwitchDown";
        }

        m_periscopeToggle.SetSprite(toggleSwitch);



        // Exactly one of the two periscope LEDs is lit, matching the scope flag.
        m_periscopeDownLED.SetState(SubMovement.Instance.m_scopeUp == false);
        m_periscopeUpLED.SetState(SubMovement.Instance.m_scopeUp == true);

    }

    /// <summary>
    /// Flips between tube 0 (bow) and tube 1 (aft) from the panel's own record of the active tube.
    /// </summary>
    public void SwitchTorpedoTubes()
    {
        SwitchTorpedoTubes(1 - m_activeTorpedoTube);
    }

    /// <summary>
    /// Shows only the chosen bank's LEDs and lights its indicator. The switch sprite points up for
    /// bow and down for aft. Any value other than 0 or 1 hides both banks while the switch shows
    /// down.
    /// </summary>
    public void SwitchTorpedoTubes(int tube)
    {
        m_torpedoesBowObj.gameObject.SetActive(tube == 0);
        m_torpedoesAftObj.gameObject.SetActive(tube == 1);
        
        m_torpedoesBowLED.SetState(tube == 0);
        m_torpedoesAftLED.SetState(tube == 1);

        string toggleSwitch;
        if (tube == 0)
        {
            toggleSwitch = "ToggleSwitchUp";
        }
        else
        {
            toggleSwitch = "ToggleSwitchDown";
        }

        m_torpedoTubeToggle.SetSprite(toggleSwitch);

        m_activeTorpedoTube = tube;

    }
    public void UpdateTorpedos()
    {
        // The panel follows SubWeapons' active tube. A toggle press changes SubWeapons, and this
        // check switches the panel display on the next frame.
        if (m_activeTorpedoTube != SubWeapons.Instance.m_activeTorpedoTube)
        {
            SwitchTorpedoTubes();
        }

        if (m_activeTorpedoTube == 0)
        {
            // Per-tube LED: offline is steady red, loaded is steady green, the tube currently
            // being reloaded flashes green, and every other tube is off.
            for (int i = 0; i < SubInfo.Instance.m_torpedoTubeBowCount; i++)
            {
                if (SubWeapons.Instance.m_TorpedoTubesBow[i].online == false)
                {
                    m_torpedoLEDsBow[i].SetLED(LEDController.LEDColor.Red, LEDController.LEDState.On);
                }
                else if (SubWeapons.Instance.m_TorpedoTubesBow[i].loaded == true)
                {
                    
                m_torpedoLEDsBow[i].SetLED(LEDController.LEDColor.Green, LEDController.LEDState.On);
                }
                else
                {
                    if (i == SubWeapons.Instance.m_LoadingBowTorpedoTubeIdx)
                    {
                        m_torpedoLEDsBow[i].SetLED(LEDController.LEDColor.Green, LEDController.LEDState.Flashing);
                    }
                    else
                    {
                        m_torpedoLEDsBow[i].SetLED(LEDController.LEDColor.Green, LEDController.LEDState.Off);
                    }
                }
            }
        }
        else
        {
            for (int i = 0; i < SubInfo.Instance.m_torpedoTubeAftCount; i++)
            {
                if (SubWeapons.Instance.m_TorpedoTubesAft[i].online == false)
                {
                    m_torpedoLEDsAft[i].SetLED(LEDController.LEDColor.Red, LEDController.LEDState.On);
                }
                else if (SubWeapons.Instance.m_TorpedoTubesAft[i].loaded == true)
                {
                    
                m_torpedoLEDsAft[i].SetLED(LEDController.LEDColor.Green, LEDController.LEDState.On);
                }
                else
                {
                    if (i == SubWeapons.Instance.m_LoadingAftTorpedoTubeIdx)
                    {
                        m_torpedoLEDsAft[i].SetLED(LEDController.LEDColor.Green, LEDController.LEDState.Flashing);
                    }
                    else
                    {
                        m_torpedoLEDsAft[i].SetLED(LEDController.LEDColor.Green, LEDController.LEDState.Off);
                    }
                }
            }
        }

    }

    /// <summary>
    /// Returns the texture V offset for one wheel of a rolling odometer, digit 1 being the ones.
    /// The ones wheel adds the fractional part. A higher wheel adds the amount by which the wheel
    /// below is past 9, so it rolls in step with it. For example, at 19.5 the ones wheel is 9.5 (V
    /// 0.95) and the tens wheel is 1 + 0.5 = 1.5 (V 0.15). The digits array must hold the lower
    /// wheels' results already.
    /// </summary>
    public float GetNumberWheelVs(float number, int digit, ref float[] digits)
    {
        // Picks the integer digit at this position. For example, at 123.4 with digit 2, the
        // calculation is (int)(123.4 / 10) = 12, and 12 % 10 = 2.
        float currentDigit = (int)(number / (int)Mathf.Pow(10, (digit - 1))) % 10;
        float offset = 0;
        if (digit == 1)
        {
            offset = number - Mathf.FloorToInt(number);
        }
        else if (digits[digit - 2] >= 9)
        {
            offset = digits[digit - 2] - 9;
        }

        currentDigit += offset;
        digits[digit-1] = currentDigit;
        return currentDigit * .1f;
    }

    public void SetThrottlebuttons()
    {
        // Set speed display 
        int knots = Mathf.RoundToInt(SubMovement.Instance.m_speed * 2 * (1f / GameSettings.m_globalSpeedMultiplier));
        m_subSpeed.text = knots.ToString() + " kt";


        int currentAllowedArrayIndex = 0;

        if (SubMovement.Instance.m_maxThrottle <= .5f)
        {
            if (SubMovement.Instance.m_maxThrottle == 0f)
            {
                currentAllowedArrayIndex = 2;
            }
            else
            {
                currentAllowedArrayIndex = 1;
            }
        }

        float currentThrottle = SubMovement.Instance.m_throttle;
        // Maps the current throttle to the lit button, 1–5. Below 0 is button 1, below .33 is 2,
        // below .66 is 3, below 1 is 4, and 1 or more is 5. The float values set by the press
        // handlers (.33f, .66f) sit just above the double thresholds, so they land in buttons 3
        // and 4.
        int idx = 2;
        if (currentThrottle < 0f)
        {
            idx = 1;
        }
        else if (currentThrottle < .33)
        {
            idx = 2;
        }
        else if (currentThrottle < .66)
        {
            idx = 3;
        }
        else if (currentThrottle < 1f)
        {
            idx = 4;
        }
        else if (currentThrottle > .66f)
        {
            idx = 5;
        }

        int buttonIndex;
        for (int i = 1; i <= 5; i++)
        {
            // Button states used here are 2 for disabled by the current throttle limit, 1 for the
            // selected button and 0 for an available button. A disabled button stays disabled even
            // when it is the current level.
            if (m_allowedThrottleLevels[currentAllowedArrayIndex][i - 1] == false)
            {
                buttonIndex = 2;
            }
            else if (i == idx)
            {
                buttonIndex = 1;
            }
            else
            {
                buttonIndex = 0;
            }

            m_throttleButtons[i].Index = buttonIndex;

        }

    }

    /// <summary>
    /// Each of the five throttle buttons writes a fixed throttle: reverse -0.66, stop 0, then .33,
    /// .66 and full 1.0.
    /// </summary>
    public void Throttle1Pressed() { SubMovement.Instance.m_throttle = -0.66f; }
    public void Throttle2Pressed() { SubMovement.Instance.m_throttle = 0f; }
    public void Throttle3Pressed() { SubMovement.Instance.m_throttle = .33f; }
    public void Throttle4Pressed() { SubMovement.Instance.m_throttle = .66f; }
    public void Throttle5Pressed() { SubMovement.Instance.m_throttle = 1.00f; }

    public void AscendButtonDown()
    {
        m_ascendButtonStartTime = Time.realtimeSinceStartup;
    }

    public void AscendButtonReleased()
    {
        // After a long press has already run, this release only clears the flag.
        if (m_longPress == true)
        {
            m_longPress = false;
            return;
        }

        SubMovement.Ascend();

    }

    public void DiveButtonDown()
    {
        m_diveButtonStartTime = Time.realtimeSinceStartup;
    }

    public void DiveButtonReleased()
    {
        if (m_longPress == true)
        {
            m_longPress = false;
            return;
        }

        SubMovement.Dive();
    }

    public void CompassButtonPressed()
    {
        if (CameraSelect.m_currentCameraType == CameraSelect.CameraType.Chart)
        {
            return;
        }

        // Turns the sub toward the camera's current yaw. The chart view is excluded above because
        // it has no meaningful view heading.
        float angle = CameraSelect.m_currentCamera.transform.eulerAngles.y;
        if (angle < 0)
        {
            angle = 360 - angle;
        }

        m_subMovementScript.SetTouchTargetAngle(angle);
    }

    public void ViewToggleButtonPressed()
    {
        CameraSelect.ToggleCamera();
    }

    public void ScopeToggleButtonPressed()
    {
        // Flips the periscope and starts the up or down timer for the length of the periscope
        // sound, so the dial tracks the sound as it plays.
        SubMovement.Instance.m_scopeUp = !SubMovement.Instance.m_scopeUp;
        if (SubMovement.Instance.m_scopeUp)
        {
            m_periscopeUpTimer.StartTimer(SubMovement.m_periscopeSound.clip.length);
        }
        else
        {
            m_periscopeDownTimer.StartTimer(SubMovement.m_periscopeSound.clip.length);
        }
        SubMovement.m_periscopeSound.Play();
    }

    public void TorpedoTubeToggleButtonPressed()
    {
        // Flips the active tube only in SubWeapons. UpdateTorpedos brings the panel into line on
        // the next frame.
        SubWeapons.Instance.m_activeTorpedoTube = 1 - SubWeapons.Instance.m_activeTorpedoTube;
    }

    public void FireTorpedoButtonDown()
    {
        m_torpedoFireButtonStartTime = Time.realtimeSinceStartup;
    }

    public void FireTorpedoButtonReleased()
    {
        if (m_longPress == true)
        {
            m_longPress = false;
            return;
        }

        // Once the flag check passes, a short release fires a single torpedo only if the hold
        // stayed under the long-press time.
        if (Time.realtimeSinceStartup - m_torpedoFireButtonStartTime < m_buttonHoldTime)
        {
            SubWeapons.Instance.FireTorpedo();
        }
        
    }

    public void FireDeckGunButtonPressed()
    {
        SubWeapons.Instance.FireDeckGun();
    }

    public void FireDecoyButtonPressed()
    {
        // The reload timer starts only when FireDecoy reports that a decoy was used.
        bool decoyConsumed = SubWeapons.Instance.FireDecoy();
        if (decoyConsumed)
        {
            m_decoyTimer.StartTimer(SubWeapons.m_decoyLoadTime);
        }
    }

    public void CenterViewButtonPressed()
    {
        if (CameraSelect.m_currentCameraType == CameraSelect.CameraType.Chart)
        {
            // Only the chart view can be re-centered, through the map camera's CameraMove.
            GameObject mapCam = GameObject.Find("MapCamera");
            mapCam.GetComponent<CameraMove>().CenterMap();
        }

    }

    public void MenuButtonPressed()
    {
        GUIMenu.Instance.ShowMenu();
        GUIDamageMap.Instance.Close();
    }

    public void ZoomInButtonPressed()
    {
        CameraSelect.Zoom(1);   
    }

    public void ZoomOutButtonPressed()
    {
        CameraSelect.Zoom(-1);             
    }

    public void SetTimeScalebuttonText()
    {

        // Scales below 1 show a fraction sprite instead of text: the half sprite only at exactly
        // 0.5 and the quarter sprite only at exactly 0.25. At 1 and above, "Nx" text is shown:
        // green at 1, yellow above 1, and red at the maximum scale, which is checked last and
        // overrides yellow.
        bool isFraction = GameSettings.Instance.m_timeScale < 1f;

        m_timeScaleText.gameObject.SetActive(!isFraction);
        m_timeScaleHalf.gameObject.SetActive(GameSettings.Instance.m_timeScale==.5f);
        m_timeScaleQuarter.gameObject.SetActive(GameSettings.Instance.m_timeScale== .25f);
        if (!isFraction)
        {
            m_timeScaleText.text = GameSettings.Instance.m_timeScale.ToString() + "x";
            Color color = new Color(0f, .66667f, 0f);
            if (GameSettings.Instance.m_timeScale > 1f)
            {
                color = new Color(.66667f, .66667f,0f);
            }
            if (GameSettings.Instance.m_timeScale == GameSettings.m_maxTimeScale)
            {
                color = new Color(.66667f, 0f, 0f);
            }
            m_timeScaleText.color = color;
            m_timeScaleText.Commit();
        }
    }
    public void TimeScaleButtonPressed()
    {
        // The button label is refreshed right after each change, since Update never calls
        // SetTimeScalebuttonText.
        GameSettings.IncreaseTimeScale();
        SetTimeScalebuttonText();

    }

    public void TimeScaleDownButtonPressed()
    {
        GameSettings.DecreaseTimeScale();
        SetTimeScalebuttonText();


    }
    

    /// <summary>
    /// Checks, in order, the zoomed GUI camera, then the fixed GUI camera, then ships. A ship
    /// counts only in the map view, where the camera type is Chart. A touch on a ship targets it,
    /// and true tells the caller the touch was used.
    /// </summary>
    public bool TouchedGUI()
    {
        RaycastHit hit;
        Ray ray = m_GUIcam.camera.ScreenPointToRay(Input.mousePosition);

        // GUI colliders are looked for within 100 units and must carry the tag "GUI". A hit
        // records the collider's name as the last touched button.
        if (Physics.Raycast(ray, out hit, 100))
        {
            if (hit.collider.tag == "GUI")
            {
                TouchEnteredButton(hit.collider);
                return true;
            }
        }

        ray = m_GUIcamNoZoom.camera.ScreenPointToRay(Input.mousePosition);

        if (Physics.Raycast(ray, out hit, 100))
        {
            if (hit.collider.tag == "GUI")
            {
                TouchEnteredButton(hit.collider);
                return true;
            }
        }

        if (CameraSelect.m_currentCameraType == CameraSelect.CameraType.Chart)
        {
            ray = CameraSelect.m_currentCamera.camera.ScreenPointToRay(Input.mousePosition);

            // The ship ray reaches the chart camera's far clip plane and is masked to the
            // TouchShip layer. The hit still has to carry the TouchShip tag.
            if (Physics.Raycast(ray, out hit, CameraSelect.m_currentCamera.camera.farClipPlane, m_shipTouchMask))
            {
                if (hit.collider.tag == "TouchShip")
                {
                    ShipInfo shipInfo = ShipInfo.Get(hit.transform);
                    SubWeapons.Instance.TargetShip(shipInfo);
                    return true;
                }
            }
        }
            


        return false;

    }

    void TouchEnteredButton(Collider hitColl)
    {
        // Stores the touched control's object name in the public m_lastButtonTouched for other
        // code to read.
        m_lastButtonTouched = hitColl.name;
    }

    void TouchStopped()
    {

    }
}
