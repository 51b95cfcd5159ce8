using UnityEngine;
using System.Collections;

/*
 *  This class handles the graphical user interface for the main gameplay.
 *  The main GUI has these components:
 *  	- damage indicators
 *  	- depth gauge
 *  	- throttle gauge
 */

public class GUIMain : MonoBehaviour 
{
	// depth control button textures and index enum
	public Texture[] 	DepthControlButtons; 
	
	// button areas that are part of the main GUI.  any area where the mouse is that is
	// contained in one of these areas should not cause the sub to move (GameMouseController).
	public ArrayList 	m_guiAreas;
	
	// arrays of textures for different "modes" of buttons (on, off, disabled, etc)
	public Texture[] 	m_FireTorpedoButtons;
	public Texture[]	m_FireDeckGunButtons;
	public Texture[]	m_ViewSelectButtons;
	
	public Texture		m_CenterViewButton;
	
	public Texture		m_scrollNumbers;
	public Texture 		m_depthGaugeFrame;
	public Texture		m_throttleGauge;
	public Texture		m_throttleIndicator;
	
	// skin used by the main GUI
	public GUISkin		m_GUIMainSkin;
	
	// textures for the damage icons
	public Texture2D[]	damageColors;
		
	// sub damage object
	private SubDamage	m_subDamage;
	
	
	// visual size parameters
	private int			m_buttonSize;
	private int			m_buttonSpacing;
	
	// debug object for display debugging information
	private GUIDebug	m_debugScript;
	
	private Vector4		m_depthGaugeSize;
	private Vector4		m_ThrottleGaugeSize;
	private float		m_throttleIndicatorPos;
	
	private bool		m_showThrottleSlider;
	private float		m_throttleSliderPos;
	
	private Rect		m_rect;
	private Rect 		m_mainGUIarea;
	
	void Awake()
	{
		m_guiAreas	= new ArrayList();
	}
	
	// Use this for initialization
	void Start () 
	{
		GameObject		subObject;
		
		// find the sub
		subObject	= GameObject.Find( "Sub" );
		
		// also get access to the damage script
		m_subDamage	= (SubDamage)subObject.GetComponent( typeof( SubDamage ) );

		// One eighth of the screen height, so 720 pixels gives 90 and anything under 640 is
		// clamped to 80.
		m_buttonSize	= Screen.height / 8;
		// give a little more room on small screens
		if ( m_buttonSize < 80 )
			m_buttonSize	= 80;
			
		// Spacing is integer division, so an 80 or 90 pixel button gets 4 pixels between
		// components.
		m_buttonSpacing	= m_buttonSize / 20;
		
		// set the skin sizes based on the double button size
		m_GUIMainSkin.label.fontSize	= (int)(m_buttonSize / 2.5f);
		
		m_GUIMainSkin.button.fixedWidth		= m_buttonSize;
		m_GUIMainSkin.button.fixedHeight	= m_buttonSize;

		// Gauge metrics are authored for a 90 pixel button and scaled below; components are depth
		// (frame width, digit width, digit height, inset) and throttle (gauge width, unused,
		// indicator width, indicator height).
		m_depthGaugeSize	= new Vector4( 100, 28, 52, 4 );
		m_ThrottleGaugeSize	= new Vector4( 80, 90, 47, 27 );
		
		m_throttleSliderPos	= SubMovement.Instance.m_throttle;
		
		// With the 80 pixel floor the factor is at least 0.89; on a 1080 pixel screen the button
		// is 135 and the factor 1.5.
		float	scaleFactor	= m_buttonSize / 90f;
		m_depthGaugeSize	*= scaleFactor;
		m_ThrottleGaugeSize	*= scaleFactor;
		
		m_mainGUIarea	= new Rect( 0, Screen.height - m_buttonSize, Screen.width, m_buttonSize );
		
		m_rect			= new Rect( m_mainGUIarea.xMin, m_mainGUIarea.yMin, m_buttonSize, m_buttonSize );
	}
	
	void OnGUI()
	{
		// place beginning of rectangle on the left of the screen, vertically at the top of the button region
		m_rect.x	= m_mainGUIarea.xMin;
		
		// empty out the list of GUI areas so we can recompute it this frame
		m_guiAreas	= new ArrayList();
		
		m_guiAreas.Add( m_mainGUIarea );
		
		// temporary
		m_rect.x	= 250;
	}
			
