// Stand-in for the CameraFade screen overlay plug-in (plug-in not available here).
using UnityEngine;

// Nothing is drawn here: the overlay colour is only kept.
public static class CameraFade
{
    static Color overlayColor = new Color(0f, 0f, 0f, 0f);

    // The fade starts from black and ends clear; without drawing, only the end is kept.
    public static void FadeInFromBlack(float duration)
    {
        overlayColor = new Color(0f, 0f, 0f, 0f);
    }

    public static void SetScreenOverlayColor(Color color)
    {
        overlayColor = color;
    }
}
