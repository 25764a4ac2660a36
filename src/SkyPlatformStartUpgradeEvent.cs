/*
 * Lockstep event, serialised with MessagePack, that asks the sky platform manager to start one
 * upgrade. When processed it first looks up the sending character by username hash, and if none is
 * found it logs a warning and drops the event.
 */
using UnityEngine;

    [MessagePack.MessagePackObjectAttribute(false)]
    public class SkyPlatformStartUpgradeEvent : GameRoot.LockstepEvent
    {
        /// <summary>
        /// The key numbers set the serialised field order, so both fields must keep these keys for
        /// peers to read the event alike.
        /// </summary>
        [MessagePack.KeyAttribute(0)] public ulong characterHash;
        [MessagePack.KeyAttribute(1)] public ulong upgradeTemplateId;

        public SkyPlatformStartUpgradeEvent(ulong characterHash, ulong upgradeTemplateId)
        {
            this.characterHash = characterHash;
            this.upgradeTemplateId = upgradeTemplateId;
        }

        public override void processEvent()
        {
            Character characterByUsernameHash = CharacterManager.getByUsernameHash(characterHash);
            if (characterByUsernameHash == null)
            {
                Debug.LogWarning("SkyPlatformStartUpgradeEvent: missing character hash \"" + characterHash + "\"");
                return;
            }

            SkyPlatformFrame.skyPlatformManager_startUpgrade(upgradeTemplateId);
        }
    }
