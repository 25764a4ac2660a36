/*
 * Replays the dynamite throw animation for other players. When processed, the event looks up the
 * character by its serialized username hash and triggers the throw only on a found, non-local
 * character that has a render character.
 */
using UnityEngine;

[MessagePack.MessagePackObject(false)]
public class Dynamite3rdPersonThrowAnimationEvent : GameRoot.LockstepEvent
{
    [MessagePack.Key(0)]
    public ulong characterHash;

    public Dynamite3rdPersonThrowAnimationEvent(ulong characterHash)
    {
        this.characterHash = characterHash;
    }

    public override void processEvent()
    {
        var remoteCharacter = CharacterManager.getByUsernameHash(characterHash);
        if (remoteCharacter == null)
        {
            Debug.LogWarning("Dynamite3rdPersonThrowAnimationEvent: missing character hash \"" +
                             characterHash + "\"");
            return;
        }

        // The local character is skipped because DynamiteHH has already played its own throw
        // before sending this event.
        if (remoteCharacter.sessionOnly_isClientCharacter)
        {
            return;
        }

        if ((object)remoteCharacter.renderCharacter == null)
        {
            return;
        }

        remoteCharacter.renderCharacter.triggerDynamiteThrow();
    }
}
