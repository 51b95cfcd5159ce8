/*
 * One row of the damage panel, for a single submarine location. SetStatus turns a LocationDamage
 * into an LED colour, a shrinking coloured light bar and, when destroyed, a red name. Update eases
 * the row toward m_yPos and opens the GUIDamageMap description on a long press. It also re-runs
 * SetStatus when surfacing or diving changes whether a surface-only repair is possible.
 * ButtonClicked picks this location for repair.
 */
using UnityEngine;

public class DamageIndicator : MonoBehaviour {
	
	public SubDamage.e_Location m_location;
	public SubDamage.LocationDamage m_locationDamage;
	
	private LEDController m_LED;
	private tk2dSlicedSprite m_lightBar;
	private tk2dSlicedSprite m_wrench;
	private tk2dTextMesh m_text;
	/// <summary>
	/// Bar width range: x is the empty width 0 and y is the full width 116.
	/// </summary>
	private Vector2 m_lightBarMinMax = new Vector2(0,116);
	private Vector2 m_lightBarDimensions = new Vector2(116,30);
	private Color m_color;
	private tk2dUIItem m_button;
	private float m_pressStartTime;
	private bool m_pressed;
	public float m_yPos;
	public const int m_ySpacing = 32;

	void Awake() {
		m_LED = transform.FindChild("StatusLight").GetComponent<LEDController>();
		m_lightBar = transform.FindChild("LightBar").GetComponent<tk2dSlicedSprite>();
		m_wrench = transform.FindChild("Repairs/WrenchGraphic").GetComponent<tk2dSlicedSprite>();
		m_text = transform.FindChild("Name").GetComponent<tk2dTextMesh>();
		m_button = GetComponent<tk2dUIItem>();
		
		m_color = Color.green;
		
		m_yPos = -50;
	}
	
	public void SetRepairState(bool state) {
		m_wrench.GetComponent<Renderer>().enabled = state;
	}
	
	public void SetStatus(SubDamage.LocationDamage dmg) {
		LEDController.LEDColor LEDcolor = LEDController.LEDColor.Red;
	
		// Destroyed and any later state empties the bar and reddens the name. The LED stays Red,
		// and the bar keeps the last m_color.
		if (dmg.damageState >= SubDamage.e_DamageState.destroyed) {
			m_lightBarDimensions.x = 0;
			m_text.color = Color.red;
			m_text.Commit();
		}
		else if (dmg.damageState == SubDamage.e_DamageState.damaged) {
			LEDcolor = LEDController.LEDColor.Yellow;
			
			// Colour runs green to yellow as damage goes from 0 to 0.5, then yellow to red from
			// 0.5 to 1. For example, 0.75 gives a colour halfway between yellow and red.
			if (dmg.damageLevel > 0.5f) {
				m_color = Color.Lerp(Color.yellow, Color.red, (dmg.damageLevel-0.5f)*2);
			} else {
				m_color = Color.Lerp(Color.green, Color.yellow, (dmg.damageLevel*2));
			}
			
			// Width falls linearly from 116 at no damage to 0 at full damage; damage 0.25 gives
			// 87.
			m_lightBarDimensions.x = Mathf.Lerp(m_lightBarMinMax.y, m_lightBarMinMax.x, dmg.damageLevel);
		}
		else {
			LEDcolor = LEDController.LEDColor.Green;
		}
		// A surface-only repair shows Red while submerged, whatever its damage state.
		if (dmg.surfaceRepairOnly) {
			if (SubMovement.Instance.m_submerged) {
				LEDcolor = LEDController.LEDColor.Red;
			}
		}
		m_LED.SetColor(LEDcolor);
		m_lightBar.dimensions = m_lightBarDimensions;
		m_lightBar.color = m_color;
	}

	void ShowDescription() {
		SubDamage.LocationDamage locDamage = SubDamage.Instance.m_locations[(int) m_location];
		// Nothing is done if the map already shows this location.
		if (GUIDamageMap.Instance.IsOpen() && GUIDamageMap.Instance.m_locdmg == locDamage) {
			return;
		}
		GUIDamageMap.Instance.Show(locDamage); 
	}
	
	void Update() {
		
		if ( transform.position.y != m_yPos) {
			Vector3 pos = transform.position;
			// Moves a tenth of the remaining gap each frame: from 20 units away it moves 2, then
			// 1.8, and so on.
			float ydelta = (m_yPos - transform.position.y)/10;
			pos.y += ydelta;
			transform.position = pos;
		}
		
		if (m_button.IsPressed) {
			if (!m_pressed) {
				m_pressed = true;
				m_pressStartTime = Time.realtimeSinceStartup;
			}
			// Holding longer than GUI2D.m_buttonHoldTime opens the description once. Releasing the
			// button and clearing m_pressed restart the timing.
			if (Time.realtimeSinceStartup - m_pressStartTime > GUI2D.m_buttonHoldTime) {
				ShowDescription();
				m_button.Release();
				m_pressed = false;
			}
		} else {
			m_pressed = false;
		}
		
		// SetStatus runs again only when the LED disagrees with the surfaced or submerged state,
		// not every frame.
		if(m_locationDamage.surfaceRepairOnly) {
			if (SubMovement.Instance.m_surfaced && m_LED.m_color == LEDController.LEDColor.Red) {
				SetStatus(m_locationDamage);
			} else if(SubMovement.Instance.m_submerged && m_LED.m_color != LEDController.LEDColor.Red) {
				SetStatus(m_locationDamage);
			}
		}
	}
	
	public void ButtonClicked() {	
		if (SubDamage.Instance.GetDamageState(m_location) == SubDamage.e_DamageState.destroyed) {
			return;		
		}
		
		SubDamage.LocationDamage locdmg = SubDamage.Instance.m_locations[(int)m_location];
		// A surface-only repair can't be chosen underwater, so the error sound plays instead.
		if (locdmg.surfaceRepairOnly && SubMovement.Instance.m_submerged) {
            SoundManager.Instance.PlayClip("Error");
			return;
		}
		SubDamage.Instance.SetRepairLocation(m_location);
		
		// An open map switches to this location's description.
		if (GUIDamageMap.Instance.IsOpen()) {
			ShowDescription();
		}
	}
}
