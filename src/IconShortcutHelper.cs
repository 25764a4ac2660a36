using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The bar of shortcut icons for the game's frames: an icon shows the activation colour while its
/// frame is open, and its label shows the key bound to the frame's action. Frames call Refresh
/// after they open or close.
/// </summary>
public class IconShortcutHelper : MonoBehaviour
{
    [Serializable]
    public class Shortcut
    {
        public Image icon;
        public GameObject relatedFrame;
        public UIText uiText_hotkey;
        public string hotkeyAction;
    }

    public static Color globalActivationColor = Color.white;
    public static Color globalDeactivationColor = new Color(1f, 1f, 1f, 0.5f);

    public Shortcut[] shortcuts = new Shortcut[0];
    public RectTransform bar;

    private static readonly List<IconShortcutHelper> instances = new List<IconShortcutHelper>();

    private void Awake()
    {
        instances.Add(this);
    }

    private void OnDestroy()
    {
        instances.Remove(this);
    }

    public static void Refresh()
    {
        foreach (IconShortcutHelper helper in instances)
        {
            foreach (Shortcut shortcut in helper.shortcuts)
            {
                if (shortcut.icon != null)
                {
                    bool isOpen = shortcut.relatedFrame != null && shortcut.relatedFrame.activeInHierarchy;
                    shortcut.icon.color = isOpen ? globalActivationColor : globalDeactivationColor;
                }
                if (shortcut.uiText_hotkey != null && !string.IsNullOrEmpty(shortcut.hotkeyAction))
                {
                    shortcut.uiText_hotkey.setText(GameRoot.getHotkeyStringFromAction(shortcut.hotkeyAction));
                }
            }
        }
    }

    /// <summary>
    /// Lays the bar out again, for instance after the screen resolution changed.
    /// </summary>
    public static void RefreshBarLayout()
    {
        foreach (IconShortcutHelper helper in instances)
        {
            if (helper.bar != null)
            {
                LayoutRebuilder.ForceRebuildLayoutImmediate(helper.bar);
            }
        }
    }
}
