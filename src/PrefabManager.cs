using UnityEngine;
using System;

// This stores prefab references that need to persist between scenes. It should only exist once, one time.
// The gameobject can be added to any scene, and the references will persist throughout the game.
// To retrieve them, use PrefabManager.GetPrefab( PrefabManager.e_Prefab.XXX ) where XXX is one of the prefabs
// booleans set ( MenuButton, MenuCamera, ... ) - these are all set in the script by hand. 
public class PrefabManager : MonoBehaviour {
    // Prefabs list
  public Transform[] m_prefabs;

  // Instance
  private static PrefabManager instance;
  /// <summary>
  /// Found by the object name PrefabManager; returns null when no such object is in the scene.
  /// </summary>
  public static PrefabManager Instance {
    get {
      if ( instance == null ) {
        GameObject go = GameObject.Find( "PrefabManager" );
        if ( go ) { 
            instance = go.GetComponent<PrefabManager>();
        }
      }
      return instance;
    }
  }

  // to fix a memory leak
  public void OnApplicationQuit() {
    instance = null;
  }

  void Awake() {

    // Avoid duplicates
    PrefabManager[] managers = FindObjectsOfType ( typeof( PrefabManager ) ) as PrefabManager[];
    // When a second manager loads with a new scene, its whole GameObject is destroyed so the first
    // copy keeps the references.
    if ( managers.Length > 1 ) {
      Destroy ( gameObject );
    }

    DontDestroyOnLoad( transform.gameObject );
  }

	// Use this for initialization
	void Start() {
    
	}
	
	// Update is called once per frame
	void Update() {
    
	}

  /// <summary>
  /// The order must match the m_prefabs array set in the editor, since each value is used directly
  /// as an index.
  /// </summary>
  public enum e_Prefab {
    MenuButton,
    MenuCamera,
    MenuSlider,
    GUIInfoBox,
    GUIProgressBar,
    GUITextInput,
    GUIYesNoBox,
    GameInfo,
  };

  // Get Prefab
  public static GameObject GetPrefab(e_Prefab prefab) {
    int val = (int)prefab;
    int maxVal = Enum.GetValues( typeof(e_Prefab) ).Length;

    // An out-of-range value is only logged; the array access below will still throw.
    if ( val < 0 || val >= maxVal ) {
      Debug.Log( "PrefabManager: Error, tried to add invalid prefab index " + val + ".\n" );
    }

    return Instance.m_prefabs[val].gameObject;
  }
}