	public float DrawDamageIndicators( int positionX )
	{
		int damageWidth 	= 80;
		int damageHeight	= 20;
		int damageMargin	= 4;
		
		int damageX			= Screen.width - damageWidth;
		int damageY			= Screen.height - damageHeight - damageMargin;
				
		// draw individual damage icons
		GUI.skin		= m_GUIMainSkin;
		
		GUIStyle dmgStyle	= new GUIStyle();
		
		dmgStyle.normal.background	= damageColors[0];
		dmgStyle.alignment			= TextAnchor.MiddleCenter;
		
		// Labels stack upward from the bottom-right corner, one 24 pixel step per location;
		// damageColors needs at least three entries.
		for ( int i=0; i<m_subDamage.m_locations.Count; ++i )
		{
			Rect		dmgDetailsRect;
			
			dmgDetailsRect	= new Rect( damageX, damageY, damageWidth, damageHeight );
			
			dmgStyle.normal.background	= damageColors[0];
			
			// set color based on damage state
			if ( m_subDamage.m_locations[i].damageState == SubDamage.e_DamageState.offline )
				dmgStyle.normal.background	= damageColors[2];
			else if ( m_subDamage.m_locations[i].damageState == SubDamage.e_DamageState.damaged )
				dmgStyle.normal.background	= damageColors[1];
				
			// set text color based on repair state
			if ( i == m_subDamage.m_currentRepairLocationIdx )
				dmgStyle.normal.textColor	= Color.white;
			else
				dmgStyle.normal.textColor	= Color.black;
				
			// The label text comes from the location index, so m_locations must follow the order
			// of e_Location.
			GUI.Label( dmgDetailsRect, ((SubDamage.e_Location)i).ToString(), dmgStyle );
			
			// move up the coordinate space
			damageY	-= damageHeight + damageMargin;
		}
		
		// The skin is reset so other OnGUI code does not inherit the main skin.
		GUI.skin = null;
		
		// temporary
		return 1;
	}
		
	public void DrawThrottleGauge()
	{
		Vector2	buttonPos	= new Vector2( m_rect.x, Screen.height - m_buttonSize );
		
		Rect	throttleGaugeRect	= new Rect( buttonPos.x, buttonPos.y, m_ThrottleGaugeSize[0], m_buttonSize );
		
		GUIStyle	style	= new GUIStyle();
		style.stretchHeight	= true;
		style.stretchWidth	= true;
		
		bool	gaugeClicked	= GUI.Button( throttleGaugeRect, m_throttleGauge, style );
		if ( gaugeClicked )
			m_showThrottleSlider	= !m_showThrottleSlider;
			
		if ( m_showThrottleSlider )
		{
			// When open, the slider fills the whole screen height above the bottom bar in the
			// gauge's column.
			throttleGaugeRect.y			= 0;
			throttleGaugeRect.height	= Screen.height - m_buttonSize;
			
			// add the slider to the list of control areas so the mouse doesn't affect the sub
			m_guiAreas.Add( throttleGaugeRect );
			
			// set the width of the slider
			m_GUIMainSkin.verticalSlider.fixedWidth	= m_buttonSize;
						
			// Top value is 1 and bottom -1, so dragging up means more forward throttle.
			m_throttleSliderPos		= GUI.VerticalSlider( throttleGaugeRect, m_throttleSliderPos, 1f, -1f, m_GUIMainSkin.verticalSlider, m_GUIMainSkin.verticalSliderThumb );
			
			// TEMPORARY
			SubMovement.Instance.m_throttle	= m_throttleSliderPos;
		}
		
		// find the top of the indicator segment
		// between the full up and down positions.
		int	indicatorPos	= (int)buttonPos.y + m_buttonSize / 2;
		int	gaugeLength		= indicatorPos - (int)buttonPos.y;
			
		// Throttle runs from -1 to 1, so full ahead moves the indicator up by half a button and
		// full reverse down by the same.
		indicatorPos		-= (int)(gaugeLength * ( SubMovement.Instance.m_throttle ) );
		
		// and center in the thumb src rect
		indicatorPos	-= (int)(m_ThrottleGaugeSize[3] / 2f);
		
		
		// Zero is the unset value, so the first frame snaps the indicator into place instead of
		// sliding from the top of the screen.
		if ( m_throttleIndicatorPos == 0 )
			m_throttleIndicatorPos	= indicatorPos;
			
		// The indicator eases toward its target at 10 pixels per second and can overshoot by one
		// frame's step, leaving it jittering around the target.
		if ( m_throttleIndicatorPos < indicatorPos )
			m_throttleIndicatorPos	+= (10f * Time.deltaTime);
		else if ( m_throttleIndicatorPos > indicatorPos )
			m_throttleIndicatorPos	-= (10f * Time.deltaTime);
		
		throttleGaugeRect	= new Rect( buttonPos.x, m_throttleIndicatorPos, m_ThrottleGaugeSize[2], m_ThrottleGaugeSize[3]	);
		
		GUI.DrawTexture( throttleGaugeRect, m_throttleIndicator );
		
		
		// advance the rect
		m_rect.x	+= m_ThrottleGaugeSize[0] + m_buttonSpacing;
	}
	
