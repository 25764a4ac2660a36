/*
 * Keeps an ordered list of on-screen info messages under this object, capped at maxMessagesToShow.
 * Each add method evicts the oldest message when the cap is reached, instantiates the shared
 * prefab, initializes it for its kind and appends it. Messages leave through removeInfoMessage
 * after fading, which drops the list's first entry. Native code reports item pickups through a
 * registered callback that is filtered down to the local character.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

public class InfoMessageSystem : MonoBehaviour {
    #region core logic
    /// <summary>
    /// Assigned in Awake; the static methods need Awake to have run.
    /// </summary>
    private static InfoMessageSystem singleton;

    /// <summary>
    /// With 5 shown, a sixth add destroys the first before appending, leaving 5.
    /// </summary>
    public int maxMessagesToShow = 5;
    List<InfoMessage> list_infoMessages = new List<InfoMessage>();

    #region native interop
    /// <summary>
    /// Signature native code calls for a pickup: count, item template id, character hash and total
    /// count.
    /// </summary>
    public delegate void _nativeItemPickupCharacterInfoMessage(uint count, ulong itemTemplateId, ulong characterHash, uint totalCount);

    /// <summary>
    /// Hands the callback to the native library; the delegate passed must stay referenced for as
    /// long as native code may call it.
    /// </summary>
    [DllImport("FoundryNative")] public static extern void registerNativeInfoMessageItemPickupCharacterCallback(_nativeItemPickupCharacterInfoMessage cb);

    /// <summary>
    /// Marked for AOT so native code can call this static method; it resolves the template and
    /// character from their ids and forwards to showItemPickupCharacterInfoMessage.
    /// </summary>
    [AOT.MonoPInvokeCallback(typeof(_nativeItemPickupCharacterInfoMessage))]
    public static void nativeItemPickupCharacterInfoMessage(uint count, ulong itemTemplateId, ulong characterHash, uint totalCount) {
        showItemPickupCharacterInfoMessage(count, ItemTemplateManager.getItemTemplate(itemTemplateId), CharacterManager.getByUsernameHash(characterHash), totalCount);
    }
    #endregion

    #endregion

    private void Awake() {
        singleton = this;
    }

    /// <summary>
    /// Private entry for item pickups, reached here only through
    /// showItemPickupCharacterInfoMessage.
    /// </summary>
    static void addInfoMessage(uint count, ItemTemplate itemTemplate, uint totalCount) {
        // maximum messages to show?
        if(singleton.list_infoMessages.Count >= singleton.maxMessagesToShow) {
            singleton._removeFirstMessage();
        }

        InfoMessage tmp_infoMessage = GameObject.Instantiate(ResourceDB.ui_infoMsgPrefab, singleton.transform, false).GetComponent<InfoMessage>();
        tmp_infoMessage.init(count, itemTemplate, totalCount);
        singleton.list_infoMessages.Add(tmp_infoMessage);
    }

    public static void addTaskFinishedMessage(string message, Sprite sprite) {
        // maximum messages to show?
        if(singleton.list_infoMessages.Count >= singleton.maxMessagesToShow) {
            singleton._removeFirstMessage();
        }

        InfoMessage tmp_infoMessage = GameObject.Instantiate(ResourceDB.ui_infoMsgPrefab, singleton.transform, false).GetComponent<InfoMessage>();
        // Task-finished messages use HIGH importance and so the HIGH scale-in curve; the other
        // kinds use the LOW default.
        tmp_infoMessage.initTextAndIcon(message, sprite, InfoMessage.eMessageImportance.HIGH);
        singleton.list_infoMessages.Add(tmp_infoMessage);
    }

    public static void addResearchFinishedInfoMessage(ResearchTemplate researchTemplate) {
        // maximum messages to show?
        if(singleton.list_infoMessages.Count >= singleton.maxMessagesToShow) {
            singleton._removeFirstMessage();
        }

        InfoMessage tmp_infoMessage = GameObject.Instantiate(ResourceDB.ui_infoMsgPrefab, singleton.transform, false).GetComponent<InfoMessage>();
        tmp_infoMessage.initResearchFinishedInfo(researchTemplate);
        singleton.list_infoMessages.Add(tmp_infoMessage);
    }

    public static void addDroppedItemInfoMessage() {
        // maximum messages to show?
        if(singleton.list_infoMessages.Count >= singleton.maxMessagesToShow) {
            singleton._removeFirstMessage();
        }

        InfoMessage tmp_infoMessage = GameObject.Instantiate(ResourceDB.ui_infoMsgPrefab, singleton.transform, false).GetComponent<InfoMessage>();
        tmp_infoMessage.initDroppedItemInfo();
        singleton.list_infoMessages.Add(tmp_infoMessage);
    }

    public static void addSingleTextInfoMessage(string str) {
        // maximum messages to show?
        if(singleton.list_infoMessages.Count >= singleton.maxMessagesToShow) {
            singleton._removeFirstMessage();
        }

        InfoMessage tmp_infoMessage = GameObject.Instantiate(ResourceDB.ui_infoMsgPrefab, singleton.transform, false).GetComponent<InfoMessage>();
        tmp_infoMessage.initSingleText(str);
        singleton.list_infoMessages.Add(tmp_infoMessage);
    }

    public static void removeInfoMessage() {
        // Removes the first entry, which is the oldest message.
        singleton._removeFirstMessage();
    }

    void _removeFirstMessage() {
        // An empty list is a no-op.
        if(singleton.list_infoMessages.Count == 0) { return; }

        // The object is destroyed and its entry removed together, keeping list and scene in step.
        list_infoMessages[0].despawnMessage();
        list_infoMessages.RemoveAt(0);
    }

    public static void showItemPickupCharacterInfoMessage(uint count, ItemTemplate itemTemplate, Character c, uint totalCount) {
        // Ignores pickups by unknown characters and by any character other than the local client,
        // compared by username hash.
        if(c == null) { return; }

        // is this our character?
        Character clientCharacter = GameRoot.getClientCharacter();

        if(clientCharacter == null || clientCharacter.usernameHash != c.usernameHash) {
            return;
        }

        // The total shown is a fresh count of this item in the character's inventory rather than
        // the totalCount passed in.
        addInfoMessage(count, itemTemplate, InventoryManager.inventoryManager_countByItemTemplateByPtr(c.inventoryPtr, itemTemplate.id, IOBool.iotrue));
    }

    public static GameObject getInfoMessageGameObject() {
        return singleton.gameObject;
    }
}
