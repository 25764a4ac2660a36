/*
 * One leaderboard line for a character, with name, position and ping, plus buttons to mute, kick,
 * and open the Steam profile or chat. init stores the character and chooses which buttons apply.
 * Update keeps the mute icon in line with the local character's muted set, and the click handlers
 * act on the stored character.
 */
using System;
using UnityEngine;
using Steamworks;

public class LeaderboardRow : MonoBehaviour
{
    public UIText uiText_name;
    public UIText uiText_pos;
    public UIText uiText_ping;
    public UnityEngine.UI.Image uiImage_muteButton;
    public UIButton uiButton_mute;
    public UIButton uiButton_kick;
    public UIButton uiButton_steamProfile;
    public UIButton uiButton_steamChat;

    private Character relatedCharacter;

    public void init(Character relatedCharacter)
    {
        this.relatedCharacter = relatedCharacter;

        this.uiText_name.setText(relatedCharacter.username);

        // Kick is offered only to a multiplayer host. The block below hides all four buttons again
        // on the local player's own row.
        this.uiButton_kick.gameObject.SetActive(GameRoot.IsMultiplayerEnabled && GameRoot.IsHostMode);

        this.uiButton_steamProfile.gameObject.SetActive(true);
        this.uiButton_steamChat.gameObject.SetActive(true);

        if (relatedCharacter.sessionOnly_isClientCharacter)
        {
            this.uiButton_mute.gameObject.SetActive(false);
            this.uiButton_kick.gameObject.SetActive(false);
            this.uiButton_steamProfile.gameObject.SetActive(false);
            this.uiButton_steamChat.gameObject.SetActive(false);
        }
        else
        {
            this.refreshMuteButtonIcon();
        }
    }

    void Update()
    {
        this.refreshMuteButtonIcon();
    }

    void refreshMuteButtonIcon()
    {
        Character clientCharacter = GameRoot.getClientCharacter();
        if (clientCharacter != null)
        {
            // Muted state is checked by username hash in the local character's set every frame, so
            // the icon follows changes made through onClick_mute once they take effect.
            bool isMuted = clientCharacter.set_mutedCharacters.Contains(this.relatedCharacter.usernameHash);
            this.uiImage_muteButton.sprite = isMuted ? ResourceDB.resourceLinker.sprite_no_sound : ResourceDB.resourceLinker.sprite_sound;
        }
    }

    public void onClick_mute()
    {
        Character clientCharacter = GameRoot.getClientCharacter();
        if (clientCharacter != null)
        {
            // Mute is toggled by sending a /mute or /unmute chat command as a lockstep event from
            // the local player, not by editing the set here.
            if (clientCharacter.set_mutedCharacters.Contains(this.relatedCharacter.usernameHash))
            {
                GameRoot.addLockstepEvent(new GameRoot.ChatMessageEvent(GameRoot.getClientUsernameHash(), "/unmute " + this.relatedCharacter.username, GameRoot.getClientUsernameHash(), false));
            }
            else
            {
                GameRoot.addLockstepEvent(new GameRoot.ChatMessageEvent(GameRoot.getClientUsernameHash(), "/mute " + this.relatedCharacter.username, GameRoot.getClientUsernameHash(), false));
            }
        }
    }

    public void onClick_kick()
    {
        if (GameRoot.IsMultiplayerEnabled && GameRoot.IsHostMode)
        {
            // uint.MaxValue marks a character with no current client connection, which gets a
            // not-connected chat message instead of a kick.
            if (this.relatedCharacter.ServerOnly_currentClientId != uint.MaxValue)
            {
                GameRoot.server_kickClientId(this.relatedCharacter.ServerOnly_currentClientId);
                ChatFrame.addMessage(PoMgr._po("CHAT_CMD_KICK_OK", "Kicked player {0} from server.", this.relatedCharacter.username), 0);
                return;
            }
            ChatFrame.addMessage(PoMgr._po("CHAT_CMD_KICK_NOT_CONNECTED", "Player {0} is not connected.", this.relatedCharacter.username), 0);
        }
    }

    public void onClick_steamProfile()
    {
        // Opens the Steam overlay on the character's last set platform id, read as a Steam id.
        SteamFriends.ActivateGameOverlayToUser("steamid", new CSteamID(this.relatedCharacter.lastSetPlatformId));
    }

    public void onClick_steamChat()
    {
        SteamFriends.ActivateGameOverlayToUser("chat", new CSteamID(this.relatedCharacter.lastSetPlatformId));
    }
}
