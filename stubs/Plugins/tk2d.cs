// Stand-in for 2D Toolkit's text meshes, sliced sprites, camera and UI items (plug-in not available here).
using System.Text.RegularExpressions;
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
    public string text = "";
    public Color color = Color.white;
    public Vector3 scale = Vector3.one;
    public int wordWrapWidth = 0;

    // Width and height of one character at scale 1, for the size estimate.
    const float CharWidth = 10f;
    const float LineHeight = 20f;

    // Nothing is drawn here: the text is kept as set.
    public void Commit()
    {
    }

    // The text without inline colour codes (^cRGBA and ^CRRGGBBAA).
    public string FormatText(string unformattedString)
    {
        if (unformattedString == null) return "";
        string s = Regex.Replace(unformattedString, @"\^C[0-9A-Fa-f]{8}", "");
        return Regex.Replace(s, @"\^c[0-9A-Fa-f]{4}", "");
    }

    // A plain estimate: characters per line times a fixed character size, wrapped at wordWrapWidth.
    public Bounds GetEstimatedMeshBoundsForString(string str)
    {
        string[] lines = FormatText(str).Split('\n');
        int perLine = wordWrapWidth > 0 ? Mathf.Max(1, (int)(wordWrapWidth / CharWidth)) : int.MaxValue;
        int lineCount = 0;
        int widest = 0;
        foreach (string line in lines)
        {
            int length = line.Length;
            if (length > perLine)
            {
                lineCount += (length + perLine - 1) / perLine;
                length = perLine;
            }
            else
            {
                lineCount++;
            }
            if (length > widest) widest = length;
        }
        Vector3 size = new Vector3(widest * CharWidth * scale.x, lineCount * LineHeight * scale.y, 0f);
        return new Bounds(Vector3.zero, size);
    }
}

// What a sliced sprite shows: the sprite's name and its bounds.
public class tk2dSpriteDefinition
{
    public string name;
    Bounds bounds;

    public tk2dSpriteDefinition(string name, Bounds bounds)
    {
        this.name = name;
        this.bounds = bounds;
    }

    public Bounds GetBounds()
    {
        return bounds;
    }
}

public class tk2dSlicedSprite : MonoBehaviour
{
    public Color color = Color.white;
    public Vector2 dimensions = new Vector2(64f, 64f);
    public int spriteId = 0;
    string spriteName = "";

    public void SetSprite(string name)
    {
        spriteName = name;
    }

    // No sprite atlas here: the current sprite is as big as the sprite is drawn.
    public tk2dSpriteDefinition CurrentSprite
    {
        get { return new tk2dSpriteDefinition(spriteName, new Bounds(Vector3.zero, new Vector3(dimensions.x, dimensions.y, 0f))); }
    }
}

public class tk2dCamera : MonoBehaviour
{
    public Vector2 NativeResolution = new Vector2(1024f, 768f);
    public float ZoomFactor = 1f;

    public Vector2 TargetResolution
    {
        get { return new Vector2(Screen.width, Screen.height); }
    }
}

// A pressable button. Its messages go to sendMessageTarget, as set in the Inspector.
public class tk2dUIItem : MonoBehaviour
{
    public GameObject sendMessageTarget;
    public string SendMessageOnDownMethodName = "";
    public string SendMessageOnUpMethodName = "";
    public string SendMessageOnClickMethodName = "";
    public string SendMessageOnReleaseMethodName = "";

    bool isPressed;
    // A finger is down on the button (it may have moved off since: see Exit).
    bool touching;

    public bool IsPressed
    {
        get { return isPressed; }
    }

    // The player's finger goes down on the button.
    public void SimulateDown()
    {
        isPressed = true;
        touching = true;
        Send(SendMessageOnDownMethodName);
    }

    // The player's finger comes up: up and click if it is still on the button, then release.
    // After Exit() only the release goes out, after Release() nothing.
    public void SimulateUpClick()
    {
        if (isPressed)
        {
            isPressed = false;
            Send(SendMessageOnUpMethodName);
            tk2dUIToggleButton toggle = GetComponent<tk2dUIToggleButton>();
            if (toggle != null) toggle.Toggle();
            tk2dUIMultiStateToggleButton multiState = GetComponent<tk2dUIMultiStateToggleButton>();
            if (multiState != null) multiState.Advance();
            Send(SendMessageOnClickMethodName);
        }
        if (touching)
        {
            touching = false;
            Send(SendMessageOnReleaseMethodName);
        }
    }

    // The finger moves off the button: up without a click; the release comes when the finger lifts.
    public void Exit()
    {
        if (!isPressed) return;
        isPressed = false;
        Send(SendMessageOnUpMethodName);
    }

    // Ends the press at once without a click.
    public void Release()
    {
        Exit();
        touching = false;
        Send(SendMessageOnReleaseMethodName);
    }

    void Send(string methodName)
    {
        if (sendMessageTarget != null && !string.IsNullOrEmpty(methodName))
        {
            sendMessageTarget.SendMessage(methodName, SendMessageOptions.DontRequireReceiver);
        }
    }
}

// Flips on each click of the tk2dUIItem on the same object.
public class tk2dUIToggleButton : MonoBehaviour
{
    public bool IsOn = false;

    internal void Toggle()
    {
        IsOn = !IsOn;
    }
}

// Goes to its next state on each click of the tk2dUIItem on the same object; one state object is shown at a time.
public class tk2dUIMultiStateToggleButton : MonoBehaviour
{
    public GameObject[] states = new GameObject[0];
    int index;

    public int Index
    {
        set
        {
            index = value;
            for (int i = 0; i < states.Length; i++)
            {
                if (states[i] != null) states[i].SetActive(i == index);
            }
        }
    }

    internal void Advance()
    {
        if (states.Length > 0) Index = (index + 1) % states.Length;
    }
}

public class tk2dUIScrollableArea : MonoBehaviour
{
    // Its children are the scrolled rows.
    public GameObject contentContainer;
    public float ContentLength = 0f;
    float value;

    public float Value
    {
        get { return value; }
        set { this.value = Mathf.Clamp01(value); }
    }

    // How far the rows reach down from the top of the content (rows are laid out downwards).
    public float MeasureContentLength()
    {
        Transform content = contentContainer != null ? contentContainer.transform : transform;
        float lowest = 0f;
        for (int i = 0; i < content.childCount; i++)
        {
            Transform row = content.GetChild(i);
            if (row.gameObject.activeSelf) lowest = Mathf.Min(lowest, row.localPosition.y);
        }
        return -lowest;
    }
}

// A slider; a change of Value sends the scroll message to sendMessageTarget.
public class tk2dUIScrollbar : MonoBehaviour
{
    public GameObject sendMessageTarget;
    public string SendMessageOnScrollMethodName = "";
    float value;

    public float Value
    {
        get { return value; }
        set
        {
            float v = Mathf.Clamp01(value);
            if (v == this.value) return;
            this.value = v;
            if (sendMessageTarget != null && !string.IsNullOrEmpty(SendMessageOnScrollMethodName))
            {
                sendMessageTarget.SendMessage(SendMessageOnScrollMethodName, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}

public class tk2dUITextInput : MonoBehaviour
{
    public string Text = "";
}
