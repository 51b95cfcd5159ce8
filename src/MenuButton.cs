using UnityEngine;

/// <summary>
/// Button entry; a click sends the method name given at creation to the parent menu, where
/// IEnumerator methods run as coroutines.
/// </summary>
public class MenuButton : MenuItemBase {

	string m_methodName;

	void InitButton(Menu parent, string theText, int theWidth, int theHeight, string methodName, bool enabled) {
		
		// The item object must be set before the base Init, which parents and positions it.
		m_itemObj = gameObject;
		m_methodName = methodName;
		
		// The prefab's UI item sends its click to ButtonClicked on this object.
		tk2dUIItem uiItem = m_itemObj.GetComponent<tk2dUIItem>();
		if (uiItem) {
			uiItem.sendMessageTarget = m_itemObj;
			uiItem.SendMessageOnClickMethodName = "ButtonClicked";
		}
		
		// Init base
		Init(parent, theText, theWidth, theHeight, methodName, enabled);
	}

	/// <summary>
	/// A button of the default size (600x100).
	/// </summary>
	public static MenuButton Create(Menu parent, string theText, string methodName) {
		return Create(parent, theText, (int)defaultSize.x, (int)defaultSize.y, methodName);
	}

	public static MenuButton Create(Menu parent, string theText, int width, int height, string methodName) {
		
		GameObject newbie = (GameObject)GameObject.Instantiate(PrefabManager.GetPrefab(PrefabManager.e_Prefab.MenuButton));
		MenuButton item = newbie.AddComponent<MenuButton>();
		
		item.InitButton(parent, theText, width, height, methodName, true);
		
		return item;
	}

	// A disabled button still clicks; only its tint changes, so the menu checks again on click.
	public void ButtonClicked() {
		parentMenu.SendMessage(m_methodName);
	}
}
