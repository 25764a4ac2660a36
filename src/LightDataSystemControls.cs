/*
 * Explicit 12-byte, MessagePack-keyed sleep-state condition for a light: an enable flag, an
 * operator byte and two int slot operands.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using MessagePack;
using UnityEngine;

[MessagePackObject(false)]
[Serializable]
[StructLayout(LayoutKind.Explicit, Size = 12)]
public struct LightDataSystemControls
{
    [FieldOffset(0)]
    [Key(0)]
    public IOBool sleepStateCondition_isEnabled;

    [FieldOffset(1)]
    [Key(1)]
    public byte dsOperator;

    /// <summary>
    /// Bytes 2 and 3 are left unused, so this int starts at 4.
    /// </summary>
    [FieldOffset(4)]
    [Key(2)]
    public int leftSlot;

    [FieldOffset(8)]
    [Key(3)]
    public int rightSlot;
}
