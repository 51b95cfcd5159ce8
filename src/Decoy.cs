/*
 * A pooled decoy that drops to m_depth on spawn and sits in the shared static m_decoys list while
 * active. It despawns itself after m_lifespan seconds, and both despawn and destroy remove it from
 * the list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Decoy : MonoBehaviour {
	
	float m_timer;
	public float m_lifespan;
	public float m_depth;
	
	public static ArrayList m_decoys;
	
	void OnSpawned() {
		// The shared list is created on the first spawn.
		if (m_decoys == null) {
			m_decoys = new ArrayList();
		}
		Vector3 pos = transform.position;
		pos.y = m_depth;
		transform.position = pos;
		
		m_timer = m_lifespan;
		m_decoys.Add(this);
	}
	
	void OnDespawned() {
		if (m_decoys != null) {
			m_decoys.Remove( this );
		}
	}

	void OnDestroy() {
		if (m_decoys != null) {
			m_decoys.Remove( this );
		}
	}

	void Update() {
		m_timer -= Time.deltaTime;
		if(m_timer <= 0) {
			PoolMgr.Pool.Despawn(transform);
		}
	}
}
