/*
 * Draws a screen-space marker over the ship that GUIShipInfo currently has selected. Each frame
 * Update shows or hides the marker by the ship's visibility. It then writes the known range and
 * torpedo impact countdown as text. That text decides which of three marker meshes is lit, and the
 * color is applied to the lit one. LateUpdate then moves the marker onto the ship's attach point
 * as seen through the active camera.
 */
using UnityEngine;
using System.Collections.Generic;

public class HUDShipMarker : MonoBehaviour
{
  Transform m_mesh;
  /// <summary>
  /// Children "1", "2" and "3" hold one mesh per text size. Only the one at m_markerIndex is active
  /// at a time.
  /// </summary>
  List<GameObject> m_markerPieces;
  int m_markerIndex;
  List<Material> m_materials;
  ShipInfo m_shipInfo;
  ConvoyDestroyer m_destroyer;
  bool m_active;
  Transform m_followPoint;
  tk2dTextMesh m_textMesh;
  
  // Use this for initialization
	void Start ()
  {
    m_mesh = transform.FindChild("HUDShipMarkerMesh");
    m_markerPieces = new List<GameObject>();
    m_markerPieces.Add(m_mesh.FindChild("1").gameObject);
    m_markerPieces.Add(m_mesh.FindChild("2").gameObject);
    m_markerPieces.Add(m_mesh.FindChild("3").gameObject);
    m_materials = new List<Material>();
    m_materials.Add(m_markerPieces[0].GetComponent<Renderer>().material);
    m_materials.Add(m_markerPieces[1].GetComponent<Renderer>().material);
    m_materials.Add(m_markerPieces[2].GetComponent<Renderer>().material);
    m_textMesh = m_mesh.FindChild("TextMesh").GetComponent<tk2dTextMesh>();
    Hide();
  }

	void Update ()
  {
    // Follows GUIShipInfo's selection every frame, so Hide clearing the field only lasts until the
    // next Update.
    if (m_shipInfo != GUIShipInfo.Instance.m_ShipInfo)
      m_shipInfo = GUIShipInfo.Instance.m_ShipInfo;
    if (!m_shipInfo)
      Hide();
    else if (m_shipInfo.Visible)
      Show(m_shipInfo);
    else
      Hide();
    // Text runs before color because UpdateText sets m_markerIndex, which UpdateColor uses to pick
    // the material.
    UpdateText();
    UpdateColor();
	}

  void LateUpdate()
  {
    if (!m_followPoint)
      return;

    Camera currentCamera = CameraSelect.m_currentCamera.GetComponent<Camera>();
    // Projects the attach point to screen space with the active camera, then back into the GUI
    // camera's world, so the marker sits over the ship on screen.
    Vector3 pos = GUI2D.Instance.m_GUIcamNoZoom.GetComponent<Camera>().ScreenToWorldPoint(currentCamera.WorldToScreenPoint(m_followPoint.transform.position));
    transform.position = pos;
  }

  void UpdateText()
  {
    string msg = string.Empty;
    // Index counts text lines plus one: 1 with no text, 2 with range or countdown, 3 with both.
    // For example, range known and 75.5 s to impact give "1234 m\n01:15:50" on mesh 3.
    m_markerIndex = 1;
    if (m_active && m_shipInfo)
    {
      if (m_shipInfo.m_knownInfoLevel >= 2)
      {
        m_markerIndex = 2;
        msg += Mathf.Round(m_shipInfo.Range).ToString() + " m";
      }
      float timeToHit = m_shipInfo.GetTimeToTorpedoImpact();
      if (timeToHit > 0)
      {
        m_markerIndex = 2;
        if (msg != string.Empty)
        {
          msg += "\n";
          m_markerIndex = 3;
        }
        System.TimeSpan ts = System.TimeSpan.FromSeconds(timeToHit);
        // The last field is hundredths of a second, taken from milliseconds divided by 10.
        string timeString = string.Format("{0:D2}:{1:D2}:{2:D2}", ts.Minutes, ts.Seconds, ts.Milliseconds/10);
        msg += timeString;
      }
    }
    m_textMesh.text = msg;
    for (int i = 1; i <= 3; i++)
      m_markerPieces[i-1].SetActive(i == m_markerIndex);
  }

  void UpdateColor()
  {
    Color c = Color.yellow;

    if (m_shipInfo)
    {
      // Gray marks a sunk ship. Red marks an escort whose ConvoyDestroyer reports it is not okay
      // to disengage. Otherwise the marker stays yellow, always at half alpha.
      if (m_shipInfo.Health <= 0f)
        c = Color.gray;
      else if (m_destroyer && !m_destroyer.OkayToDisengage())
        c = Color.red;
      c.a = 0.5f;
      m_materials[m_markerIndex-1].color = c;
    }

  }

  public void Show(ShipInfo targetShipInfo)
  {
    m_mesh.gameObject.SetActive(true);
    Transform shipTransform = targetShipInfo.transform;
    // The attach point is created once per ship and found by name on later calls. It sits a
    // quarter of the ship's length above its origin.
    m_followPoint = shipTransform.FindChild("HUDMarkerAttachPoint");
    if (!m_followPoint)
    {
      m_followPoint = new GameObject().transform;
      m_followPoint.name = "HUDMarkerAttachPoint";
      m_followPoint.parent = shipTransform;
      m_followPoint.position = shipTransform.position + new Vector3(0, targetShipInfo.Length/4, 0);
    }
    m_destroyer = null;
    if (targetShipInfo.Role == ShipInfo.RoleType.Escort)
      m_destroyer = targetShipInfo.gameObject.GetComponent<ConvoyDestroyer>();
    m_active = true;
  }

  /// <summary>
  /// Acts only while active, so repeated calls each frame do no extra work.
  /// </summary>
  public void Hide()
  {
    if (m_active)
    {
      m_mesh.gameObject.SetActive(false);
      m_shipInfo = null;
      transform.parent = null;
      m_active = false;
    }
  }
}
