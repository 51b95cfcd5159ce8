/*
 * Shows details of the ship that SubWeapons is targeting on an info card and, when computer
 * targeting is on, draws a torpedo solution bar. Start finds the card, bar and text meshes once
 * and registers one ShipInfoText per card field in a dictionary keyed by field name. Each unpaused
 * frame, Update has the target's ShipInfo refresh itself. UpdateInfoCard then hides the card or
 * fills its fields by known info level, and UpdateTargetSolution resizes and recolours the bar.
 */
using System.Collections.Generic;

using UnityEngine;

public class GUIShipInfo : MonoBehaviour {
  public ShipInfo m_ShipInfo;
  private GameObject m_shipInfoCard;

  private GameObject m_GUIroot;
  private tk2dSlicedSprite m_torpedoSolutionBar;
  private tk2dTextMesh m_torpedoSolutionText;
  /// <summary>
  /// Full bar size captured once in Start; widths are always scaled from it, never from the current
  /// width, so shrinking does not compound across frames.
  /// </summary>
  private Vector2 m_torpedoSolutionBarDimensions;

  private Dictionary<string, ShipInfoText> m_shipInfoTexts;
  
  /// <summary>
  /// One card field: its label, its text mesh and the last value written, used to skip rebuilding
  /// the mesh.
  /// </summary>
  public class ShipInfoText {
    private string name;
    private string value;
    private tk2dTextMesh textMesh;
    private bool active = true;
    public ShipInfoText(string theName, tk2dTextMesh theTextMesh, int theDisplayGroup) {
      name = theName;
      textMesh = theTextMesh;
    }
    
    public void UpdateValue(string newValue) {
      if (!active) {
        return;
      }
      // The first call always writes, since value starts null; after that, an unchanged value
      // skips Commit.
      if (newValue != value) {
        value = newValue;
        string highlightColor = "^cFFFF";
        string textColor = "^c9DFF";
        textMesh.text = textColor+name+": "+highlightColor+newValue;
        textMesh.Commit();
      }
    }
  }

  private static GUIShipInfo instance = null;

  public static GUIShipInfo Instance {

    get {
      if (instance == null) {
        GameObject go = GameObject.Find("GUI2D");
        
        if (go) {
          instance = go.GetComponent<GUIShipInfo>();
        }
      }
      return instance;
    }
  }

  void AddTextField(string fieldname, int displayGroup) {
    // Expects a child at Info/<fieldname> under the card with a tk2dTextMesh; a duplicate field
    // name makes Dictionary.Add throw.
    tk2dTextMesh mesh = m_shipInfoCard.transform.FindChild("Info/"+fieldname).GetComponent<tk2dTextMesh>();
    m_shipInfoTexts.Add(fieldname, new ShipInfoText(fieldname, mesh, displayGroup));
  }

  void Start() {
    GameObject go = GameObject.Find("ShipInfoCard");

    if (go) {
      instance = go.GetComponent<GUIShipInfo>();
    }

    Transform torpedoSolutionBar = GameObject.Find("TorpedoSolutionBar").transform;
    m_torpedoSolutionBar = torpedoSolutionBar.FindChild("Bar").GetComponent<tk2dSlicedSprite>();
    m_torpedoSolutionText = torpedoSolutionBar.FindChild("Text").GetComponent<tk2dTextMesh>();

    m_torpedoSolutionBarDimensions = m_torpedoSolutionBar.dimensions;
    torpedoSolutionBar.gameObject.SetActive(GameSettings.Instance.m_computerTargeting);

    m_shipInfoCard = GameObject.Find("ShipInfoCard");

    // Without the card no fields are registered, and UpdateInfoCard returns early, so the
    // dictionary is never read.
    if (m_shipInfoCard) {
      m_shipInfoTexts = new Dictionary<string, ShipInfoText>();
      AddTextField("Name", 0);
      AddTextField("Class", 1);
      AddTextField("Displacement", 2);
      AddTextField("Speed", 2);
      AddTextField("Heading", 2);
      AddTextField("Range", 1);
      AddTextField("Bearing", 1);
    }
  }

  public void UpdateField(string field, string value) {
    ShipInfoText info = m_shipInfoTexts[field];
    
    info.UpdateValue(value);
  }

