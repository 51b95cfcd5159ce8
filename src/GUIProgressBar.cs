/*
 * Shows a bottom-anchored progress bar with a label as a single shared instance. The instance is
 * found by name or created from a prefab on first access. Display polls a caller-supplied function
 * each frame and scales the bar width by the returned fraction. It stops once the value reaches 1,
 * then shows the completion text for 1.5 seconds and closes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GUIProgressBar : GUIItem {

  private Transform m_progressRoot;
  private tk2dSlicedSprite m_progressBar;
  public float m_progress;
  private float m_maxProgressWidth;

  private static GUIProgressBar instance;

  public static GUIProgressBar Instance {
    get {
      if (instance == null) {
        GameObject instanceObj = GameObject.Find("GUIProgressBar");
        if (instanceObj) {
          instance = instanceObj.GetComponent<GUIProgressBar>();
        }

        if (instance == null) { 
          instanceObj = (GameObject) Instantiate(PrefabManager.GetPrefab(PrefabManager.e_Prefab.GUIProgressBar));
          instance = instanceObj.GetComponent<GUIProgressBar>();
        }
      }
      return instance;
    }
  }

  protected override void Awake() {
    m_progressRoot = transform.FindChild("ProgressBar");
    m_progressBar = m_progressRoot.FindChild("Bar").GetComponent<tk2dSlicedSprite>();

    // The full bar width in the prefab represents a progress value of 1.
    m_maxProgressWidth = m_progressBar.dimensions.x;

    m_anchorBottom.Add(m_progressRoot);

    base.Awake();
  }

  private void SetProgress(float progressValue) {
    m_progressBar.dimensions = new Vector2(m_maxProgressWidth * progressValue, 
                                           m_progressBar.dimensions.y);
  }

  public void Show(string text) {
    m_textString = text;
    
    SetProgress(0f);

    Open();

    return;
  }

  /// <summary>
  /// The value function is invoked once before the first yield, so an already finished value closes
  /// the bar after one pass.
  /// </summary>
  public IEnumerator Display(string inProgressText, string completeText, Color barColor, System.Func<float> valueFunc) {
    m_progressBar.color = barColor;

    Show(inProgressText);

    while (true) {
      float progress = valueFunc.Invoke();
      SetProgress(progress);
      if (progress >= 1f) {
        break;
      }  

      yield return 0;
    }

    SetText(completeText);

    yield return StartCoroutine(Extensions.WaitForSeconds(1.5f));

    Close();
  }

  /// <summary>
  /// Keeps the bar's current colour.
  /// </summary>
  public IEnumerator Display(string inProgressText, string completeText, System.Func<float> valueFunc) {    
    yield return StartCoroutine(Display(inProgressText, completeText, m_progressBar.color, valueFunc));
  }
  
  public IEnumerator Display(string labelText, System.Func<float> valueFunc) {    
    yield return StartCoroutine(Display(labelText, labelText, m_progressBar.color, valueFunc));
  }  
}
