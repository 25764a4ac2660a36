/*
 * Shows a sign's text in the world by reading it from the native sign entity, and sends edits back
 * through a lockstep event. In world render mode, init loads the text and then registers one or
 * two canvases with WorldSpacePanelUpdateSystem, and cleanUp unregisters them. In buildings render
 * mode, init spawns a front indicator instead. refreshText calls getText, which asks for the
 * text's byte length, fills a buffer of exactly that size, decodes it as UTF-8 and returns the
 * auto-size flag and font bounds through ref parameters. SignSetTextEvent checks that the sending
 * character exists, then passes the UTF-8 bytes and sizing to the native setter.
 */
using System.Text;
using MessagePack;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class SignGO : BuildableObjectGO, IHasInteractableObjectManager, IWorldSpacePanel {
    /// <summary>
    /// Font-size bounds that refreshText applies whenever the sign reports auto text size.
    /// </summary>
    public const float TEXT_MAX_SIZE = 31;
    public const float TEXT_MIN_SIZE = 5;
    public const int TEXT_MAX_CHARACTERS = 500;

    public TextMeshProUGUI tmp_signText;

    /// <summary>
    /// panelIndicatorPos and panelIndicatorRotY place the front indicator that init creates in
    /// buildings render mode.
    /// </summary>
    public bool hasSidePivot;
    public Vector3 panelIndicatorPos = Vector3.zero;
    public float panelIndicatorRotY;

    public Image maskImage;
    public Mask maskObject;
    public Canvas canvas;

    /// <summary>
    /// Second panel set for double-sided signs; init registers it only when canvas2 is assigned.
    /// </summary>
    public Image maskImage2;
    public Mask maskObject2;
    public Canvas canvas2;

    public InteractableObjectManager _interactableObjectManager;

    public InteractableObjectManager InteractableObjectManager {
        get => _interactableObjectManager;
    }

    //FoundryNative call to change the sign's text
    [System.Runtime.InteropServices.DllImport("FoundryNative", EntryPoint = "signEntity_setSignText")]
    public static extern IOBool signEntity_setSignText(ulong entityId, byte[] newText, int newTextLength, byte useAutoTextSize, float textMinSize, float textMaxSize);

    //FoundryNative call to get the sign's text size
    [System.Runtime.InteropServices.DllImport("FoundryNative", EntryPoint = "signEntity_getSignTextLength")]
    public static extern int signEntity_getSignTextLength(ulong entityId);

    //FoundryNative call to get the sign's text
    [System.Runtime.InteropServices.DllImport("FoundryNative", EntryPoint = "signEntity_getSignText")]
    public static extern void signEntity_getSignText(ulong entityId, byte[] signText, int signTextSize, ref byte useAutoTextSize, ref float textMinSize, ref float textMaxSize);

    public override void init(int renderMode, BuildableObjectTemplate buildableObjectTemplate, ulong relatedEntityId, int itemMode, Chunk anchoredChunk, Color c) {
        base.init(renderMode, buildableObjectTemplate, relatedEntityId, itemMode, anchoredChunk, c);

        if (renderMode == RenderMode.World) {
            // Loads the text before the canvases are registered, so the panel starts out showing
            // the current text.
            refreshText();
            GameRoot.World.Systems.Get<WorldSpacePanelUpdateSystem>().RegisterPanel(this, canvas, maskObject, maskImage, true);

            //This sign is a double sided sign
            if (canvas2 != null) {
                GameRoot.World.Systems.Get<WorldSpacePanelUpdateSystem>().RegisterPanel(this, canvas2, maskObject2, maskImage2, true);
            }
        } else if (renderMode == RenderMode.Buildings) {
            // The indicator is parented under this object, and its local position, scale and
            // rotation are then overwritten with the sign's own values.
            var indicator = GameObject.Instantiate(ResourceDB.signFrontIndicator, transform, true);
            indicator.transform.localPosition = panelIndicatorPos;
            indicator.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
            // Tilts the indicator 90 degrees about X and turns it by panelIndicatorRotY about Y.
            indicator.transform.localRotation = Quaternion.Euler(90f, panelIndicatorRotY, 0);
        }
    }

    public override void cleanUp() {
        base.cleanUp();

        // Mirrors init, which registers panels only in world render mode.
        if (renderMode == RenderMode.World) {
            GameRoot.World.Systems.Get<WorldSpacePanelUpdateSystem>().UnregisterPanel(this);
        }
    }

    public void refreshText() {
        float textMinSize = 0f;
        float textMaxSize = 0f;
        // These defaults survive when getText returns early for a missing entity, so the sign then
        // shows empty text sized between 5 and 31.
        bool useAutoTextSize = true;
        tmp_signText.text = getText(relatedEntityId, ref useAutoTextSize, ref textMinSize, ref textMaxSize);

        if (useAutoTextSize == false) {
            tmp_signText.fontSizeMin = textMinSize;
            tmp_signText.fontSizeMax = textMaxSize;
        } else {
            tmp_signText.fontSizeMin = TEXT_MIN_SIZE;
            tmp_signText.fontSizeMax = TEXT_MAX_SIZE;
        }
    }

    //returns the string of the sign text from a signEntityId
    public static string getText(ulong signEntityId, ref bool useAutoTextSize, ref float textMinSize, ref float textMaxSize) {
        // The native side returns -1 for an unknown entity; otherwise the result is a byte count,
        // not a character count.
        int signTextSize = signEntity_getSignTextLength(signEntityId);

        if (signTextSize == -1) {
            Debug.LogError("Sign entity not found: " + signEntityId);
            return "";
        }

        // The buffer is sized from the length query, and the same size is passed to the native
        // call so it knows how much it may fill.
        var outSignText = new byte[signTextSize];
        byte tempUseAutoTextSize = 0;

        signEntity_getSignText(signEntityId, outSignText, signTextSize, ref tempUseAutoTextSize, ref textMinSize, ref textMaxSize);

        // Only a native value of exactly 1 counts as auto size; any other byte means fixed sizes.
        useAutoTextSize = tempUseAutoTextSize == 1;

        // Decodes the whole buffer, so every byte the length query reported is taken as part of
        // the text.
        string text = System.Text.Encoding.UTF8.GetString(outSignText);

        return text;
    }

    public void updatePanel() { }
}



