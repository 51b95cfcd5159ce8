/*
 * Gives global access to one SpawnPool. The static Pool getter finds or creates a GameObject named
 * PoolMgr that carries this component. That component's Start creates the pool, so Pool yields
 * null until Start has run.
 */
using UnityEngine;
using PathologicalGames;

public class PoolMgr : MonoBehaviour {
    private static PoolMgr s_poolMgr;
    private SpawnPool m_pool;

    public static SpawnPool Pool {
	    get {
            if ( s_poolMgr == null ) {
                GameObject go = GameObject.Find( "PoolMgr" );
                if ( go ) { 
                    s_poolMgr = go.GetComponent<PoolMgr>();
                }

                if ( s_poolMgr == null ) {
                    GameObject poolMgr = new GameObject( "PoolMgr" );
                    s_poolMgr = poolMgr.AddComponent<PoolMgr>();
                }
            }

            if ( s_poolMgr == null ) {
                return null;
            }
		    return s_poolMgr.GetPool();
	    }
    }


    private SpawnPool GetPool() {
        return m_pool;
	}

    // Use this for initialization
    void Start() {

        m_pool = PathologicalGames.PoolManager.Pools.Create( "TheOnePool" );
    }

    public void OnApplicationQuit() {
        // Clears the cached instance so a later Pool call searches the scene again.
        s_poolMgr = null;
    }
}
