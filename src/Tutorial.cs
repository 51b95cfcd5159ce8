/*
 * Runs a four-chapter in-game tutorial as a chain of Unity coroutines. Each step shows text in an
 * info box, points an arrow at the control being described, and waits for the player to act. Each
 * chapter coroutine captures the current m_tutorialID when it starts and passes it with every
 * step. StartTutorial increments that ID, so an older chapter still running sees the mismatch and
 * stops touching the box, arrow, camera, convoy or damage state. DemoGUIItem runs every step,
 * while between steps the chapters spawn target ships, reset the sub and poll live game state in
 * per-frame loops; each chapter ends by starting the next, and maintenanceLoop keeps ammunition
 * and ship health topped up throughout.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Expects a scene object named "Sub" and a child transform named "Arrow", because Awake stores
/// them in static fields that Pause, Unpause, ResetSub and the pointing helpers all use directly.
/// </summary>
public class Tutorial : MonoBehaviour {

	/// <summary>
	/// The chapters run in this order because each chapter coroutine finishes by calling
	/// StartTutorial with the next value; Damage instead ends by opening the tutorial menu.
	/// </summary>
	public enum e_Tutorial { Navigation, Combat, Stealth, Damage }
	public e_Tutorial m_tutorialMode = e_Tutorial.Navigation;
	/// <summary>
	/// Chapter token compared by every step, pointer, camera switch, spawn and damage call.
	/// Example: Navigation starts with ID 1; if StartTutorial(Combat) runs mid-chapter the ID
	/// becomes 2, so Navigation's waiting step exits on its next frame and each of its later steps
	/// returns at once without showing anything.
	/// </summary>
	private int m_tutorialID = 0;

	/// <summary>
	/// One tutorial step: a coloured topic heading, body text, the name of the scene object the
	/// arrow points at, and the chapter ID it belongs to.
	/// </summary>
	public class DemoItem {
		public bool pause = false;
		public string topic;
		public string text;
		public string itemName;
		/// <summary>
		/// Chapter ID captured when the step was built; checked against m_tutorialID before the
		/// step shows and on every frame while it waits.
		/// </summary>
		public int TutorialID;
		/// <summary>
		/// Polled once per frame by DemoGUIItem to decide when the step is done; every constructor
		/// goes through Initialize, which fills it when none is given, so it is never null
		/// afterwards.
		/// </summary>
		public Func<bool> condition;
		/// <summary>
		/// Only the bool-first overload can set pause; the other two always pass false.
		/// </summary>
		public DemoItem(int tID, string Name, Func<bool> Condition, string Topic, string Text) { Initialize(false, tID, Name, Condition, Topic, Text); }
		public DemoItem(int tID, string Name, string Topic, string Text) { Initialize(false, tID, Name, null, Topic, Text); }
		public DemoItem(bool Pause, int tID, string Name, string Topic, string Text) { Initialize(Pause, tID, Name, null, Topic, Text); }
		/// <summary>
		/// When no condition is given, it builds one and calls itself again with it. The inner call
		/// stores every field including that lambda, and the outer call then stores the same lambda
		/// again on its last line.
		/// </summary>
		private void Initialize(bool Pause, int tID, string Name, Func<bool> Condition, string Topic, string Text) {
			pause = Pause;
			topic = Topic;
			itemName = Name;
			text = Text;
			TutorialID = tID;
			if (Condition == null) {
				Condition = () => false;
				// Without a name the condition is always false, so the step can only end through
				// the box's OK flag or a chapter change. With a name, the step is done once
				// GUI2D's last touched button equals that name exactly.
				if (Name != string.Empty) Condition = () => GUI2D.Instance.m_lastButtonTouched == Name;
				Initialize(Pause, tID, Name, Condition, Topic, Text);
			}
			condition = Condition;
		}
		/// <summary>
		/// Builds the box text: the topic on its own line behind a green colour marker, a switch
		/// back to white, then the body. Example: topic "Combat" and text "Hit!" give the green
		/// marker, "Combat", a newline, the white marker and "Hit!". An empty topic yields the body
		/// alone, with no markers.
		/// </summary>
		public string GetTextString() {
			string s = string.Empty;
			if (topic != string.Empty) s += Colors.ColorToHex(Color.green) + topic + "\n" + Colors.ColorToHex(Color.white);
			s += text;
			return s;
		}
	}

	/// <summary>
	/// Most recent step shown by DemoGUIItem, kept so repeatLastItem can replay it; StartTutorial
	/// sets it back to null.
	/// </summary>
	public DemoItem m_lastDemoItem = null;

	#region singleton
	/// <summary>
	/// Cached singleton, set back to null on application quit.
	/// </summary>
	private static Tutorial instance = null;
	public void OnApplicationQuit() { instance = null; }
	/// <summary>
	/// Caches the sub and arrow transforms for the static helpers, and switches game settings to
	/// the tutorial game type on Easy difficulty before any chapter runs.
	/// </summary>
	private void Awake() {
		m_sub = GameObject.Find("Sub").transform;
		m_arrow = transform.FindChild("Arrow");
		GameSettings.SetGameType(GameSettings.e_GameType.Tutorial);
		GameSettings.Instance.m_difficulty = GameSettings.e_Difficulty.Easy;
	}
	/// <summary>
	/// Speed given to every moving target this class spawns, including the four-ship convoys in the
	/// combat chapter.
	/// </summary>
	private float m_maxConvoySpeed = 7;
	/// <summary>
	/// Only the maintenance loop starts here; no chapter begins until StartTutorial is called.
	/// </summary>
	private void Start() {
		StartCoroutine(maintenanceLoop());
	}
	public static Transform m_arrow;
	private static Transform m_sub;
	/// <summary>
	/// Written only by Pause and Unpause. This is separate from the GameSettings pause that pause
	/// steps use.
	/// </summary>
	public static bool m_paused;
	/// <summary>
	/// Hides the info box and the arrow together and sets m_paused; Unpause reverses all three.
	/// </summary>
	public static void Pause() {
		GUIInfoBox.Instance.Hide();
		m_arrow.gameObject.SetActive(false);
		m_paused = true;
	}
	public static void Unpause() {
		GUIInfoBox.Instance.Unhide();
		m_arrow.gameObject.SetActive(true);
		m_paused = false;
	}
	/// <summary>
	/// Lookup order is the cached field, then a scene object named "Tutorial" carrying this
	/// component, then a newly created object of that name with the component added.
	/// </summary>
	public static Tutorial Instance {
		get {
			if (instance == null) {
				GameObject obj = GameObject.Find("Tutorial");
				if (obj) instance = obj.GetComponent<Tutorial>();
				if (instance == null) instance = new GameObject("Tutorial").AddComponent<Tutorial>();
			}
			return instance;
		}
	}
	#endregion

	/// <summary>
	/// Order matters here. The box is closed, the convoy removed and the arrow hidden while
	/// m_tutorialID still holds the old chapter's ID, because StopPointing ignores any other ID.
	/// Only then is the ID bumped, so the old chapter's coroutines, which are never stopped, fall
	/// out through their own ID checks. God mode is switched on for every chapter.
	/// </summary>
	public void StartTutorial(e_Tutorial newTutorialMode) {
		if (GUIInfoBox.Instance.m_state == GUIItem.e_State.open) GUIInfoBox.Instance.Close();
		Convoy.Destroy();
		StopPointing(m_tutorialID);
		m_lastDemoItem = null;
		m_tutorialID++;
		GameSettings.Instance.m_godMode = true;
		switch (newTutorialMode) {
			case e_Tutorial.Navigation: StartCoroutine(NavigationTutorial()); break;
			case e_Tutorial.Combat: StartCoroutine(CombatTutorial()); break;
			case e_Tutorial.Stealth: StartCoroutine(StealthTutorial()); break;
			case e_Tutorial.Damage: StartCoroutine(DamageTutorial()); break;
		}
	}

	/// <summary>
	/// Puts the sub into a known state for a chapter section: chosen target depth, zero throttle
	/// and touch angle, no linear or angular velocity, cleared trails, no rotation, normal time
	/// scale and a freshly selected camera.
	/// </summary>
	private static void ResetSub(int tID, int depthIndex) {
		SubMovement.SetTargetDepthIndex(depthIndex);
		SubMovement.Instance.m_throttle = 0;
		SubMovement.m_touchTargetAngle = 0;

		m_sub.rigidbody.velocity = Vector3.zero;
		m_sub.rigidbody.angularVelocity = Vector3.zero;
		// The sub is teleported below, so the wake and wave generators under it are cleared first.
		WakeGenerator[] wakes = m_sub.GetComponentsInChildren<WakeGenerator>();
		WaveGenerator[] waves = m_sub.GetComponentsInChildren<WaveGenerator>();
		foreach (WakeGenerator wakeGenerator in wakes) wakeGenerator.Clear();
		foreach (WaveGenerator waveGenerator in waves) waveGenerator.Clear();

		// The y value comes from SubMovement.m_depthTargets at the given index; x and z are always
		// 0.
		Vector3 targetDepth = new Vector3(0, SubMovement.m_depthTargets[depthIndex], 0);
		m_sub.position = targetDepth;
		m_sub.rotation = Quaternion.identity;
		SubMovement.Instance.rotationy = 0;
		// Restores the normal time scale, which the player can change with the time scale button.
		GameSettings.ResetTimeScale();

		// Depth index 0 gets the bridge camera and every other index gets the periscope. Stealth
		// starts with index 0; Combat and Damage start with index 1.
		CameraSelect.CameraType camType = CameraSelect.CameraType.Periscope;
		if (depthIndex == 0) camType = CameraSelect.CameraType.Bridge;
		CameraSelect.SelectCamera(camType);
		CameraSelect.Reset1PCamera();
	}

	/// <summary>
	/// Runs for the object's lifetime, checking every two seconds of scaled game time. Torpedoes
	/// below 18 are refilled to 20 and shells below 5 to 165. Any convoy ship under 10000 health is
	/// raised to 10000. Example: 17 torpedoes becomes 20, while 18 or 19 are left alone until they
	/// drop further.
	/// </summary>
	IEnumerator maintenanceLoop() {
		while (true) {
			if (SubWeapons.Instance.m_torpedoCount < 18) SubWeapons.Instance.m_torpedoCount = 20;
			if (SubWeapons.Instance.m_shellCount < 5) SubWeapons.Instance.m_shellCount = 165;
			foreach (ShipInfo ship in Convoy.Instance.m_convoyShips) {
				if (ship.Health < 10000) ship.Health = 10000;
			}
			yield return new WaitForSeconds(2);
		}
	}

	/// <summary>
	/// Shows the arrow from a fixed docked point, aimed at the named scene object, and stops it at
	/// 90% of the distance so the tip sits short of the target. A stale chapter ID or a missing
	/// object does nothing, leaving any earlier arrow as it was.
	/// </summary>
	private static void PointAtGUIItem(int tID, string objectName) {
		if (tID != Tutorial.Instance.m_tutorialID) return;
		GameObject obj = GameObject.Find(objectName);
		if (obj == null) return;

		// Every pointing starts from this same fixed point, (640,400,0).
		Vector3 dockedPosition = new Vector3(640, 400, 0);
		m_arrow.gameObject.SetActive(true);
		m_arrow.transform.position = dockedPosition;

		Vector3 target = obj.transform.position;
		// With a collider the arrow aims at the centre of its bounds; otherwise it aims at the
		// transform position.
		if (obj.collider) target = obj.collider.bounds.center;
		float dist = Vector3.Distance(dockedPosition, target);

		// LookAt turns the arrow's forward axis toward the target, using world forward as up, and
		// Translate then moves along that local forward axis. Example: docked at (640,400,0) with
		// the target at (640,100,0), dist is 300, so the arrow moves 270 units and ends at
		// (640,130,0).
		m_arrow.transform.LookAt(target, Vector3.forward);
		m_arrow.transform.Translate(Vector3.forward * dist * 0.9f);
	}
	/// <summary>
	/// Only the current chapter may hide the arrow, so a stale step finishing late cannot hide an
	/// arrow the new chapter is showing.
	/// </summary>
	private static void StopPointing(int tID) {
		if (tID != Tutorial.Instance.m_tutorialID) return;
		m_arrow.gameObject.SetActive(false);
	}

	/// <summary>
	/// A green solution needs torpedoes enabled and a targeting accuracy of 1.0 or more. The combat
	/// chapter uses it both to decide whether to show a hint and as a wait condition.
	/// </summary>
	private static bool GreenTargetSolution() {
		return (SubWeapons.Instance.m_torpedosEnabled && SubWeapons.Instance.m_targetAccuracy >= 1.0f);
	}

	/// <summary>
	/// Replays the last step with the default box size. If the chapter has moved on, the step's ID
	/// check makes the replay exit at once. A button step waits for a fresh touch, because
	/// DemoGUIItem cleared the last touched button when the step first finished.
	/// </summary>
	public void repeatLastItem() {
		if (m_lastDemoItem != null) StartCoroutine(DemoGUIItem(m_lastDemoItem));
	}

	/// <summary>
	/// Step runner. A stale step returns before doing anything. Otherwise it records the step for
	/// replay, pauses for pause steps, points the arrow and shows the box. It then polls every
	/// frame for one of three exits: the chapter changed, the condition became true, or the box's
	/// OK flag is set.
	/// </summary>
	IEnumerator DemoGUIItem(DemoItem item, Vector2 size, int xOffset) {
		if (item.TutorialID != m_tutorialID) yield break;
		m_lastDemoItem = item;
		// Pause steps call GameSettings' Pause before showing, and Unpause on both exit paths
		// below.
		if (item.pause) GameSettings.Instance.Pause();
		PointAtGUIItem(item.TutorialID, item.itemName);
		// Size and xOffset come from whichever wrapper started the step.
		GUIInfoBox.Instance.Show(item.GetTextString(), size, xOffset);
		while (item.TutorialID == m_tutorialID && !item.condition.Invoke() && !GUIInfoBox.Instance.m_OK) {
			yield return 0;
		}
		// A step of a chapter that is no longer current ends without touching the new chapter's box.
		if (item.TutorialID != m_tutorialID) {
			// A pause step still lifts its game pause here, so the game does not stay frozen under
			// the new chapter.
			if (item.pause) GameSettings.Instance.Unpause();
			yield break;
		}
		// Normal completion: the arrow and box go away first, then a half-second gap passes with
		// the game still paused for pause steps.
		StopPointing(item.TutorialID);
		GUIInfoBox.Instance.Close();

		yield return StartCoroutine(0.5f.WaitForSeconds());

		if (item.pause) GameSettings.Instance.Unpause();
		// The arrow is hidden again after the wait; like the earlier call, this only acts while
		// the step's chapter is still current.
		StopPointing(item.TutorialID);
		// Clearing the last touched button stops the next step that names the same button from
		// completing at once on the old touch. Navigation's two consecutive "Compass" steps rely
		// on this.
		GUI2D.Instance.m_lastButtonTouched = null;
		yield return 0;
	}

	/// <summary>
	/// Default box size with no offset. The wrapper yields until the inner step finishes, so
	/// chapters can chain steps with yield return.
	/// </summary>
	IEnumerator DemoGUIItem(DemoItem item) { yield return StartCoroutine(DemoGUIItem(item, GUIInfoBox.m_defaultSize, 0)); }
	/// <summary>
	/// Larger 800x600 box shifted by -100, used by every damage chapter step.
	/// </summary>
	IEnumerator DemoGUIItem2(DemoItem item) { yield return StartCoroutine(DemoGUIItem(item, new Vector2(800, 600), -100)); }

	/// <summary>
	/// Clears the latest headline first so an earlier notification cannot satisfy the wait. Each
	/// frame it then tests whether the headline contains any keyword, ignoring case. Example: with
	/// keywords "Spotted" and "Shell Incoming", a headline "SHELL INCOMING" matches through the
	/// second keyword. With no keywords the wait never ends.
	/// </summary>
	IEnumerator WaitForNotification(params string[] keywords) {
		Notifications.m_latestHeadline = string.Empty;
		bool triggered = false;
		while (!triggered) {
			foreach (string keyword in keywords) {
				if (Notifications.m_latestHeadline.ToLower().Contains(keyword.ToLower())) { triggered = true; }
			}
			// After a match the loop still yields one frame before returning.
			yield return 0;
		}
	}

	/// <summary>
	/// Counts convoy ships whose own target accuracy is exactly 1.0, which tells the combat chapter
	/// how many solutions the player holds at the same moment.
	/// </summary>
	private int GetTargetedShipCount() {
		int count = 0;
		foreach (ShipInfo ship in Convoy.Instance.m_convoyShips) {
			if (ship.m_targetAccuracy == 1.0f) count++ ;
		}
		return count;
	}

	/// <summary>
	/// Gated camera switch, so a replaced chapter cannot change the new chapter's view.
	/// </summary>
	private void SwitchCameras(int tID, CameraSelect.CameraType cType) {
		if (tID != m_tutorialID) return;
		CameraSelect.SelectCamera(cType);
	}

	/// <summary>
	/// Replaces the whole convoy with a single transport on the "WaypointsPatrolLine" waypoints and
	/// returns its ShipInfo. A moving ship uses m_maxConvoySpeed (7); a stationary one gets 0.01
	/// rather than 0. The chosen speed is applied to the convoy, the ship's max speed and its
	/// current speed, and the position is then set on the ship directly.
	/// </summary>
	private ShipInfo CreateSingleTransport(Vector3 position, bool stationary) {
		Convoy.Destroy();
		Convoy.Instance.Create(position, 90, new Vector2(1, 0), 0);
		Convoy.GetWaypointsFromScene("WaypointsPatrolLine");

		// Only the first ship in the new convoy is configured and returned.
		ShipInfo ship = Convoy.Instance.m_convoyShips[0];
		float shipSpeed = m_maxConvoySpeed;
		if (stationary) shipSpeed = 0.01f;
		Convoy.Instance.SetSpeed(shipSpeed);
		ship.maxSpeed = shipSpeed;
		ship.Speed = shipSpeed;
		ship.transform.position = position;

		return ship;
	}
	/// <summary>
	/// Same pattern for a single escort, with different Create arguments. Only the stationary case
	/// changes speed, so a moving escort keeps whatever speed Create gave it.
	/// </summary>
	private ShipInfo CreateSingleEscort(Vector3 position, bool stationary) {
		Convoy.Destroy();
		Convoy.Instance.Create(position, 90, new Vector2(0, 1));
		Convoy.GetWaypointsFromScene("WaypointsPatrolLine");

		ShipInfo destroyer = Convoy.Instance.m_convoyShips[0];
		if (stationary) { Convoy.Instance.SetSpeed(0.01f); destroyer.maxSpeed = 0.01f; destroyer.Speed = 0.01f; }
		destroyer.transform.position = position;

		return destroyer;
	}

	/// <summary>
	/// First chapter: a fixed list of steps, mostly separated by one-second gaps. Named steps
	/// finish when that button is touched or OK is pressed; unnamed steps finish only through OK.
	/// This chapter neither resets the sub nor spawns ships.
	/// </summary>
	IEnumerator NavigationTutorial() {
		Debug.Log("NavigationTutorial()");
		// Captured once; every step below carries this value, so the whole chapter goes quiet as
		// soon as StartTutorial bumps the ID.
		int tID = m_tutorialID;
		yield return StartCoroutine(1f.WaitForSeconds());
		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, string.Empty, "Navigation", "Learn to maneuver your submarine.")));

		yield return StartCoroutine(1f.WaitForSeconds());
		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, string.Empty, "Navigation: Looking around", "This is your periscope view. pan left and right by touching the middle of the screen and dragging left or right.")));

		yield return StartCoroutine(1f.WaitForSeconds());
		// Finishes as soon as the player touches the left rudder button, so the lesson advances on
		// the action itself.
		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, "RudderLeft", "Navigation: Turning", "To actually turn your boat, hold down the left or right arrow button.\nYour view will remain pointed at the same angle while your sub rotates.")));

		yield return StartCoroutine(1f.WaitForSeconds());
		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, "Compass", "Navigation: Compass", "in this view, the compass shows what direction your sub is pointed relative to where you're looking.\n The green pie-slice is your view, with the sub symbol rotated under it.")));

		yield return StartCoroutine(1f.WaitForSeconds());
		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, "Compass", "Navigation: Compass", "Tip: Tap the compass to automatically turn your sub to face the direction you're currently looking.")));

		yield return StartCoroutine(1f.WaitForSeconds());
		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, "ZoomIn", "Navigation: Zooming In", "To zoom your view in and out, use the +/- buttons.")));

		yield return StartCoroutine(1f.WaitForSeconds());
		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, "ThrottleButton2", "Navigation: Speed", "Control the speed of your sub with the throttle controls along the right side of the screen.")));

		yield return StartCoroutine(1f.WaitForSeconds());
		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, "ThrottleButton3", "Navigation: Speed", "Tip: You can turn faster when the sub is moving forward or backward.")));

		yield return StartCoroutine(1f.WaitForSeconds());
		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, "ThrottleButton5", "Navigation: Speed", "Tap this for flank speed, the fastest your sub can go.\nWhen submerged, your top speed is only half as fast as when surfaced.")));

		yield return StartCoroutine(1f.WaitForSeconds());
		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, "ThrottleButton1", "Navigation: Speed", "Tap here to reverse your sub.\nYour reverse speed is about half your top forward speed.")));

		yield return StartCoroutine(1f.WaitForSeconds());
		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, "Dive", "Navigation: Depth", "To dive, tap the dive button to lower your target depth. Tap it multiple times to go deeper.")));

		yield return StartCoroutine(1f.WaitForSeconds());
		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, "Ascend", "Navigation: Depth", "To ascend, tap the ascend button to raise your target depth.")));

		yield return StartCoroutine(1f.WaitForSeconds());
		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, "DepthTarget", "Navigation: Depth", "Your sub will always try to dive or ascend until it reaches this target depth.\nA target depth of 0 will cause your sub to surface.")));

		yield return StartCoroutine(1f.WaitForSeconds());
		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, "DepthGauge10s", "Navigation: Depth", "Your current depth is displayed here.\nThe red light will flash to warn when you're approaching dangerous pressure levels.")));

		// No gap before this step. Once the view button has been touched or OK pressed, the camera
		// is forced to the chart view.
		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, "ViewToggle", "Navigation: Views", "Touch the button at the bottom left corner to switch between the periscope view and the tactical chart view.")));
		SwitchCameras(tID, CameraSelect.CameraType.Chart);

		yield return StartCoroutine(1f.WaitForSeconds());
		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, string.Empty, "Navigation: Chart View", "This is your chart view. it can provide a more useful tactical overview.\n\nthis is also the only view available when your periscope is underwater.")));

		// Each chart-view step is followed by another forced switch to the chart camera, so
		// whatever view the player picked during a step, the next step starts in chart view.
		SwitchCameras(tID, CameraSelect.CameraType.Chart);

		yield return StartCoroutine(1f.WaitForSeconds());
		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, string.Empty, "Navigation: Chart View", "To turn in Chart view, just tap any empty space on the chart. Your sub will turn to face that point.\nA sweep indicator on your sub will show how far it has left to turn.")));

		SwitchCameras(tID, CameraSelect.CameraType.Chart);

		yield return StartCoroutine(1f.WaitForSeconds());
		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, string.Empty, "Navigation: Chart View", "touch and drag anywhere on the chart to pan your view around.")));

		SwitchCameras(tID, CameraSelect.CameraType.Chart);

		yield return StartCoroutine(1f.WaitForSeconds());
		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, "ZoomIn", "Navigation: Chart View", "To zoom in and out, use the +/- buttons.\n\nYou can also use two fingers to pinch-zoom.")));

		SwitchCameras(tID, CameraSelect.CameraType.Chart);

		yield return StartCoroutine(1f.WaitForSeconds());
		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, "CenterView", "Navigation: Chart View", "In addition to the usual zoom in/out buttons, chart view also has a button to center the view on your sub.")));

		yield return StartCoroutine(1f.WaitForSeconds());
		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, "TimeScale", "Navigation: Time Dilation", "If you're just waiting for a convoy to move into position, you can accelerate time with this button. Touch below it to slow down time.")));

		yield return StartCoroutine(1f.WaitForSeconds());
		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, string.Empty, "Navigation", "Those are the basics for navigating your submarine. Now it's time for some combat!")));

		yield return StartCoroutine(1f.WaitForSeconds());
		// Checked before chaining, so a chapter that has already been replaced does not start
		// Combat over the current one.
		if (tID != m_tutorialID) yield break;
		StartTutorial(e_Tutorial.Combat);
		yield return 0;
	}

	/// <summary>
	/// Second chapter. It moves the sub to depth index 1, spawns a series of targets, and waits on
	/// live game state between steps: a target being selected, green solutions, torpedo
	/// notifications, fired spreads, tube switches, camera, depth, the deck gun LED and shell hits.
	/// </summary>
	IEnumerator CombatTutorial() {
		Debug.Log("CombatTutorial()");
		int tID = m_tutorialID;
		// Read once and reused for both four-ship convoys below.
		Vector3 startPos = GameObject.Find("ConvoyStartPoint").transform.position;

		yield return StartCoroutine(1f.WaitForSeconds());
		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, string.Empty, "Combat", "Learn how to fight other ships and defend your sub.")));

		// After the opening step, the sub moves to depth index 1, which gives the periscope
		// camera.
		ResetSub(tID, 1);
		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, string.Empty, "Combat", "For this, we'll need something to shoot at. Hang on while I spawn a victim for you...")));

		// Spawns are guarded by the chapter check because they destroy and replace the convoy,
		// which a newer chapter may already be using.
		if (tID != m_tutorialID) yield break;
		// Stationary transport at (-400,0,1000), which the following text describes as ahead and
		// to the left.
		CreateSingleTransport(new Vector3(-400, 0, 1000), true);

		yield return StartCoroutine(1f.WaitForSeconds());
		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, string.Empty, "Combat", "Okay, you should now see a transport ship ahead and to the left. Pan your view left (touch and drag the view) until the ship is in the center of the screen.")));

		while (SubWeapons.Instance.m_targetObject == null) yield return 0;
		// Three seconds pass after any target is selected before the marker step appears.
		yield return StartCoroutine(3f.WaitForSeconds());
		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, string.Empty, "Combat", "When your periscope view is centered on a ship, you'll see a yellow marker pop up above it. This indicator marks your currently targeted ship.")));

		yield return StartCoroutine(3f.WaitForSeconds());
		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, "ShipInfoCard", "Combat", "As your crew studies the targeted ship, you'll see info on it appear in this box. They'll start with the most useful data (speed, heading, etc.), but eventually you'll know everything about it, right down to its name.")));

		yield return StartCoroutine(1f.WaitForSeconds());
		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, string.Empty, "Combat: Torpedo Fire Solutions", "Your crew will also be trying to calculate a torpedo fire solution for that ship; that's the direction you would need to fire a torpedo in order to intercept the ship at its current course and speed.")));

		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, "TorpedoSolutionBar", "Combat: Torpedo Fire Solutions", "The progress of calculating a fire solution is displayed on this bar. If it fills up and turns green, the next torpedo you fire should intercept the targeted ship.")));
		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, "TorpedoSolutionBar", "Combat: Torpedo Fire Solutions", "Or, if the progress bar turns red, that means that there is no solution for hitting the ship.\nthe bar will give you an explanation for why that is.")));
		yield return StartCoroutine(1f.WaitForSeconds());

		// The compass hint appears only when the sub is not already lined up; either way the
		// chapter waits for a green solution before asking the player to fire.
		if (!GreenTargetSolution()) {
			yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, "Compass", "Combat: Torpedo Fire Solutions", "Currently, the targeted ship is too far to the left of your torpedo tube's fire arc.\n Tap the Compass button to turn your sub toward the target ship.")));
			while (!GreenTargetSolution()) yield return 0;
		}

		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, "TorpedoFireButton", "Combat: Torpedo Fire Solutions", "Good, you have a green torpedo target solution.\nGo ahead and tap the red fire button to launch a torpedo.")));
		// Progress depends on a headline containing "Torpedo", not on the ship being hit.
		yield return StartCoroutine(WaitForNotification("Torpedo"));
		yield return StartCoroutine(1f.WaitForSeconds());

		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, string.Empty, "Combat: Torpedo Fire Solutions", "Hit!\nNot that it would be possible to miss a stationary target at this range, but it's still exciting.")));
		yield return StartCoroutine(2f.WaitForSeconds());

		if (tID != m_tutorialID) yield break;
		// Moving transport further left at (-1000,0,1000), travelling at m_maxConvoySpeed along
		// the patrol line.
		CreateSingleTransport(new Vector3(-1000, 0, 1000), false);
		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, string.Empty, "Combat: Torpedo Fire Solutions", "the fire solution calculator is especially helpful with a moving target. I've spawned a new transport, this time moving. Try to get a green target lock and hit it.")));
		yield return StartCoroutine(WaitForNotification("Torpedo"));
		yield return StartCoroutine(1f.WaitForSeconds());

		if (tID != m_tutorialID) yield break;
		Convoy.Destroy();
		// Replaces the target with the convoy the next step calls a 4-ship convoy, started at the
		// scene's start point and moving at m_maxConvoySpeed on the "WaypointsCircle" waypoints.
		Convoy.Instance.Create(startPos, 90, new Vector2(4, 0), 1);
		Convoy.Instance.SetSpeed(m_maxConvoySpeed);
		Convoy.GetWaypointsFromScene("WaypointsCircle");
		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, string.Empty, "Combat: Torpedo Fire Solutions", "Very good. Now lets try to manage multiple fire solutions. I have created a 4-ship convoy; see if you can get a target lock on one of them.")));
		if (tID != m_tutorialID) yield break;
		while (!GreenTargetSolution()) yield return 0;
		// Ships already locked are remembered, so the next wait only accepts a different ship.
		List<ShipInfo> targetedShips = new List<ShipInfo>();
		targetedShips.Add(SubWeapons.Instance.m_targetShipInfo);

		yield return StartCoroutine(1f.WaitForSeconds());
		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, string.Empty, "Combat: Torpedo Fire Solutions", "Good, now pan to a different ship and get a target lock on it.")));
		while (true) {
			// The target must exist, be fully solved and be missing from the list; locking the
			// first ship again does not count.
			if (SubWeapons.Instance.m_targetShipInfo && SubWeapons.Instance.m_targetShipInfo.m_targetAccuracy == 1.0f && !targetedShips.Contains(SubWeapons.Instance.m_targetShipInfo)) break;
			yield return 0;
		}
		targetedShips.Add(SubWeapons.Instance.m_targetShipInfo);

		yield return StartCoroutine(1f.WaitForSeconds());
		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, string.Empty, "Combat: Torpedo Fire Solutions", "Very good.\na torpedo solution will remain useful for a little while, then will begin to gradually decay over time.")));
		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, string.Empty, "Combat: Torpedo Fire Solutions", "Try looking back and forth between between two ships to maintain both torpedo solutions.")));

		while (GetTargetedShipCount() < 2) yield return 0;
		// The count is taken across the whole convoy each frame, so two solutions must be held at
		// the same moment to pass the wait before this step.
		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, string.Empty, "Combat: Torpedo Fire Solutions", "Great, now try adding a third ship.")));

		// Hint escalation. The timer adds scaled frame time only while polling, so time spent with
		// a hint box open does not count. Each time it passes 15 seconds, the next hint shows and
		// the timer restarts. After the third hint (index 2), the wait gives up with success
		// false. Example: with no third lock, hints 0, 1 and 2 appear after about 15, 30 and 45
		// seconds of polling, then the loop breaks.
		float waitTimer = 0;
		bool success = true;
		List<string> hints = new List<string>();
		hints.Add("This is a tricky job; pick three ships, then keep rotating your periscope view to cycle through them.");
		hints.Add("Ignore any other ships besides the three you're interested in. As soon as your targeting bar is full, move to the next ship.");
		hints.Add("Okay, we'll skip that for now, but you should come back and try it again later; it's a valuable skill to have in combat.");
		int hintIdx = 0;
		while (GetTargetedShipCount() < 3) {
			waitTimer += Time.deltaTime;
			if (waitTimer > 15) {
				yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, string.Empty, "Combat: Torpedo Fire Solutions", hints[hintIdx])));
				waitTimer = 0;
				if (hintIdx >= 2) { success = false; break; }
				hintIdx++;
			}
			yield return 0;
		}

		yield return StartCoroutine(0.5f.WaitForSeconds());
		// The praise step only follows a real three-ship lock; giving up after the hints goes
		// straight on.
		if (success) {
			yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, string.Empty, "Combat: Torpedo Fire Solutions", "Excellent, you have solutions calculated for three ships.\nThis means you could launch a series of torpedoes in rapid succession, taking out multiple ships quickly and giving you more time to escape.")));
			yield return StartCoroutine(2f.WaitForSeconds());
		}

		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, "TorpedoFireButton", "Combat: Torpedoes", "If you can't wait for a computed solution, you can still try firing directly. Without a targeting solution, the torpedo will just travel straight toward where you were looking at the time you fired.")));
		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, "TorpedoFireButton", "Combat: Torpedoes", "If the Torpedo Fire button light is red, that means your current view angle is outside the fire arc of your torpedo tube. Just like with the fire solution calculator, you can use the Compass button to reorient your sub.")));
		yield return StartCoroutine(2f.WaitForSeconds());


		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, string.Empty, "Combat: Torpedo spreads", "With or without a firing solution, sometimes you need to hedge your odds of hitting a ship. For those moments, there is the torpedo spread, which fires 3 torpedoes with 3 degrees of separation between each.")));
		// Baseline of spreads fired so far; the wait below needs one more than this, however many
		// spreads were counted before.
		int spreadsFired = GameStats.currentConvoy.spreadsFired;
		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, "TorpedoFireButton", "Combat: Torpedo spreads", "You can fire a spread by holding down the torpedo fire button for a few seconds.\nGive it a try.")));
		while (GameStats.currentConvoy.spreadsFired < (spreadsFired+1)) yield return 0;
		yield return StartCoroutine(8f.WaitForSeconds());
		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, string.Empty, "Combat: Torpedo spreads", "This is a costly move because you have limited torpedoes; but when an angry destroyer is bearing down on you, it can mean the difference between life and death.")));

		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, "TorpedoCount", "Combat: Torpedoes", "When in combat, keep an eye on how many torpedoes you have left. Larger ships take more to sink, and you do not want to run out of ammo in the middle of a battle.")));
		yield return StartCoroutine(2f.WaitForSeconds());

		// Points at the aft tube lights when tube 1 is active, otherwise at the bow lights.
		string target = "TorpedoTubeBowLEDs";
		if (SubWeapons.Instance.m_activeTorpedoTube == 1) target = "TorpedoTubeAftLEDs";

		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, target, "Combat: Torpedo tubes", "These lights indicate how many torpedo tubes are ready to fire. If an indicator is flashing green, then that tube is still being loaded with a new torpedo.")));

		if (tID != m_tutorialID) yield break;
		// Stationary transport at (0,0,-1000), behind the sub for the aft-tube lesson.
		CreateSingleTransport(new Vector3(0, 0, -1000), true);

		// After this step the chapter waits until the active tube index becomes nonzero, which the
		// next step attributes to the crew switching to the aft tube.
		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, string.Empty, "Combat: Torpedo tubes", "In addition to the multiple bow torpedo tubes, your sub also has a single aft tube.\nSpin your view around and take a look behind you.")));
		while (SubWeapons.Instance.m_activeTorpedoTube == 0) yield return 0;
		yield return StartCoroutine(1f.WaitForSeconds());
		
		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, "TorpedoToggleSwitch", "Combat: Torpedo tubes", "Did you notice that as soon as you targeted that ship behind you, your crew automatically switched your controls to the aft tube? They're a smart crew. Maybe too smart; you'd better keep a close eye on them.")));
		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, "TorpedoToggleSwitch", "Combat: Torpedo tubes", "You can also manually switch between the bow and aft tubes with this toggle switch.")));
		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, "TorpedoFireButton", "Combat: Torpedo tubes", "Go ahead and fire at that ship behind you using your aft torpedo tube.\nTeach him not to try and sneak up on you like that.")));
		yield return StartCoroutine(WaitForNotification("Torpedo"));
		yield return StartCoroutine(2f.WaitForSeconds());

		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, "NotificationBar", "Combat: Notifications", "Good, you showed him.\nBy the way, you've probably noticed this notification bar at the top of the screen. it will let you know when important things happen, even if they occur off-screen.")));
		yield return StartCoroutine(1f.WaitForSeconds());

		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, string.Empty, "Combat: Torpedo Range", "Some final info on torpedoes:\nA) they have a range of about 4000m before they will run out of power and sink. Good luck hitting anything at that range, though; Beyond 3000m is more luck than accuracy.")));
		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, string.Empty, "Combat: Torpedo Range", "B) To prevent them from damaging their own sub, their warheads only arm after they've travelled 250m. This means they won't detonate if they hit a ship closer than that.")));
		yield return StartCoroutine(2f.WaitForSeconds());



		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, string.Empty, "Combat: Chart View", "Torpedoing ships through the periscope is great fun, but sometimes you need more tactical information than the periscope gives you.\nFor that, we have chart view.")));
		// The prompt appears only when not already in chart view. The button step ends on a touch,
		// and the chapter then waits until the camera really is the chart camera.
		if (CameraSelect.m_currentCameraType != CameraSelect.CameraType.Chart) {
			yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, "ViewToggle", "Combat: Chart View", "Switch to your chart view now to see more tactical data.")));
			// The step hid the arrow when it closed, so the arrow is shown again on the button for
			// the duration of the wait.
			PointAtGUIItem(tID, "ViewToggle");
			while (CameraSelect.m_currentCameraType != CameraSelect.CameraType.Chart) yield return 0;
			StopPointing(tID);
		}
		if (tID != m_tutorialID) yield break;
		// Resets to tube 0 and spawns a fresh convoy like the earlier one, which also removes the
		// transport behind the sub.
		SubWeapons.Instance.m_activeTorpedoTube = 0;
		Convoy.Destroy();
		Convoy.Instance.Create(startPos, 90, new Vector2(4, 0), 1);
		Convoy.Instance.SetSpeed(m_maxConvoySpeed);
		Convoy.GetWaypointsFromScene("WaypointsCircle");
		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, string.Empty, "Combat: Chart View", "In chart view, you touch the ship you want to target.\nTarget a ship now.")));
		while (SubWeapons.Instance.m_targetObject == null) yield return 0;

		yield return StartCoroutine(1f.WaitForSeconds());
		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, string.Empty, "Combat: Chart View", "Even when you aren't personally looking through the periscope, the torpedo solution system works exactly the same here as when you're targeting through the periscope.")));

		yield return StartCoroutine(1f.WaitForSeconds());
		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, string.Empty, "Combat: Chart View", "But much of the time when you're in combat, you are below periscope depth. Without a visual fix on the target, your crew can't calculate a torpedo solution.")));
		if (tID != m_tutorialID) yield break;
		// A target depth index of 3 or deeper counts as deep enough. Shallower settings get the
		// dive prompt and an arrow until the index reaches 3.
		if (SubMovement.m_targetDepthIndex < 3) {
			yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, "Dive", "Combat: Chart View", "Take your boat down to 50m now to simulate actual combat conditions.")));
			PointAtGUIItem(tID, "Dive");
			while (SubMovement.m_targetDepthIndex < 3) yield return 0;
			StopPointing(tID);
		}

		yield return StartCoroutine(2f.WaitForSeconds());
		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, string.Empty, "Combat: Chart View", "At any depth below 10m torpedo solutions are unavailable, so you have to manually target ships. for this, chart view has some visual aids. First, the range rings radiating out from your sub give you a quick overview of enemy ship distances.")));
		yield return StartCoroutine(2f.WaitForSeconds());
		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, string.Empty, "Combat: Chart View", "Also, note the red line with the time markers extending out from the front of the targeted ship. This lets you know approximately where that ship will be at those times.")));
		yield return StartCoroutine(2f.WaitForSeconds());
		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, string.Empty, "Combat: Chart View", "A similar (but yellow) line extends from the front of your sub. This shows you where your torpedo would be at those times, if you were to fire one this instant.")));

		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, string.Empty, "Combat: Chart View", "By noting where those two lines intersect, and making sure the yellow and red times near that intersection are close, you can greatly improve your chances of hitting what you're aiming at.")));
		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, "TorpedoFireButton", "Combat: Chart View", "Try using the range lines to hit one of the target ships now.")));
		yield return StartCoroutine(WaitForNotification("Torpedo"));

		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, string.Empty, "Combat: Chart View", "Nice shot!\nManual torpedo targeting is far from easy, but the better you are at it, the more chance of survival you have once you get into combat.")));
		yield return StartCoroutine(2f.WaitForSeconds());


		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, string.Empty, "Combat: Deck Gun", "In addition to torpedoes, your u-boat is armed with a formidable 88mm deck gun. This weapon is especially useful for sinking unprotected transports without using up valuable torpedoes.")));
		// Two different thresholds apply here. The ascend prompt only shows when the sub is below
		// y -1, but the wait only holds while it is below -2. Example: at y -1.5 the prompt
		// appears, yet the wait passes at once.
		if (m_sub.position.y < -1) yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, "Ascend", "Combat: Deck Gun", "Surface your boat now to learn how to use the deck gun.")));
		while (m_sub.position.y < -2) yield return 0;
		yield return StartCoroutine(0.5f.WaitForSeconds());
		if (tID != m_tutorialID) yield break;
		// Bridge view is required before the deck gun steps; it is prompted and pointed the same
		// way as the chart-view check above.
		if (CameraSelect.m_currentCameraType != CameraSelect.CameraType.Bridge) {
			yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, "ViewToggle", "Combat: Chart View", "Switch to the bridge view now that you're on the surface.\nThe deck gun is only usable from bridge view.")));
			PointAtGUIItem(tID, "ViewToggle");
			while (CameraSelect.m_currentCameraType != CameraSelect.CameraType.Bridge) yield return 0;
			StopPointing(tID);
		}

		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, "DeckGunTimer", "Combat: Deck Gun", "When you first surface, it takes some time for your crew to make the gun ready for combat. This rotary timer will show you how much longer they need before you can fire.")));
		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, string.Empty, "Combat: Deck Gun", "While the crew is prepping the deck gun, let's go over the basics.\n The deck gun is an artillery cannon, firing shells with 9kg warheads over distances up to 3000m.")));
		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, string.Empty, "Combat: Deck Gun", "Your gun crew will manage the vertical arc of the gun, making sure the shell travels the correct distance to your target. Your job is the left/right aiming, and making sure you lead a fast-moving target.")));
		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, string.Empty, "Combat: Deck Gun", "Fire accuracy drops rapidly beyond about 2000m. You'll still land some hits on your targets, but you'll waste a lot more shells to do so.")));

		// After this step the chapter waits for the deck gun LED to turn green before asking for a
		// shot.
		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, "ZoomIn", "Combat: Deck Gun", "When your sub is surfaced, you will be standing on the bridge rather than using the periscope.\nTip: tap the Zoom in button to use your binoculars: they have a crosshair that makes it easier to line up shots.")));

		while (GUI2D.Instance.m_deckGunLED.m_color != LEDController.LEDColor.Green) yield return 0;
		yield return StartCoroutine(1f.WaitForSeconds());

		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, "DeckGunTimer", "Combat: Deck Gun", "Okay, you have a green light on your deck gun, so it looks like the gun crew is ready whenever you are. See if you can land a shell on one of the target ships.")));

		// Shell-hit baseline: the first wait needs one hit past it and the second needs four.
		// Example: a baseline of 10 ends the first wait at 11 and the second at 14, so three more
		// hits after the first.
		int shellsHit = GameStats.currentConvoy.shellsHit;
		while (GameStats.currentConvoy.shellsHit <= shellsHit) yield return 0;
		yield return StartCoroutine(1f.WaitForSeconds());

		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, string.Empty, "Combat: Deck Gun", "Well done! Keep in mind that shells don't do nearly as much damage as torpedoes, so it takes a lot more of them to sink a ship. Try to score a few more hits. Don't be afraid to fire up the diesels and maneuver in closer, too.")));

		while (GameStats.currentConvoy.shellsHit < shellsHit+4) yield return 0;
		yield return StartCoroutine(1f.WaitForSeconds());
		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, string.Empty, "Combat: Deck Gun", "Looks like you've got the hang of it. Let's move on to stealth and avoidance tactics.")));
		// Chapter check before chaining to Stealth, as at the end of Navigation.
		if (tID != m_tutorialID) yield break;
		StartTutorial(e_Tutorial.Stealth);
		yield return 0;
	}

	/// <summary>
	/// Third chapter, in three setups. First, a surfaced approach to a distant stationary escort.
	/// Second, a periscope-depth approach to a closer one. Third, an escort made to hunt the sub so
	/// that sonar, decoys and depth charges can be shown. Steps built with true first freeze the
	/// game while their box is open.
	/// </summary>
	IEnumerator StealthTutorial() {
		Debug.Log("StealthTutorial()");
		int tID = m_tutorialID;
		// Depth index 0, so ResetSub selects the bridge camera for the surfaced approach.
		ResetSub(tID, 0);

		// Stationary escort 2500 units ahead, with its DeckGunFire component switched off and a
		// display name set. Progress waits for a headline containing "Spotted" or "Shell
		// Incoming".
		ShipInfo shipInfo = CreateSingleEscort(new Vector3(0, 0, 2500), true);
		shipInfo.GetComponent<DeckGunFire>().enabled = false;
		shipInfo.Name = "HMS Sitting Duck";
		yield return StartCoroutine(1f.WaitForSeconds());
		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, string.Empty, "Stealth: Avoiding detection", "Being able to escape detection by the enemy is essential to your survival. You are heavily outgunned, and need to be able to sneak in, sink a target, and get away.")));
		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, string.Empty, "Stealth: Avoiding detection", "Don't plan on spending much time on the surface. Once your are spotted, the enemy gunships will quickly start raining a hellstorm of shells upon your head and force you under.")));
		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, "ThrottleButton5", "Stealth: Avoiding detection", "You are currently surfaced, and there is a Corvette dead ahead, about 2500m out. See how close you can get before he spots you.\nDon't worry, his ammo has been removed, so he can't attack.")));
		yield return StartCoroutine(WaitForNotification("Spotted", "Shell Incoming"));
		yield return StartCoroutine(1f.WaitForSeconds());
		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, string.Empty, "Stealth: Avoiding detection Surfaced", "Oops, Looks like he still had one round in the chamber. Well, don't worry, he'll probably miss. It always takes Allied gunners a couple shots to zero in on a target.")));
		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, string.Empty, "Stealth: Avoiding detection Surfaced", "But as you saw, your low profile allows you to approach to within about 2000m before being spotted, even in bright daylight.\nAt night, you can usually sneak at close as 500m without being seen.")));


		if (tID != m_tutorialID) yield break;
		// Back to depth index 1 with no ships; the next escort only appears three seconds after
		// the step closes.
		ResetSub(tID, 1);
		Convoy.Destroy();
		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, string.Empty, "Stealth: Avoiding detection submerged", "Submerged, your only risk of initial detection is if they spot your periscope, which they can only do at fairly close range.")));
		yield return StartCoroutine(3f.WaitForSeconds());
		if (tID != m_tutorialID) yield break;
		// Closer stationary escort at 1000; the wait after this ends on a headline containing
		// "Periscope".
		shipInfo = CreateSingleEscort(new Vector3(0, 0, 1000), true);
		shipInfo.GetComponent<DeckGunFire>().enabled = false;
		shipInfo.Name = "HMS Scouting Duck";
		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, string.Empty, "Stealth: Avoiding detection submerged", "Try approaching this Corvette at periscope depth and see how close you can get.")));
		yield return StartCoroutine(WaitForNotification("Periscope"));
		yield return StartCoroutine(1f.WaitForSeconds());
		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, string.Empty, "Stealth: Avoiding detection submerged", "If you're stationary, you have to be within a few hundred meters before they can spot you.")));
		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, string.Empty, "Stealth: Avoiding detection submerged", "But if you're moving, the wake from your periscope makes you more visible.\nAt flank speed, enemy ships have a chance of spotting you from as far away as 800m.")));
		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, "EnemyStatusLED", "Stealth: Avoiding detection submerged", "Once you're spotted, You'll probably hear the alarms from the enemy ship. Also, this warning light will start flashing red, which means you are being hunted.")));
		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, "EnemyStatusLED", "Stealth: Avoiding detection submerged", "The red rotary timer shows how long before the enemy gives up the search and returns to their convoy. Then the light will turn green and you can use the menu to disengage.")));



		if (tID != m_tutorialID) yield break;
		// Third setup: a new escort whose ConvoyDestroyer has both sonar detection chances set to
		// 0, all three m_maxSearchTime entries set to 1000000, and periscope detection switched
		// off. The detection chances are raised to 100 later, once the decoy lesson is done.
		ResetSub(tID, 1);
		shipInfo = CreateSingleEscort(new Vector3(0, 0, 1000), true);
		shipInfo.GetComponent<DeckGunFire>().enabled = false;
		shipInfo.Name = "HMS Scouting Duck";
		ConvoyDestroyer destroyer = shipInfo.GetComponent<ConvoyDestroyer>();
		destroyer.m_sonarDetectChanceAtMinDist = 0;
		destroyer.m_sonarDetectChanceAtMaxDist = 0;
		destroyer.m_maxSearchTime[0] = 1000000;
		destroyer.m_maxSearchTime[1] = 1000000;
		destroyer.m_maxSearchTime[2] = 1000000;
		PeriscopeDetection detectScript = shipInfo.GetComponent<PeriscopeDetection>();
		detectScript.DisableDetection();
		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, string.Empty, "Stealth: Avoiding detection", "Enemy lookouts will also spot a torpedo in the water once it passes within a few hundred meters of their ship.\n\nTry firing a torpedo at this Corvette and see how he reacts.")));

		// Ends on a "Torpedo" headline, then seven seconds pass before the evasion step.
		yield return StartCoroutine(WaitForNotification("Torpedo"));
		yield return StartCoroutine(7f.WaitForSeconds());
		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, string.Empty, "Stealth: Avoiding detection", "Unlike the lumbering transport ships, escorts will attempt to evade an incoming torpedo once they spot it.\nThis makes them much harder to hit with a surprise attack.")));
		yield return StartCoroutine(1f.WaitForSeconds());
		// After this pause step, the chapter waits for the escort to reach the submergedListen
		// state before continuing.
		yield return StartCoroutine(DemoGUIItem(new DemoItem(true, tID, string.Empty, "Stealth: Evading sonar", "Once they know you're in the vicinity, nearby escort ships will immediately charge toward the area where they think you are.")));
		while (destroyer.m_state != ConvoyDestroyer.e_destroyerState.submergedListen) yield return 0;
		yield return StartCoroutine(DemoGUIItem(new DemoItem(true, tID, "ViewToggle", "Stealth: Evading sonar", "On arrival, they will stop engines and begin pinging for you with their active sonar.")));
		if (CameraSelect.m_currentCameraType != CameraSelect.CameraType.Chart) {
			yield return StartCoroutine(DemoGUIItem(new DemoItem(true, tID, "ViewToggle", "Stealth: Evading sonar", "Switch to your chart view now to get a better overview of their sonar range.")));
			PointAtGUIItem(tID, "ViewToggle");
			while (CameraSelect.m_currentCameraType != CameraSelect.CameraType.Chart) yield return 0;
			StopPointing(tID);
		}

		yield return StartCoroutine(7f.WaitForSeconds());
		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, string.Empty, "Stealth: Evading sonar", "Sonar pings will apear as expanding red rings on your chart view. If they reach and detect you, you will see a 'ping-back' bounce off of your sub. This means you're in trouble.")));
		yield return StartCoroutine(6f.WaitForSeconds());

		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, string.Empty, "Stealth: Evading sonar", "To avoid sonar detection, you have four key tools at your disposal.")));
		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, "Dive", "Stealth: Evading sonar", "1: Go deep. The deeper you are, the more water is between you and their sonar. There is a thermocline layer at around 160m that makes you even hard to spot at 200m.")));
		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, "DepthGauge", "Stealth: Evading sonar", "Of course, the trade-off is that your own sonar is less effective at depth too, so your 'vision' range will contract as you go deeper.")));
		if (SubMovement.m_targetDepthIndex < 3) {
			yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, "Dive", "Stealth: Evading sonar", "Dive deeper now to get further away from their sonar.")));
			PointAtGUIItem(tID, "Dive");
			while (SubMovement.m_targetDepthIndex < 3) yield return 0;
			StopPointing(tID);
		}

		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, "ThrottleButton4", "Stealth: Evading sonar", "2: Go slow. Running your engines at less than flank speed makes less noise. You'll see your own perception range contract as you run your motors harder as well.")));
		if (SubMovement.Instance.m_throttle > 0.9f) {
			yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, "ThrottleButton4", "Stealth: Evading sonar", "Throttle back now to reduce your noise profile.")));
			PointAtGUIItem(tID, "ThrottleButton4");
			while (SubMovement.Instance.m_throttle > 0.9f) yield return 0;
			StopPointing(tID);
		}

		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, string.Empty, "Stealth: Evading sonar", "3: Run away. Fire a spread of torpedoes, then don't wait around to see what happens; dive deep and run like hell so by the time they backtrack the torpedoes you won't be there.")));
		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, "Decoy", "Stealth: Evading sonar", "4: Decoys. Your sub carries a load of 'pillenwerfen', cannisters that emit a cloud of bubbles that confuse enemy sonar. Deploy one and make sure it's closer to the enemy than you are; they will attack the decoy instead of you.")));
		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, "Decoy", "Stealth: Evading sonar", "Launch a decoy now, and maneuver your sub away from it.")));
		// The arrow stays on the decoy button until at least one Decoy object exists in the scene.
		PointAtGUIItem(tID, "Decoy");
		while (FindObjectsOfType(typeof(Decoy)).Length == 0) yield return 0;
		StopPointing(tID);
		if (tID != m_tutorialID) yield break;
		// The first decoy in the found list becomes the reference point, and the chapter waits
		// until the sub is at least 250 units from it.
		Decoy[] decoys = FindObjectsOfType(typeof(Decoy)) as Decoy[];
		Decoy activeDecoy = decoys[0];
		while (Vector3.Distance(m_sub.transform.position, activeDecoy.transform.position) < 250) yield return 0;
		if (tID != m_tutorialID) yield break;
		// Once the sub is clear of the decoy, sonar detection chances go to 100, and the chapter
		// waits for the escort to leave submergedListen before the depth-charge steps.
		destroyer.m_sonarDetectChanceAtMinDist = 100;
		destroyer.m_sonarDetectChanceAtMaxDist = 100;
		while (destroyer.m_state == ConvoyDestroyer.e_destroyerState.submergedListen) { yield return 0; }
		yield return StartCoroutine(5f.WaitForSeconds());
		// These last steps all pause the game, with fixed gaps of 10 and 7 seconds between them.
		yield return StartCoroutine(DemoGUIItem(new DemoItem(true, tID, string.Empty, "Stealth: Evading sonar", "If all of those tactics fail and the enemy gets a ping off of you, they will line up for a depth charge run. They will drop their charges set to detonate at the depth at which you were detected.")));
		yield return StartCoroutine(10f.WaitForSeconds());
		yield return StartCoroutine(DemoGUIItem(new DemoItem(true, tID, "ThrottleButton5", "Stealth: Evading sonar", "being hit by a depth charge is devastating to your sub; do anything you can to evade them. Change depths, change heading, change speed, just try to not be there when they detonate.")));
		yield return StartCoroutine(7f.WaitForSeconds());
		yield return StartCoroutine(DemoGUIItem(new DemoItem(true, tID, string.Empty, "Stealth: Evading sonar", "If you do get hit, you will immediately take damage. In the next section, we'll see how to deal with that.")));

		if (tID != m_tutorialID) yield break;
		StartTutorial(e_Tutorial.Damage);
		yield return 0;
	}

	/// <summary>
	/// Applies damage only while the chapter is current, so a replaced Damage chapter cannot keep
	/// damaging the sub.
	/// </summary>
	private void DamageSub(int tID, SubDamage.e_Location loc) {
		if (tID != m_tutorialID) return;
		SubDamage.Instance.DamageLocation(loc);
	}

	/// <summary>
	/// Final chapter: no ships and the sub at depth index 1. A scripted sequence then damages the
	/// bow torpedoes, dive planes, deck gun, motors, engines and flooding locations. Each is
	/// explained in a large DemoGUIItem2 box pointed at that location's indicator. It finishes by
	/// opening the tutorial menu instead of chaining to another chapter.
	/// </summary>
	IEnumerator DamageTutorial() {
		Debug.Log("DamageTutorial()");
		int tID = m_tutorialID;

		// The convoy is removed, so nothing else is in the water during this chapter.
		Convoy.Destroy();
		ResetSub(tID, 1);
		yield return StartCoroutine(1f.WaitForSeconds());
		yield return StartCoroutine(DemoGUIItem(new DemoItem(tID, string.Empty, "Damage", "War is hell.\nAt some point, you're going to take a beating, and need to repair your sub.")));
		yield return StartCoroutine(1f.WaitForSeconds());
		DamageSub(tID, SubDamage.e_Location.bowTorpedo);
		yield return StartCoroutine(1f.WaitForSeconds());
		// Names such as "DamageIndicator: bowTorpedo" serve both as the scene object the arrow
		// looks up and as the button name whose touch ends the step.
		yield return StartCoroutine(DemoGUIItem2(new DemoItem(tID, "DamageIndicator: bowTorpedo", "Damage", "Oh look, there's some damage now. It seems your bow torpedo tubes took a hit.\nNote the spinning wrench indicating that it's already being repaired by your quick-thinking crew.")));
		DamageSub(tID, SubDamage.e_Location.divePlanes);
		yield return StartCoroutine(1f.WaitForSeconds());
		DamageSub(tID, SubDamage.e_Location.deckGun);
		yield return StartCoroutine(1f.WaitForSeconds());
		DamageSub(tID, SubDamage.e_Location.motors);
		yield return StartCoroutine(1f.WaitForSeconds());
		yield return StartCoroutine(DemoGUIItem2(new DemoItem(tID, "DamageIndicator: motors", "Damage", "Ouch.\nEach of those damage indicators shows a different component of your sub that now has reduced capability.")));
		yield return StartCoroutine(DemoGUIItem2(new DemoItem(tID, "DamageIndicator: bowTorpedo", "Damage", "Note how the damage indicators are stacked from top to bottom; that's the default order in which your crew will repair them.")));
		// The deck gun takes its second hit here and two more below, four in all before the step
		// that calls it irreparable.
		DamageSub(tID, SubDamage.e_Location.deckGun);
		yield return StartCoroutine(DemoGUIItem2(new DemoItem(tID, "DamageIndicator: deckGun", "Damage", "Additional hits to a damaged location will damage it even more; the smaller the health bar, the longer that item will take to repair.")));
		yield return StartCoroutine(DemoGUIItem2(new DemoItem(tID, "DamageIndicator: deckGun", "Damage", "If a health bar drops to zero, the status light will turn red and you will be unable to repair that location.")));
		// Two more deck gun hits in the same frame.
		DamageSub(tID, SubDamage.e_Location.deckGun);
		DamageSub(tID, SubDamage.e_Location.deckGun);
		yield return StartCoroutine(1f.WaitForSeconds());
		yield return StartCoroutine(DemoGUIItem2(new DemoItem(tID, "DamageIndicator: deckGun", "Damage", "Your deck gun is now irreparably damaged. You can only get it back online by heading to a resupply point on the Patrol map.")));
		yield return StartCoroutine(1f.WaitForSeconds());
		DamageSub(tID, SubDamage.e_Location.engines);
		yield return StartCoroutine(1f.WaitForSeconds());
		yield return StartCoroutine(DemoGUIItem2(new DemoItem(tID, "WrenchGraphic", "Damage: choosing repair locations", "Once a location has been repaired, it will disappear from the list and the repair crew will move on to the next-highest-priority location.")));
		yield return StartCoroutine(DemoGUIItem2(new DemoItem(tID, "WrenchGraphic", "Damage: choosing repair locations", "you can override the default priority by simply tapping on the location you want the repair crews to work on.")));
		yield return StartCoroutine(DemoGUIItem2(new DemoItem(tID, "WrenchGraphic", "Damage: repair info", "You can press and hold on a damage bar to get a description of how that damage affects your boat's capabilites.")));
		yield return StartCoroutine(1f.WaitForSeconds());

		// Flooding is applied last, after the repair-priority steps.
		DamageSub(tID, SubDamage.e_Location.flooding);
		yield return StartCoroutine(DemoGUIItem2(new DemoItem(tID, "DamageIndicator: flooding", "Damage: flooding", "Most of the time, when you take damage to any location you will also suffer flooding. This is the most dangerous damage, because it causes your sub to immediately start sinking.")));
		yield return StartCoroutine(1f.WaitForSeconds());
		yield return StartCoroutine(DemoGUIItem2(new DemoItem(tID, "DamageIndicator: flooding", "Damage: flooding", "Flooding damage will always be the highest repair priority.")));
		yield return StartCoroutine(DemoGUIItem2(new DemoItem(tID, "DamageIndicator: flooding", "Damage: flooding", "The greater the damage to the 'flooding' location, the faster you sink.\nYou must get the flooding under control before your sub goes too deep.")));
		yield return StartCoroutine(DemoGUIItem2(new DemoItem(tID, "DamageIndicator: flooding", "Damage: crush depth", "your sub's maximum safe operating depth is around 200m.\nIf you go deeper than that, somewhere between 200 and 300m you will reach your crush depth and implode, ending your game.")));

		// Chapter check before showing the menu, so only a still-current Damage chapter opens it.
		if (tID != m_tutorialID) yield break;
		MenuTutorial.Instance.ShowMenu();
		yield return 0;
	}
}
