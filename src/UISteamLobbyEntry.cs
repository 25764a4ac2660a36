/*
 * One friend or lobby row in the Steam lobby frame. Clicks on the row, the profile button and the
 * message button are passed to the owning JoinSteamLobbyFrame together with this entry. Selecting
 * a row opens its message area and hides the joinable label, and UnSelect reverses that.
 */
using System;
using Steamworks;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UISteamLobbyEntry : MonoBehaviour
{
    public JoinSteamLobbyFrame lobbyFrame;
    public RawImage avatarIcon;
    public Button frameButton;
    //Containers
    public UIText lobbyName;
    public UIText lobbyRoom;
    public Image frame;
    public Image joinableLabel;
    public GameObject messageContainer;
    public UIText gameName;
    public RawImage gameIcon;

    public ulong LobbyID
    { get; set; }

    [NonSerialized]
    public CSteamID steamID;
    public eLobbyEntryType lobbyEntryType;
    public enum eLobbyEntryType
    {
        IN_FOUNDRY_MULTIPLAYER
    ,IN_FOUNDRY
    ,IN_OTHER_GAME
    ,ONLINE
    ,AWAY
    ,OFFLINE
    }
    
    public void OnEnable()
    {
        // Each time the row is enabled, it starts with the message area closed.
        messageContainer.gameObject.SetActive(false);
    }
    
    public void onClick_this()
    {
        lobbyFrame.SelectLobbyEntry(this);
        messageContainer.gameObject.SetActive(true);
        joinableLabel.gameObject.SetActive(false);
    }
    
    public void UnSelect()
    {
        messageContainer.gameObject.SetActive(false);
        // The joinable label comes back only for entries of type IN_FOUNDRY_MULTIPLAYER; other
        // types keep it hidden.
        if (lobbyEntryType == eLobbyEntryType.IN_FOUNDRY_MULTIPLAYER) { joinableLabel.gameObject.SetActive(true); }
    }

    public void onClick_profile()
    {
        lobbyFrame.ProfileFriend(this);
    }
    
    public void onClick_message()
    {
        lobbyFrame.MessageFriend(this);
    }
}
