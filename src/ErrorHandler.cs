using UnityEngine;

// Tells the player when something could not be saved.
public static class ErrorHandler
{
	public static void ShowWriteErrorMessage(string message)
	{
		Debug.LogError("Write error: " + message);
		string text = "Unable to save your game data.\nPlease check the free space on your device.\n\n" + message;
		GUIInfoBox box = GUIInfoBox.Instance;
		box.StartCoroutine(box.Display(text));
	}
}
