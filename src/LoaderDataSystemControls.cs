/*
 * Explicit 16-byte, MessagePack-keyed loader controls. They use the same sleep-state condition
 * layout at 0–11 as the other data-system control structs here, and add one-byte flags for item
 * move pulse and filter override.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using MessagePack;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.Rendering;

[MessagePackObject(false)]
[Serializable]
[StructLayout(LayoutKind.Explicit, Size = 16)]
public struct LoaderDataSystemControls
{
    [FieldOffset(0)]
    [Key(0)]
    public IOBool sleepStateCondition_isEnabled;

    [FieldOffset(1)]
    [Key(1)]
    public byte dsOperator;

    [FieldOffset(4)]
    [Key(2)]
    public int leftSlot;

    [FieldOffset(8)]
    [Key(3)]
    public int rightSlot;

    /// <summary>
    /// The two flags sit at 12 and 13; bytes 14 and 15 fill the struct out to its fixed 16-byte
    /// size.
    /// </summary>
    [FieldOffset(12)]
    [Key(4)]
    public IOBool itemMovePulseEnabled;

    [FieldOffset(13)]
    [Key(5)]
    public IOBool filterOverrideEnabled;
}