	public void DrawDepthGauge()
	{
		Vector2 buttonPos= new Vector2( m_rect.x, Screen.height - m_buttonSize );
		
		Rect depthGaugeRect	= new Rect( buttonPos.x, buttonPos.y, m_depthGaugeSize[0], m_buttonSize );
		
		GUI.DrawTexture( depthGaugeRect, m_depthGaugeFrame );

		depthGaugeRect	= new Rect( buttonPos.x + m_depthGaugeSize[3], buttonPos.y + m_depthGaugeSize[3], m_depthGaugeSize[1], m_depthGaugeSize[2] );
		
		float[]	digits	= new float[ 3 ];
		
		Rect[]	uvRects	= new Rect[ 3 ];
		
		for ( int digit=1; digit<=3; ++digit )
		{
			Rect	uvRect	= GetNumberWheelUVs( Mathf.Abs( SubMovement.Instance.positiony ), digit, ref digits );
			
			// Digit 1 is the ones place and is stored last so the loop below draws hundreds, tens,
			// ones from left to right.
			uvRects[ 3 - digit ]	= uvRect;
		}
			
		for ( int i=0; i<3; ++i )
		{
			GUI.DrawTextureWithTexCoords( depthGaugeRect, m_scrollNumbers, uvRects[ i ] );
			
			depthGaugeRect.x	+= m_depthGaugeSize[1] + m_depthGaugeSize[3];
		}
		
		// advance the rect
		m_rect.x	+= m_depthGaugeSize[0] + m_buttonSpacing;
	}
	
	public Rect GetNumberWheelUVs( float number, int digit, ref float[] digits )
	{
		// Integer division isolates one decimal place: depth 347.6 gives 7 for digit 1, 4 for
		// digit 2 and 3 for digit 3.
		float curDigit	= (int)( number / (int)(Mathf.Pow( 10,digit-1 ) ) ) % 10;
		
		// get any rollover excess for this digit
		float	rollOverDigits =0;
				
		if ( digit == 1 )
		{
			// use the fractional part for the first digit			
			rollOverDigits	= number - Mathf.FloorToInt( number );
		}
		// roll up if the next digit is close to new value
		else if ( digits[digit-2] >= 9 )
		{
			// A higher wheel starts turning only while the wheel below is past 9; a ones value of
			// 9.4 adds 0.4 to the tens wheel. Digits must therefore be computed from 1 upward.
			rollOverDigits	= digits[digit-2] - 9;
		}
				
		curDigit	+= rollOverDigits;
		
		digits[digit-1]	= curDigit;
		
		// The number strip holds ten stacked digits, each a tenth of the texture height, so the v
		// offset is digit times 0.1.
		return new Rect( 0, curDigit * 0.1f, 1, 0.1f );
	}
	
	public bool IsPointInGUIArea( Vector2 point )
	{
		foreach ( Rect rect in m_guiAreas )
		{
			// Stored rects use GUI coordinates with y down; this flips them to screen coordinates
			// with y up, so the point passed in must be in screen space.
			Rect	guiArea	= new Rect( rect.x, Screen.height - rect.yMax, rect.width, rect.height );
			
			if ( guiArea.Contains( point ) )
				return true;
		}
		
		return false;
	}
}
