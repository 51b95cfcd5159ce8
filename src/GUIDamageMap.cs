/*
 * Shows a damage panel for one sub location: a title, a description and a rotating model in which
 * the damaged part uses a pulsing red material and every other part uses the normal one. Show
 * fills the text, swaps the material on each child of the model root, opens the panel through the
 * GUIItem state machine and starts Animate. Animate spins the model and pulses the colour until
 * the panel starts closing. Update copies the base class's open and close scale into the 3D
 * camera's zoom, so the model grows and shrinks with the panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class GUIDamageMap : GUIItem
{
	float m_rotSpeed = 24.0f;

	tk2dTextMesh m_descriptionTextMesh;
	tk2dTextMesh m_titleTextMesh;

	Material m_damageMaterial;
	Material m_normalMaterial;

	Transform m_geoRoot;

	tk2dCamera m_3DCam;

	public SubDamage.LocationDamage m_locdmg;

	bool m_animating = false;

	private static GUIDamageMap instance;
	/// <summary>
	/// Looks for a scene object named "GUIDamageMap" and loads the prefab from Resources only if
	/// none is found. Closing destroys the panel, so the next access makes a new one.
	/// </summary>
	public static GUIDamageMap Instance
	{
		get {
			if (instance == null)
			{
				GameObject obj = GameObject.Find("GUIDamageMap");
				if (obj)
					instance = obj.GetComponent<GUIDamageMap> ();
				if (instance == null)
				{
					obj = GameObject.Instantiate(Resources.Load("GUIDamageMap", typeof(GameObject))) as GameObject;
					instance = obj.GetComponent<GUIDamageMap>();
				}
			}

			return instance;
		}
	}

	protected override void Awake()
	{
		m_descriptionTextMesh = transform.FindChild("TextDescriptionMesh").GetComponent<tk2dTextMesh> ();
		m_titleTextMesh = transform.FindChild ("TextTitleMesh").GetComponent<tk2dTextMesh>  ();

		m_geoRoot = transform.FindChild ("DamageMap/TypeVIIDamageMapMesh");
		m_normalMaterial = m_geoRoot.FindChild("AftTorpedo").GetComponent<Renderer>().material;
		// The DamageMatHolder child exists only to carry the damage material, and Show leaves its
		// renderer alone.
		m_damageMaterial = m_geoRoot.FindChild("DamageMatHolder").GetComponent<Renderer>().material;

		// Red stays at 1, so the pulse in Animate moves the colour between red and white by
		// changing green and blue together.
		m_damageMaterial.color = Color.red;

		m_3DCam = transform.FindChild ("DamageMap/DamageMapCamera").GetComponent<tk2dCamera> ();

		base.Awake ();
	}

	protected override void Update()
	{
		base.Update();

		if (m_state == e_State.opening || m_state == e_State.closing)
		{
			m_3DCam.ZoomFactor = m_scale;
		}
	}

	void OKButtonPressed()
	{
		Close();
	}

	public bool IsOpen()
	{
		return (m_state != e_State.closed && m_state != e_State.closing);
	}

	public void Show (SubDamage.LocationDamage locdmg)
	{
		m_locdmg = locdmg;

		m_titleTextMesh.text = "Damage to " + locdmg.name;
		m_descriptionTextMesh.text = locdmg.description;
		if (locdmg.surfaceRepairOnly)
		{
			m_descriptionTextMesh.text += Colors.ColorToHex (Color.yellow) + "\nCan only be repaired when surfaced.";
		}

		foreach (Transform child in m_geoRoot)
		{
			if (child.name.Equals("DamageMatHolder"))
			{

			}
			else if (child.name.ToLower().Equals(locdmg.location.ToString().ToLower()))
			{
				child.GetComponent<Renderer> ().material = m_damageMaterial;
			}
			else
			{
				child.GetComponent<Renderer> ().material = m_normalMaterial;
			}	
		}

		Open ();
		// If an earlier Animate is still running, the new one exits at once, so repeated Show
		// calls do not stack rotation.
		StartCoroutine (Animate());
	}

	IEnumerator Animate()
	{
		if (m_animating)
		{
			yield break;
		}

		float gb = 0.0f;
		float offset = 2.0f;

		while (m_state != e_State.closed && m_state != e_State.closing)
		{
			m_animating = true;
			m_geoRoot.Rotate (Vector3.up, m_rotSpeed * Time.deltaTime);

			// With offset 2, gb rises by about 0.033 each frame at 60 fps and passes 1 after about
			// half a second. It then falls back past 0, so each full red-white-red cycle takes
			// about a second.
			gb += offset * Time.deltaTime;
			if (gb < 0.0f || gb > 1.0f)
			{
				offset *= -1.0f;
			}

			m_damageMaterial.color = new Color (m_damageMaterial.color.r, gb, gb);

			yield return 0;
		}

		m_animating = false;
	}
}
