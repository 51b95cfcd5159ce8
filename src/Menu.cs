using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Base of the menus made of MenuItemBase entries (GUIMenu, MenuPatrol, MenuTutorial, MenuWrapper).
/// A subclass builds its entries in its Update when m_showMenu is set and m_menuOn is not, then calls
/// ArrangeMenuItems; the entries are stacked around the middle of the GUI camera and flip in one by one.
/// </summary>
public class Menu : MonoBehaviour {

	// set to show the menu, cleared to hide it
	public bool m_showMenu;
	
	// true once the entries for the current mode are built
	public bool m_menuOn;
	
	public List<MenuItemBase> m_buttons = new List<MenuItemBase>();
	
	public int m_buttonWidth = 600;
	public int m_buttonHeight = 100;
	
	// gap between two entries
	public int m_buttonSpacing = 20;
	
	// delay between the flips of two entries
	public float m_flipInDelay = 0.05f;
	
	// true when closing the menu should unpause the game, because the game was running when it opened
	public bool m_unPauseOnClose;
	
	// shift of the whole menu from the centre of the GUI camera
	public Vector2 m_menuOffset;
	
	// parent of the entries
	public GameObject m_menuRootObj;

	// Use this for initialization
	public void Start() {
	}
	
	// Update is called once per frame
	public void Update() {
		// flip the entries in; this runs on real time, so a paused game still animates the menu
		foreach (MenuItemBase item in m_buttons) {
			if (item) {
				item.SetRotation();
			}
		}
	}
	
	/// <summary>
	/// Shows the menu and pauses the game; closing it with CloseMenu() unpauses it again if it was
	/// running when the menu opened.
	/// </summary>
	public void ShowMenu() {
		ShowMenu(true);
	}
	
	/// <summary>
	/// ShowMenu(false) only shows the menu again, without touching the pause state.
	/// </summary>
	public void ShowMenu(bool pause) {
		if (pause && !m_showMenu) {
			m_unPauseOnClose = !GameSettings.Instance.m_paused;
			if (!GameSettings.Instance.m_paused) {
				GameSettings.Instance.Pause();
			}
		}
		m_showMenu = true;
	}
	
	public void CloseMenu() {
		CloseMenu(true);
	}
	
	/// <summary>
	/// Hides the menu and removes its entries. CloseMenu(false) leaves the pause state alone, for a
	/// dialog shown while the menu is away.
	/// </summary>
	public void CloseMenu(bool unPause) {
		m_showMenu = false;
		m_menuOn = false;
		ClearMenu();
		
		if (unPause && m_unPauseOnClose) {
			GameSettings.Instance.Unpause();
		}
	}
	
	/// <summary>
	/// Destroys all entries.
	/// </summary>
	public void ClearMenu() {
		foreach (MenuItemBase item in m_buttons) {
			if (item) {
				Destroy(item.m_itemObj);
			}
		}
		m_buttons.Clear();
	}
	
	/// <summary>
	/// Stacks the entries top to bottom, centred on the GUI camera plus m_menuOffset, and sets them
	/// to flip in one after the other.
	/// </summary>
	public void ArrangeMenuItems() {
		Vector2 resolution = GameObject.Find("GUICamera").GetComponent<tk2dCamera>().NativeResolution;
		
		int totalHeight = 0;
		foreach (MenuItemBase item in m_buttons) {
			totalHeight += item.height + m_buttonSpacing;
		}
		totalHeight -= m_buttonSpacing;
		
		// Example: three 100 high entries with 20 gaps are 340 high, so on a 768 high screen the
		// first centre sits at 384 + 170 - 50 = 504.
		int y = (int)(resolution.y / 2 + m_menuOffset.y) + totalHeight / 2;
		
		float startTime = Time.realtimeSinceStartup;
		for (int i = 0; i < m_buttons.Count; i++) {
			MenuItemBase item = m_buttons[i];
			y -= item.height / 2;
			item.SetPosition(y);
			y -= item.height - item.height / 2 + m_buttonSpacing;
			
			item.m_startTime = startTime + i * m_flipInDelay;
		}
	}
	
	/// <summary>
	/// Makes the subclass build its entries again on the next Update, e.g. after a mode change.
	/// </summary>
	public void redrawMenu() {
		m_menuOn = false;
	}
}
