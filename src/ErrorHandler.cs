using UnityEngine;

// Tells the player when something could not be saved; never throws, so the game goes on.
public static class ErrorHandler
{
	public static void ShowWriteErrorMessage(string message)
	{
		Debug.LogError("Write error: " + message);
		try
		{
			string text = "Unable to save your game data.\nPlease check the free space on your device.\n\n" + message;
			GUIInfoBox box = GUIInfoBox.Instance;
			box.StartCoroutine(box.Display(text));
		}
		catch (System.Exception ex)
		{
			Debug.LogError("Could not show the write error: " + ex.Message);
		}
	}
}
