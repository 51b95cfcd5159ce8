/*
 * Shows an LED as a sprite named "LED" plus colour plus state, such as "LEDRedOn". On and Off set
 * that sprite once, while Flashing lets Update swap between the On and Off sprites every
 * m_flashTime seconds. SetColor and SetState both go through SetLED, which only acts when
 * something changes.
 */
using UnityEngine;

public class LEDController : MonoBehaviour {

	public enum LEDColor
	{
		Green,
		Yellow,
		Red
	}
	
	public enum LEDState
	{
		On,
		Off,
		Flashing
	}

	public LEDColor m_color;
	public LEDState m_State;

	public float m_flashTime = 0f;
	float m_timer = 0f;

	tk2dSlicedSprite m_sprite = null;


	bool m_currentFlashState = false;

	void Awake()
	{
		m_sprite = GetComponent<tk2dSlicedSprite>();
	}

	// Use this for initialization
	void Start () {
		SetState(m_State);
		SetColor(m_color);
		// The Inspector's state and color are no change to SetLED, so their sprite is set here.
		if(m_State != LEDState.Flashing)
		{
			SetSprite();
		}

		// A zero flash time from the Inspector becomes half a second.
		if(m_flashTime == 0)
		{
			m_flashTime = 0.5f;
		}
	}
	
	// Update is called once per frame
	void Update () {
		
		if(!m_sprite)
			return;

		if(m_State == LEDState.Flashing)
		{
			// The timer starts at 0 and the flash state starts false, so the first frame of
			// flashing shows the On sprite.
			m_timer -= Time.deltaTime;
			if(m_timer <= 0.0f)
			{
				if(m_currentFlashState)
				{
					SetSprite("Off");
				}else{
					SetSprite("On");
				}
				
				m_currentFlashState = !m_currentFlashState;
				m_timer = m_flashTime;
			}
		}
	}


	void SetSprite(string state)
	{
		m_sprite.SetSprite("LED" + m_color.ToString() + state);
	}

	void SetSprite()
	{
		SetSprite(m_State.ToString());
	}



	public void SetLED(LEDColor color, LEDState state)
	{
		// Flashing leaves the sprite to Update, so entering it keeps whatever sprite was showing
		// until the next toggle.
		if(state != m_State || color != m_color)
		{
			m_State = state;
			m_color = color;
			if(m_State != LEDState.Flashing)
			{
				SetSprite();
			}
		}
	}

	public void SetColor(LEDColor color)
	{
		SetLED(color, m_State);
	}

	public void SetState(LEDState state)
	{
		SetLED(m_color, state);
	}

	public void SetState(bool state)
	{
		if(state == false)
		{
			SetState(LEDState.Off);
		}else{
			SetState(LEDState.On);
		}
	}
}
