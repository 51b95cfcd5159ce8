/*
 * Text prompt reached through a singleton. GetUserString is a coroutine that labels and shows the
 * prompt, then waits frame by frame until the OK handler stores the input text or the cancel
 * handler sets a flag, and finally destroys the prompt object.
 */
using System.Collections;
using System.Runtime.Serialization.Formatters;
using UnityEngine;


public class GUITextInput : MonoBehaviour {
  private static GUITextInput instance = null;

  public static GUITextInput Instance {

    get {
      if (instance == null) {
        GameObject go = GameObject.Find("GUITextInput");
        
        if (go) {
          instance = go.GetComponent<GUITextInput>();
        }
        
        if (instance == null) {
          go = (GameObject) GameObject.Instantiate(PrefabManager.GetPrefab(PrefabManager.e_Prefab.GUITextInput));
          instance = go.GetComponent<GUITextInput>();
        }
      }

      return instance;
    }
  }

  public void OnApplicationQuit() {
    instance = null;
  }

  private tk2dUITextInput m_textInput;
  private tk2dTextMesh m_label;
  public string m_response;
  
  private bool m_Cancel;

  private void Awake() {
    m_textInput = transform.FindChild("TextInput").GetComponent<tk2dUITextInput>();
    m_label = transform.FindChild("Label").GetComponent<tk2dTextMesh>();
  }

  private void Update() {
  }

  private void CancelButtonPressed() {
    m_Cancel = true;
  }

  private void OKButtonPressed() {
    m_response = m_textInput.Text;
  }

  public IEnumerator GetUserString(string label, string initialValue) {
    m_response = null;
    m_Cancel = false;

    m_label.text = label;
    m_label.Commit();

    if (initialValue != null) {
      m_textInput.Text = initialValue;
    }

    gameObject.SetActive(true);

    // After cancel m_response stays null, so a caller reading it once the coroutine finishes can
    // tell cancel from OK.
    while (true) {
      if (m_response != null) {
        break;
      }
      if (m_Cancel) {
        break;
      }

      yield return 0;
    }
    // A destroyed Unity object compares equal to null, so the next Instance access finds or
    // creates a fresh prompt.
    Destroy(gameObject);
  }
}
