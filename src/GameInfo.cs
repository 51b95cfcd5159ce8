/*
 * Holds build identity values on an object that survives scene loads. Through ES2, it records
 * under the LastVersionRun key the version most recently run.
 */
using UnityEngine;

public class GameInfo : MonoBehaviour {

	public string companyName;
	public string productName;
	public string bundleVersion;
	public bool Beta = false;

	static GameInfo instance = null;
	
	public static GameInfo Instance { 
		get { 
			if (instance == null) {
				GameObject go = GameObject.Find("GameInfo");
				
				if (go) {
					instance = go.GetComponent<GameInfo>();
				}
				
				if (instance == null) {
					go = (GameObject) GameObject.Instantiate(PrefabManager.GetPrefab(PrefabManager.e_Prefab.MenuSlider));
					instance = go.GetComponent<GameInfo>();
				}
			}
			
			return instance; 
		}
	}

	void Awake()
	{
		DontDestroyOnLoad (this);
	
		GameInfo[] All = GameObject.FindObjectsOfType(typeof(GameInfo)) as GameInfo[];
		// When another GameInfo already exists, this copy is destroyed, so only the first one
		// saves the version.
		if (All.Length > 1)
			Destroy(this.gameObject);
		else
			SetLastVersionRun();
	}

	public static void SetLastVersionRun()
	{
		try{
			ES2.Save(Instance.bundleVersion ,"LastVersionRun");
		}catch(System.Exception ex){
			ErrorHandler.ShowWriteErrorMessage(ex.Message);
		}
	}

	public static string GetLastVersionRun()
	{
		// With no saved key the result is 1.1.0; an unreadable value falls back to the current
		// bundleVersion.
		if (!ES2.Exists("LastVersionRun"))
			return "1.1.0";
		
		try {
			return ES2.Load<string>("LastVersionRun");
		}catch {
			return Instance.bundleVersion;
		}		

	}
}