  public void UpdateInfoCard() {
    if (!m_shipInfoCard) { 
      return;
    }

    if (!m_ShipInfo) {
      DisplayShipInfoCard(false);
      return;
    }

    if (!m_ShipInfo.Visible) {
      DisplayShipInfoCard(false);
      return;
    }

    // A negative dot product with the camera's forward vector means the target lies more than 90
    // degrees off view, i.e. behind the camera.
    Vector3 targetPosition = SubWeapons.Instance.m_targetObject.transform.position;
    Vector3 vecToTarget = targetPosition - CameraSelect.m_currentCamera.transform.position;
    if (Vector3.Dot(vecToTarget, CameraSelect.m_currentCamera.transform.forward) < 0.0f) {
      DisplayShipInfoCard(false);
      return;
    }

    if (!m_shipInfoCard.activeSelf) {
      DisplayShipInfoCard(true);
    }
    // Fields default to ??? and are revealed in tiers by m_knownInfoLevel: 1 adds bearing, 2
    // range, 3 heading, 4 speed, 5 class and displacement; the name depends only on m_identifed.
    string valueName      = "???";
    string valueClass     = "???";
    string valueDisp     = "???";
    string valueSpeed     = "???";
    string valueHeading   = "???";
    string valueRange     = "???";
    string valueBearing   = "???";
    if (m_ShipInfo.m_identifed) {
      valueName = m_ShipInfo.Name;
    }      
    if (m_ShipInfo.m_knownInfoLevel >= 5) {
      valueClass = m_ShipInfo.Type;
      valueDisp = m_ShipInfo.Displacement.ToString("N0") + " t";
    }
    if (m_ShipInfo.m_knownInfoLevel >= 4) {
      // Speed is doubled and divided by the global multiplier before rounding, e.g. Speed 6 with
      // multiplier 2 gives 6*2/2 = "6 kt".
      valueSpeed = Mathf.Round((m_ShipInfo.Speed*2.0f)*(1.0f/GameSettings.m_globalSpeedMultiplier)).ToString() + " kt";
    }
    if (m_ShipInfo.m_knownInfoLevel >= 3) {
      valueHeading = Mathf.Round(m_ShipInfo.Heading).ToString() + "°";
    }
    if (m_ShipInfo.m_knownInfoLevel >= 2) {
      valueRange = Mathf.Round(m_ShipInfo.Range).ToString() + " m";
    }
    if (m_ShipInfo.m_knownInfoLevel >= 1) {
      valueBearing = Mathf.Round(m_ShipInfo.Bearing).ToString() + "°";
    }    
    UpdateField("Speed", valueSpeed);
    UpdateField("Heading", valueHeading);
    UpdateField("Range", valueRange);
    UpdateField("Bearing", valueBearing);
    UpdateField("Displacement", valueDisp);
    UpdateField("Class", valueClass);
    UpdateField("Name", valueName);
  }

  void Update() {
    if ( GameSettings.Instance.m_paused ) {
      return;
    }

    // Cleared every frame so that, after the target is lost or changes, the previous ship's data
    // is no longer used.
    m_ShipInfo = null;
    if (SubWeapons.Instance.m_targetObject) {
      m_ShipInfo = SubWeapons.Instance.m_targetObject.GetComponent<ShipInfo>();
      if (m_ShipInfo) {
        m_ShipInfo.UpdateInfo();
        UpdateInfoCard();
      }
      else {
        DisplayShipInfoCard(false);
      }
    }
    else {
      DisplayShipInfoCard(false);
    }

    if (GameSettings.Instance.m_computerTargeting) {
      UpdateTargetSolution();
    }
  }

  void DisplayShipInfoCard(bool display) {
    if (!m_shipInfoCard) {
      return;
    }

    if (display) {
      if (!m_shipInfoCard.activeSelf) {
        m_shipInfoCard.SetActive(true);
      }
    }
    else {
      if (m_shipInfoCard.activeSelf) {
        m_shipInfoCard.SetActive(false);
      }
    }
  }

  public void Hide() {
    DisplayShipInfoCard(false);
  }

  public void UpdateTargetSolution() {
    if (SubWeapons.Instance.m_targetObject) {
      // Width scales the stored full width by accuracy, e.g. 0.25 on a 200-unit bar gives 50;
      // height is kept.
      Vector2 newDimensions = new Vector2(SubWeapons.Instance.m_targetAccuracy * m_torpedoSolutionBarDimensions.x, m_torpedoSolutionBar.dimensions.y);
      m_torpedoSolutionBar.dimensions = newDimensions;

      Color barColor = Color.yellow;
      Color textColor = Color.white;

      textColor.a = 0.75f;

      string message = "Calculating Fire solution...";

      // A submerged scope takes priority over an empty torpedo count; both zero the bar and grey
      // it.
      if (SubMovement.Instance.m_scopeSubmerged) {
        barColor = Color.grey;
        textColor = Color.black;

        textColor.a = 0.75f;
        message = "Periscope underwater";
        m_torpedoSolutionBar.dimensions = new Vector2(0.0f, m_torpedoSolutionBar.dimensions.y);
      }
      else if (SubWeapons.Instance.m_torpedoCount == 0) {
        barColor = Color.grey;
        textColor = Color.black;

        textColor.a = 0.75f;
        message = "out of torpedoes";
        m_torpedoSolutionBar.dimensions = new Vector2(0.0f, m_torpedoSolutionBar.dimensions.y);
      }      
      else { 
        // Below full accuracy the yellow bar and calculating message remain; at 1.0 or more the
        // fire arc is checked before arming range, and only a target passing both turns green.
        if (SubWeapons.Instance.m_targetAccuracy >= 1.0f) {
          if (!SubWeapons.Instance.GetFireAngleIsValid()) {
            message = "Beyond fire arc";
            textColor = Color.black;
            textColor.a = 0.5f;
            barColor = Color.red;
          }
          else if (SubWeapons.Instance.m_targetObject.GetComponent<ShipInfo>().Range < Torpedo.m_armingDistance) {
            message = "Inside Arming Range";
            textColor = Color.black;
            textColor.a = 0.5f;
            barColor = Color.red;
          }
          else {
            message = "Targeted";
            barColor = Color.green;
            textColor = Color.white;
            textColor.a = 1.0f;
          }
        }
      }
      // Each message has one fixed colour, so the text colour and Commit are applied only when the
      // message changes; the bar colour is set every frame.
      if (m_torpedoSolutionText.text != message) {
        m_torpedoSolutionText.text = message;
        m_torpedoSolutionText.color = textColor;
        m_torpedoSolutionText.Commit();
      }

      m_torpedoSolutionBar.color = barColor;
    }
  }
}
