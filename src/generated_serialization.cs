/*
 * Data structs, some plain and some with an explicit byte layout; those also marked
 * MessagePackObject(false) serialize with the integer keys given by Key.
 */
using System;
using System.Runtime.InteropServices;
using MessagePack;

[Serializable]
public struct AdvancedSettingsEntry_Int
{
    public string title;

    public int value;
}

public struct AttachmentPointGroup
{
    public int positionY;
    public int amountAttachmentPoints;
}

/// <summary>
/// MessagePack keys 0 to 4 follow the field order. Offsets 2 and 3 are left unused, so the first
/// int begins at offset 4.
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Explicit, Size = 16)]
[MessagePackObject(false)]
public struct AutoProducerDataSystemControls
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

    [FieldOffset(12)]
    [Key(4)]
    public IOBool itemsProducedPulseEnabled;
}

/// <summary>
/// fuelMgrSolidData and fuelMgrElementalData both start at offset 24 and share the same bytes, so
/// writing one overwrites the other. Offsets 18 and 19 are left unused before the float at 20.
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Explicit, Size = 56)]
public struct AutoProducerPollingUpdateData
{
    [FieldOffset(0)]
    public GenericPollingUpdateData genericData;

    [FieldOffset(8)]
    public ulong craftingRecipeId;

    [FieldOffset(16)]
    public byte errorState;

    [FieldOffset(17)]
    public byte isCurrentlyProducing;

    [FieldOffset(20)]
    public float uiProgress;

    [FieldOffset(24)]
    public FuelMgrSolidPollingUpdateData fuelMgrSolidData;

    [FieldOffset(24)]
    public FuelMgrElementalPollingUpdateData fuelMgrElementalData;
}

/// <summary>
/// Unlike the other polling structs, this one has no GenericPollingUpdateData header; its two item
/// buffer slots take 8 bytes each, followed by a 32-bit tick count.
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Explicit, Size = 20)]
public struct BaseStationFurnacePollingUpdateData
{
    [FieldOffset(0)]
    public CubeInterOp.ItemBufferPollingUpdateData itemBufferSlot_input;

    [FieldOffset(8)]
    public CubeInterOp.ItemBufferPollingUpdateData itemBufferSlot_output;

    [FieldOffset(16)]
    public int ticksLeftForCurrentAction;
}

[Serializable]
[StructLayout(LayoutKind.Explicit, Size = 7)]
public struct BaseStationPollingUpdateData
{
    [FieldOffset(0)]
    public GenericPollingUpdateData genericData;

    [FieldOffset(6)]
    public byte smelterActivityFlags;
}

[Serializable]
[StructLayout(LayoutKind.Explicit, Size = 4)]
[MessagePackObject(false)]
public struct BatteryDataSystemControls
{
    [FieldOffset(0)]
    [Key(0)]
    public int outputSlot;
}

/// <summary>
/// The three 64-bit charge values follow the header at offsets 8, 16 and 24, filling the struct
/// exactly to 32 bytes.
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Explicit, Size = 32)]
public struct BatteryPollingUpdateData
{
    [FieldOffset(0)]
    public GenericPollingUpdateData genericData;

    [FieldOffset(8)]
    public long battery_storedCharge_kj;

    [FieldOffset(16)]
    public long battery_capacity_kj;

    [FieldOffset(24)]
    public long battery_delta_kj;
}
