using UnityEngine;
using System.Collections;
using Random = UnityEngine.Random;

// Data for the abstract instances of ships ( set in the editor )
public class ShipDatabase : MonoBehaviour {

	public GameObject[] ShipPrefabs;
    
    static private ShipDatabase instance;

    public static ShipDatabase Instance {
	    get {
            if ( instance == null ) {
                GameObject go = GameObject.Find( "ShipDatabase" );
                if ( go ) {
                  instance = go.GetComponent<ShipDatabase>();
                }
            }
		    return instance;
	    }
    }
	
	/// <summary>
	/// Levels run from 1 up to this value.
	/// </summary>
	public static int m_maxLevel = 2; // maximum number of ship levels

    public static int ShipTypeCount {
        get {
            return Instance.ShipPrefabs.Length;
        }
    }
	
    // To fix the memory leak.
    public void OnApplicationQuit() {
        instance = null;
    }

    // Get a random ship, based on some paramaters.
    public GameObject Get( ShipInfo.RoleType Role, int Level ) {
        // Get all ships in the database matching the requrest Role and Level
        ArrayList list = new ArrayList();
        foreach ( GameObject go in ShipPrefabs ) {
            ShipInfo si = go.GetComponent<ShipInfo>();

            if ( si.Role == Role && si.Level == Level ) { 
                list.Add( go );
            }
        }

        if ( list.Count == 0 ) {
            Debug.Log( "ShipDatabase.Get: No ships match requested values Role=" + Role + " Level=" + Level );
            return null; 
        }

        // Select a random ship matching the requested values
        int index = Random.Range( 0, list.Count );
        return list[index] as GameObject;
    }

    // Get a specific ship, based on type.
    public GameObject Get( string type, int Level ) {
        foreach ( GameObject go in ShipPrefabs ) {
            ShipInfo si = go.GetComponent<ShipInfo>();
            
            if ( si.Type == type ) {
                return go;
            }
        }

        return null;
    }

	public static int GetIndexOfType( string type ) {
		for ( int v = 0; v < Instance.ShipPrefabs.Length; v++ ) {
            ShipInfo si = Instance.ShipPrefabs[v].GetComponent<ShipInfo>();

			if ( si.Type == type ) {
				return v;
			}
		}
		
		// An unknown type returns 0, the same as the first prefab, so it cannot be told apart from
		// a real match.
		return 0;
	}

    /// <summary>
    /// No range check; an index outside the prefab array throws.
    /// </summary>
    public static ShipInfo GetShipInfo( int typeIndex ) {
        return Instance.ShipPrefabs[typeIndex].GetComponent<ShipInfo>();
        
    }
}
