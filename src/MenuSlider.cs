/*
 * Slider menu entry. Create instantiates the MenuSlider prefab and runs Init, which finds the
 * scrollbar and "TextValue" mesh, runs the base Init, then applies the starting value.
 * ValueChanged copies the scrollbar value, shows it as a whole percentage and sends it to the
 * parent menu method named at creation.
 */
using UnityEngine;

public class MenuSlider : MenuItemBase {

	public float m_value = 0;

	tk2dUIScrollbar m_scrollBar;

	tk2dTextMesh m_textValue;
	
	string m_methodName;

	void Start() {
		
		
		
	}

	
	
	void Init(Menu parent, string theText, int theWidth, int theHeight, string methodName, bool enabled, float initialValue) {
		
		// m_itemObj must be set before the base Init, which parents and positions it.
		m_itemObj = gameObject;
		m_scrollBar = m_itemObj.GetComponent<tk2dUIScrollbar>();
		m_textValue = m_itemObj.transform.FindChild("TextValue").GetComponent<tk2dTextMesh>();

		m_methodName = methodName;

		// Init base
		Init(parent, theText, theWidth, theHeight, methodName, enabled);
		
		m_value = initialValue;
		m_scrollBar.Value = m_value;
		

	}
	
	



	public static MenuSlider Create(Menu parent, string theText, int width, int Height, string methodName, float initialValue){
		
		GameObject newbie = (GameObject)GameObject.Instantiate(PrefabManager.GetPrefab(PrefabManager.e_Prefab.MenuSlider));
		MenuSlider item = newbie.AddComponent<MenuSlider>();
		
		item.Init(parent, theText, width, Height, methodName, true, initialValue);
		
		return item;
	}

	public void ValueChanged() {
		m_value = m_scrollBar.Value;
		// The value is shown as a truncated percentage: 0.456 displays as 45.
		m_textValue.text = ((int)(m_scrollBar.Value * 100)).ToString();
		parentMenu.SendMessage(m_methodName, m_value);
	}
}
