/*
 * A lockstep event asking the native simulation to start a geological scan on an entity,
 * serialized with MessagePack under keys 0 and 1. processEvent looks up the issuing character by
 * username hash. If the character is found, it forwards the entity id to the native start-scan
 * function; if not, it logs a warning and drops the event.
 */
using MessagePack;
using System.Runtime.InteropServices;
using UnityEngine;

[MessagePackObject(false)]
public class GeologicalScannerInitializeScanEvent : GameRoot.LockstepEvent {

    [Key(0)]
    public ulong clientCharacterHash;
    [Key(1)] public ulong relatedEntityId;

    [DllImport("FoundryNative", EntryPoint = "geologicalScannerEntity_processEvent_startScan")]
    public static extern void geologicalScannerEntity_processEvent_startScan(
        ulong entityId);

    public GeologicalScannerInitializeScanEvent(
        ulong clientCharacterHash,
        ulong relatedEntityId) {

        this.clientCharacterHash = clientCharacterHash;
        this.relatedEntityId = relatedEntityId;
    }

    public override void processEvent() {
        Character character = CharacterManager.getByUsernameHash(clientCharacterHash);
        if (character == null) {
            Debug.LogWarning("GeologicalScannerStartScanEvent: missing character, hash: " + clientCharacterHash);
            return;
        }

        geologicalScannerEntity_processEvent_startScan(relatedEntityId);
    }
}
