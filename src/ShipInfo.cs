/*
 * Keeps one ship's fixed data (role, class, size, speed and health caps, candidate names)
 * alongside its live targeting state. Update raises m_targetAccuracy while SubWeapons has this
 * ship as its target and lets it decay once a hold time passes. UpdateInfo grows m_targetedTime
 * and m_knownInfoLevel and refreshes bearing, range and heading relative to the player's sub.
 * Showing and hiding swaps the ship's renderers for a last-known-position marker, and ApplyDamage
 * cuts health and the speed cap, starting SinkShip once health reaches zero. Start looks up a
 * GameObject named "Sub", and SetShowShip uses the touch sphere made by AddTouchCollision.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ShipInfo : MonoBehaviour
{

	public enum RoleType {Transport, Escort, Player, None};
	public RoleType Role;
	public string Type;
	public int Displacement;
	public int Length;
	public int Level = 0;
	public string[] Names;
	public float maxSpeed;
	public float maxHealth;
	
	//Current special info:
	public string Name;
	public float Range;
	public float Bearing;
	public float Heading;
	public float Health;
	public float Speed;
	public float CurrentTurnRate;
	public float m_targetAccuracy = 0f;
	public float m_timeSinceLastTargeted = 0f;
	public float m_targetedTime = 0f;
	/// <summary>
	/// Runs from 0 to 6; GetDisplayName reveals the class at 5, and the name once m_identifed is
	/// set at 6.
	/// </summary>
	public int m_knownInfoLevel = 0;
	public bool m_identifed = false;
	public GameSettings.e_Difficulty m_minDifficulty;
	
	public List<Torpedo> m_targetedTorpedoes = new List<Torpedo>();
	public bool Visible;
	private Transform LKTMarker;
	private Transform m_chartViewProxy;
	public LastKnownPosition m_lastKnownPosition;
	private SubMovement m_playerSubScript;
	public Convoy m_convoy;
	private Transform m_chartBracket;
	private GameObject m_touchCollisionSphere;
	
	private bool m_sinking = false;
	
	private Vector3 m_subSighting;
	
	private List<Transform> m_fires;
	
	private void Awake()
	{
		// Scaled in Awake so every later use, including ApplyDamage's reductions, works on the
		// multiplied value.
		maxSpeed *= GameSettings.m_globalSpeedMultiplier;
		Health = maxHealth;
	}
	
	private void Start()
	{
		GameObject player = GameObject.Find("Sub");
		m_playerSubScript = player.GetComponent<SubMovement>();
		
		m_chartBracket = transform.FindChild("ChartBracket");
		
		Visible = true;
		m_subSighting = Vector3.zero;

		m_fires = new List<Transform>();
	}

	/// <summary>
	/// Prefers names absent from usedNames, and falls back to the full list when every name is
	/// taken. Example: Names {A,B} with usedNames {A} gives B; with usedNames {A,B} it gives A or
	/// B.
	/// </summary>
	public string GetRandomName(ArrayList usedNames)
	{
		//Since some ship types may have less avaliable names
		//then sim instances running them, there is a chance of name repeat.
		ArrayList availableNames = new ArrayList();
		
		foreach(string nm in Names)
		{
			if(!usedNames.Contains(nm))
				availableNames.Add(nm);
		}
		
		if(availableNames.Count == 0)
			availableNames.AddRange(Names);
		
		return (availableNames[Random.Range(0, availableNames.Count)] as string);
	}

	/// <summary>
	/// While targeted, accuracy rises by deltaTime/m_targetLockTime each frame, so it goes from 0
	/// to 1 in m_targetLockTime seconds; a 4 s lock time gains 0.25 per second. Once untargeted, it
	/// holds for m_targetLockHoldTime seconds, then falls toward 0 at a rate set by
	/// m_targetUnlockTime.
	/// </summary>
	public void Update()
	{
		if(this == SubWeapons.Instance.m_targetShipInfo)
		{
			// Reset on every targeted frame so the hold timer counts only from the moment
			// targeting stops.
			m_timeSinceLastTargeted = 0f;
			if(m_targetAccuracy < 1)
			{
				m_targetAccuracy += Time.deltaTime/SubWeapons.m_targetLockTime;
				if(m_targetAccuracy > 1)
					m_targetAccuracy = 1f;
			}
		}
		else
		{
			m_timeSinceLastTargeted += Time.deltaTime;
			if(m_targetAccuracy > 0 && m_timeSinceLastTargeted > SubWeapons.m_targetLockHoldTime)
			{
				m_targetAccuracy -= Time.deltaTime/SubWeapons.m_targetUnlockTime;
				if(m_targetAccuracy < 0)
					m_targetAccuracy = 0f;
			}
		}
	}
	
	/// <summary>
	/// Time accumulates only while the periscope is raised, and m_targetedTime is never reduced
	/// here, so known info only grows.
	/// </summary>
	public void UpdateInfo()
	{
		if (!SubMovement.Instance.m_scopeSubmerged)
		{
			m_targetedTime += Time.deltaTime;
		}
		
		if(m_knownInfoLevel < 6)
		{
			if(m_knownInfoLevel < 4)
			{
				// The level scales linearly up to 4 at one full lock time. With a 4 s lock time
				// and 3 s targeted, (int)(4*0.75) = 3. Once the level reaches 4, this branch
				// stops.
				m_knownInfoLevel = (int)(4f*(m_targetedTime/SubWeapons.m_targetLockTime));
			}
			else
			{
				//slowly gain remaining info
				float infoDelay = 3f;
				// With the 3 s delay, level 5 comes 3 s after the lock time, and level 6 with
				// identification comes 6 s after it.
				if(m_targetedTime > SubWeapons.m_targetLockTime+infoDelay)
				{
					m_knownInfoLevel = 5;
				}
				if(m_targetedTime > SubWeapons.m_targetLockTime+infoDelay*2f)
				{
					m_knownInfoLevel = 6;
					m_identifed = true;
				}
			}
		}
		
		UpdateBearing();
		UpdateRange();
		UpdateHeading();
	}
	
	public void SetSpeed(float newSpeed)
	{
		Speed = newSpeed;
	}
	
	private void UpdateHeading()
	{
		Heading = transform.rotation.eulerAngles.y;
	}
	
	public void UpdateRange()
	{
		// Range is measured from the active torpedo tube, while the bearing below is measured from
		// SubInfo's position.
		Vector3 currentSubPos = SubWeapons.Instance.m_torpedoTubes[SubWeapons.Instance.m_activeTorpedoTube].position;
		Vector3 vecToTarget = currentSubPos - transform.position;
		
		//don't account for Sub origin's height above submarine mesh
		vecToTarget.y = 0;
		
		Range = vecToTarget.magnitude;
	}
	
	public void UpdateBearing()
	{
		Vector3 vecToShip = this.transform.position - SubInfo.Instance.transform.position;
		// Atan2(x, z) gives degrees clockwise from world +Z in (-180, 180]. Negatives are wrapped
		// into 0–360, so a ship due -X gives -90, stored as 270.
		float angle = Mathf.Rad2Deg*Mathf.Atan2(vecToShip.normalized.x, vecToShip.normalized.z);
		if(angle < 0)
			angle = 360f + angle;
		
		//add on top of player's percieved bearing
		Bearing = m_playerSubScript.ComputeNewBearing(angle);
		// ComputeNewBearing's result may be negative, so it is wrapped into 0–360 again.
		if(Bearing < 0)
			Bearing = 360f + Bearing;
	}
	
	/// <summary>
	/// Transports map to yellow, escorts to red, and any other role to black.
	/// </summary>
	public static Color GetTargetColor(ShipInfo shipInfo)
	{
		if(shipInfo.Role == RoleType.Transport)
			return LastKnownPosition.m_yellow;
		else if(shipInfo.Role == RoleType.Escort)
			return LastKnownPosition.m_red;
		return Color.black;
	}
	
	/// <summary>
	/// Acts only on a change of state. Hiding places a last-known-position marker scaled to Length
	/// that carries the current heading and speed; showing removes that marker.
	/// </summary>
	public void SetShowShip(bool state)
	{
		if(state != Visible)
		{
			Rendering.SetRendererState(this.gameObject, state, false);
			m_touchCollisionSphere.SetActive(state);
			
			if(!state)
			{
				LKTMarker = FXManager.Instance.AddFXAtPosition(FXManager.FxType.LastKnownPosition, this.gameObject.transform.position);
				LKTMarker.localScale = new Vector3(Length, Length, Length);
				m_lastKnownPosition = LKTMarker.GetComponent<LastKnownPosition>();
				m_lastKnownPosition.m_lastKnownHeading = this.transform.forward;
				m_lastKnownPosition.m_lastKnownSpeed = Speed;
				m_lastKnownPosition.SetColor(GetTargetColor(this));
			}
			else
			{
				FXManager.Instance.RemoveFX(LKTMarker);
			}
			
			Visible = state;
		}
	}
	
	/// <summary>
	/// Renderers show only when surfaced and in range. When submerged and in range, a position-only
	/// proxy is created once and moved to the ship on every call; any other combination removes it.
	/// </summary>
	public void SetShowMarker(bool submerged, bool inRange)
	{
		Rendering.SetRendererState(this.gameObject, !submerged && inRange, false);
		
		if(submerged && inRange)
		{
			if(!m_chartViewProxy)
			{
				m_chartViewProxy = FXManager.Instance.AddFXAtPosition(FXManager.FxType.LastKnownPosition, this.gameObject.transform.position);
				m_chartViewProxy.localScale = new Vector3(Length, Length, Length);
				LastKnownPosition chartSighting = m_chartViewProxy.GetComponent<LastKnownPosition>();
				chartSighting.SetColor(GetTargetColor(this));
				chartSighting.PositionOnly();
			}
			
			m_chartViewProxy.transform.position = this.transform.position;
		}
		else
		{
			if(m_chartViewProxy)
			{
				FXManager.Instance.RemoveFX(m_chartViewProxy);
				m_chartViewProxy = null;
			}
		}
	}
	
	/// <summary>
	/// LKTMarker exists only while the ship is hidden, so it is removed here just in that case.
	/// </summary>
	private void Sink()
	{
		gameObject.AddComponent("SinkShip");
		//need to sink convoys as well
		if(m_convoy) 
			m_convoy.ShipSunk(this);
		
		ScoreCard.AddShip(this);
		
		if(!Visible)
			FXManager.Instance.RemoveFX(LKTMarker);
	}
	
	/// <summary>
	/// The speed cap is multiplied by the remaining health fraction on every hit, so reductions
	/// compound. With maxHealth 100 and maxSpeed 10, a 50 hit leaves maxSpeed 5; a further 25 hit
	/// leaves health 25 and maxSpeed 10*0.5*0.25 = 1.25. m_sinking makes Sink run once however many
	/// hits follow. Player-role ships pass damage to SubDamage instead.
	/// </summary>
	public void ApplyDamage(int damage)
	{
		if(Role != ShipInfo.RoleType.Player)
		{
			Health -= damage;
			
			//also slow down target depending on remaining health
			float fractionalHealth = Mathf.Clamp01(Health/maxHealth);
			maxSpeed *= fractionalHealth;
			
			Debug.Log(gameObject.name + " says: Aaaaahhhh, I'm hit! Health = " + Health + ", max speed = " + Speed);
			
			if(Health <= 0f && !m_sinking)
			{
				m_sinking = true;
				Sink();
			}
			
			//notify convoy my health has changed so they can care
			if(m_convoy)
			{
				m_convoy.ConvoyDamaged(this);
			}
		}
		else
		{
			SubDamage.Instance.DamageTaken(damage);
		}
	}
	
	public void SetSubSighting(Vector3 sightingPos)
	{
		m_subSighting = sightingPos;
	}
	
	public Vector3 GetSubSighting()
	{
		return m_subSighting;
	}
	
	/// <summary>
	/// Checks obj and then each ancestor in turn, returning the first ShipInfo found, so a child
	/// collider resolves to its ship. Returns null if none is found up to the root.
	/// </summary>
	public static ShipInfo Get(Transform obj)
	{
		ShipInfo info = obj.GetComponent<ShipInfo>();
		if(info != null)
			return info;
		if(obj.parent != null)
			return Get(obj.parent);
		return null;
	}
	public static ShipInfo Get(GameObject obj)
	{
		return Get(obj.transform);
	}
	public static ShipInfo Get(Component com)
	{
		return Get(com.transform);
	}
	
	/// <summary>
	/// Wording tiers: the role until level 5, the class from level 5, and the ship's own Name once
	/// identified.
	/// </summary>
	public string GetDisplayName()
	{
		string result;
		
		if(m_identifed)
		{
			result = "the " + Name;
		}
		else if(m_knownInfoLevel >= 5)
		{
			result = "an enemy " + Type;
		}
		else
		{
			result = "an enemy " + Role.ToString();
		}
		
		return result;
	}
	
	/// <summary>
	/// Keeps at most m_maxShipFires entries by dropping the oldest. New fires on a hidden ship
	/// start with renderers off to match the ship.
	/// </summary>
	public void AddFireFX(Transform newFire)
	{
		m_fires.Add(newFire);
		
		if(!Visible)
			Rendering.SetRendererState(newFire.gameObject, false, false);
		
		if(m_fires.Count > GameSettings.Instance.m_maxShipFires) 
		{
			// The oldest fire may already be destroyed, so it goes through FXManager only when
			// still alive, but it leaves the list either way.
			if(m_fires[0])
				FXManager.Instance.RemoveFX(m_fires[0]);
			
			m_fires.RemoveAt(0);
		}
	}
	
	public void ToggleChartBracket(bool state)
	{	
		if(m_chartBracket)
			m_chartBracket.gameObject.SetActive(state);
		
		if(state && m_chartBracket)
		{
			Rendering.SetRendererState(m_chartBracket.gameObject, true);
		}
	}
	
	public void AddSound()
	{
		AudioSource shipSrc = gameObject.AddComponent<AudioSource>();
		
		string sound = "ShipFromUnderwater";
		if(Role == RoleType.Transport)
			sound = "CargoShipEngine";
		
		shipSrc.clip = SoundManager.Instance.GetAudioClipByName(sound);
		shipSrc.maxDistance = 1000f;
		shipSrc.playOnAwake = true;
		shipSrc.loop = true;
		shipSrc.rolloffMode = AudioRolloffMode.Linear;
		
		shipSrc.Play();
	}
	
	public void AddTouchCollision()
	{
		//somehow my ship has multiple touch spheres - find and destroy
		if(transform.FindChild("TouchSphere")) 
			Destroy(transform.FindChild("TouchSphere").gameObject);
		
		m_touchCollisionSphere = new GameObject("TouchSphere");
		SphereCollider touchCollider = m_touchCollisionSphere.AddComponent<SphereCollider>();
		m_touchCollisionSphere.tag = "TouchShip";
		m_touchCollisionSphere.layer = LayerMask.NameToLayer("TouchShip");
		// Length/3 is integer division, and the radius is floored at 25. Length 120 gives 40;
		// Length 60 gives 20, which is raised to 25.
		touchCollider.radius = Length/3;
		if(touchCollider.radius < 25f) touchCollider.radius = 25f;
		touchCollider.isTrigger = true;
		m_touchCollisionSphere.transform.parent = transform;
		m_touchCollisionSphere.transform.localScale = new Vector3(1f, 1f, 1f);
		m_touchCollisionSphere.transform.position = transform.position;
		// Placed at the ship's position, then moved 5 units along its own up axis.
		m_touchCollisionSphere.transform.Translate(new Vector3(0f, 5f, 0f));
	}
	
	/// <summary>
	/// Iterates over a copy so that destroyed torpedoes can be removed from m_targetedTorpedoes
	/// inside the loop. Returns the smallest non-negative time from any live torpedo, or -1 when
	/// none reports one.
	/// </summary>
	public float GetTimeToTorpedoImpact()
	{
		float timeToImpact = -1f;
		
		foreach(Torpedo torpedo in new List<Torpedo>(m_targetedTorpedoes))
		{
			//clear any defunct torpedoes
			if(!torpedo)
				m_targetedTorpedoes.Remove(torpedo);
			else
			{
				float timeToTarget = torpedo.GetTimeToTarget();
				
				if(timeToTarget >= 0 && (timeToTarget < timeToImpact || timeToImpact < 0))
				{
					timeToImpact = timeToTarget;
				}
			}
		}
		
		return timeToImpact;
	}
	
	public bool IsSinking()
	{
		return m_sinking;
	}
	
	
	/// <summary>
	/// Debug overlay drawn only in periscope view, only with m_displayDebug on, and only for
	/// transports. Lines stack 12 pixels apart from the ship's screen position, with y flipped
	/// because GUI measures from the top.
	/// </summary>
	void OnGUI()
	{
		if(CameraSelect.m_currentCameraType != CameraSelect.CameraType.Periscope)
			return;
		
		if(!GameSettings.Instance.m_displayDebug) return;

		if(Role != RoleType.Transport) return;
		
		Vector3 screenPos = CameraSelect.m_currentCamera.GetComponent<Camera>().WorldToScreenPoint(transform.position);
		GUI.contentColor = Color.black;
		
		string[] info = new string[] {Type + " '" + Name + "'", "Speed: " + Mathf.RoundToInt(Speed) + "/" + maxSpeed, "Health: " + Health + "/" + maxHealth, "Range: " + Range + " Visible:" + Visible};
		Rect infoPosition = new Rect(screenPos.x, Screen.height - screenPos.y, 600, 20);
		
		foreach(string infoStr in info)
		{
			GUI.Label(infoPosition, infoStr);
			infoPosition.y += 12;
		}
	}

}