[MessagePackObject]
public class SignSetTextEvent : GameRoot.LockstepEvent {
    [Key(0)] public ulong clientCharacterHash;
    [Key(1)] public ulong signEntitytId;
    [Key(2)] public string signText;
    [Key(3)] public bool useAutoTextSize;
    [Key(4)] public float textMaxSize;
    [Key(5)] public float textMinSize;

    /// <summary>
    /// The constructor takes max before min, while the native setter takes min before max; the call
    /// below reorders them.
    /// </summary>
    public SignSetTextEvent(ulong clientCharacterHash, ulong signEntitytId, string signText, bool useAutoTextSize, float textMaxSize, float textMinSize) {
        this.clientCharacterHash = clientCharacterHash;
        this.signEntitytId = signEntitytId;
        this.signText = signText;
        this.useAutoTextSize = useAutoTextSize;
        this.textMaxSize = textMaxSize;
        this.textMinSize = textMinSize;
    }

    public override void processEvent() {
        // Events from a character that cannot be found are logged and dropped without changing the
        // sign.
        if (CharacterManager.getByUsernameHash(clientCharacterHash) == null) {
            Debug.LogWarning("SignSetTextEvent: missing character, hash: " + clientCharacterHash);
            return;
        }

        // Byte count rather than string length: "é" is one character but two UTF-8 bytes.
        var inSignTextSize = Encoding.UTF8.GetByteCount(signText);
        var inSignText = System.Text.Encoding.UTF8.GetBytes(signText);

        // The flag is sent as 1 or 0, which matches getText treating only 1 as true.
        SignGO.signEntity_setSignText(signEntitytId, inSignText, inSignTextSize, useAutoTextSize ? (byte)1 : (byte)0, textMinSize, textMaxSize);
    }
}
