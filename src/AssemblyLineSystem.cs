/*
 * Declares two entry points of the FoundryNative library for querying assembly-line items, a
 * 16-byte struct that native code fills, two public integer constants, and a lookup from numeric
 * error codes to localized messages. A byte error code such as currentErrorCode widens implicitly
 * to the uint parameter of getAlItemErrorMessage.
 */
using System.Runtime.InteropServices;
using System;
using UnityEngine;

public static class AssemblyLineSystem
{
    /// <summary>
    /// The struct is passed by ref so native code writes straight into the caller's instance, which
    /// is why its layout must match the native side byte for byte.
    /// </summary>
    [DllImport("FoundryNative")]
    public static extern IOBool AssemblyLineSystem_getAlItemDetails(
        ulong alItemId,
        ref AlItemDetailsPollingData out_pollData);
    
    /// <summary>
    /// Only a pointer to the array's elements reaches native code, so arraySize is the only way it
    /// learns how many entries it may write.
    /// </summary>
    [DllImport("FoundryNative")]
    public static extern IOBool AssemblyLineSystem_populateFinishedAlItemActions(
        ulong alItemId,
        ulong[] out_array,
        uint arraySize);

    /// <summary>
    /// The explicit offsets pack the fields with no padding: 8 bytes at 0, 4 at 8, 2 at 12, then 1
    /// each at 14 and 15, filling exactly 16 bytes.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Explicit, Size = 16)]
    public struct AlItemDetailsPollingData
    {
        [FieldOffset(0)]
        public ulong alotId;

        [FieldOffset(8)]
        public uint amountFinishedActions;

        [FieldOffset(12)]
        public ushort currentStageIdx;

        [FieldOffset(14)]
        public byte currentErrorCode;

        [FieldOffset(15)]
        public byte flags;
    }

    public static int SLOTS_PER_METER = 600;
	public static int RAIL_ITEM_LENGTH = 1125;

    /// <summary>
    /// Codes 1 to 9 each append one localized string, looked up by key with an English text, to an
    /// empty string. Code 0 and unknown codes append nothing and so return an empty string, logging
    /// a warning or an error.
    /// </summary>
    public static string getAlItemErrorMessage(uint errorCode)
    {
        string errorMsg = "";
        switch (errorCode) {
            case (0):
                Debug.LogWarning("AssemblyLineSystem.getAlItemErrorMessage: called for error code 0 (OK)");
                break;
            case (1):
                errorMsg += PoMgr._po("ASSEMBLY_LINE_MACHINE_NOT_READY", "Machine is not ready yet (missing power or items).");
                break;
            case (2):
                errorMsg += PoMgr._po("ASSEMBLY_LINE_NOT_READY_TO_BE_PROCESSED", "This object is not ready to be processed at the upcoming machine.");
                break;
            case (3):
                errorMsg += PoMgr._po("ASSEMBLY_LINE_CONFIGURED_FOR_DIFFERENT_TYPE", "Machine is configured to accept different object type.");
                break;
            case (4):
                errorMsg += PoMgr._po("ASSEMBLY_LINE_NOT_YET_CONFIGURED", "Machine is not yet configured.");
                break;
            case (5):
                errorMsg += PoMgr._po("ASSEMBLY_LINE_NOT_READY_TO_BE_PAINTED", "Object not ready to be painted.");
                break;
            // Codes 6 and 7 share the same English text but use separate keys, so translations can
            // still tell them apart.
            case (6):
                errorMsg += PoMgr._po("ASSEMBLY_LINE_PRODUCER_DISABLED", "Machine is disabled.");
                break;
            case (7):
                errorMsg += PoMgr._po("ASSEMBLY_LINE_CONSUMER_DISABLED", "Machine is disabled.");
                break;
            case (8):
                errorMsg += PoMgr._po("ASSEMBLY_LINE_TARGET_DOES_NOT_ACCEPT_OBJECT", "Target does not accept this object.");
                break;
            case (9):
                errorMsg += PoMgr._po("ASSEMBLY_LINE_TARGET_NOT_READY", "Target is not ready to receive objects.");
                break;
            default:
                Debug.LogError("AssemblyLineSystem.getAlItemErrorMessage: invalid error code: " + errorCode);
                break;
        }

        return errorMsg;
    }
}
