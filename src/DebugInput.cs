using UnityEngine;

/// <summary>
/// Keyboard input for the debug shortcuts: it reads the keys only in the editor, so the shortcuts
/// do nothing in a player build.
/// </summary>
public static class DebugInput
{
    private static bool isEnabled;

    public static void initialize()
    {
        isEnabled = Application.isEditor;
    }

    public static bool GetKey(KeyCode key)
    {
        return isEnabled && Input.GetKey(key);
    }

    public static bool GetKeyDown(KeyCode key)
    {
        return isEnabled && Input.GetKeyDown(key);
    }
}
