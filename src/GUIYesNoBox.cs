/*
 * Yes/no dialog built on GUIItem and reached through a singleton. QueryUser sets the question
 * text, optionally moves the box to a named layer and opens it. It then yields each frame until a
 * button handler closes the box and records the answer in m_response.
 */
using System.Collections;
using System.Runtime.Serialization.Formatters;
using UnityEngine;


public class GUIYesNoBox : GUIItem {
  public bool m_buttonPressed;
  public bool m_response;

  private static GUIYesNoBox instance = null;

  public static GUIYesNoBox Instance {
    get {
      if (instance == null) {
        GameObject go = GameObject.Find("GUIYesNoBox");
        
        if (go) {
          instance = go.GetComponent<GUIYesNoBox>();
        }
        
        if (instance == null) {
          go = (GameObject) GameObject.Instantiate(PrefabManager.GetPrefab(PrefabManager.e_Prefab.GUIYesNoBox));
          instance = go.GetComponent<GUIYesNoBox>();
        }
      }

      return instance;
    }
  }

  public void OnApplicationQuit() {
    instance = null;
  }

  protected override void Awake() {
    m_anchorBottom.Add(transform.FindChild("YesButton"));
    m_anchorBottom.Add(transform.FindChild("NoButton"));

    base.Awake();
  }

  public IEnumerator QueryUser(string query, string LayerName) {
    m_buttonPressed = false;

    m_textString = query;

    if (LayerName != null) {
      SetLayer(LayerName);
    }

    Open();
  
    while (true) {
      // m_buttonPressed is reset at the start of every query, so an earlier answer cannot end this
      // loop early; callers read m_response after it ends.
      if (Instance.m_buttonPressed) { 
        break;
      }

      yield return 0;
    }
  }

  public IEnumerator QueryUser(string query) {
    // Passing null as the layer skips SetLayer.
    yield return StartCoroutine(QueryUser(query, null));
  }

  private void ButtonClicked(bool response) {
    Close();
    m_buttonPressed = true;
    m_response = response;
  }

  private void YesClicked() {
    ButtonClicked(true);
  }

  private void NoClicked() {
    ButtonClicked(false);
  }
}
