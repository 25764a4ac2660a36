/*
 * Fixed-layout structs for polling updates, each with an explicit offset for every field and a
 * declared total size; most begin with GenericPollingUpdateData at offset 0, followed by fields
 * for their own kind of machine.
 */
using System;
using System.Runtime.InteropServices;

/// <summary>
/// The last field is a single byte at offset 24; the declared size pads the struct to 32 bytes.
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Explicit, Size = 32)]
public struct AL_EndConsumerPollingUpdateData
{
    [FieldOffset(0)]
    public GenericPollingUpdateData genericData;

    [FieldOffset(8)]
    public ulong configuredItemTemplateId;

    [FieldOffset(16)]
    public CubeInterOp.ItemBufferPollingUpdateData itemBuffer_content;

    [FieldOffset(24)]
    public byte hasReservedArea;
}

/// <summary>
/// The three priority bytes sit at offsets 6 to 8, ending at the declared size of 9; the splitter
/// layout below has the same shape.
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Explicit, Size = 9)]
public struct AL_MergerUpdateData
{
    [FieldOffset(0)]
    public GenericPollingUpdateData genericData;

    [FieldOffset(6)]
    public byte priorityIdx_input01;

    [FieldOffset(7)]
    public byte priorityIdx_input02;

    [FieldOffset(8)]
    public byte priorityIdx_input03;
}

/// <summary>
/// The 64-bit fields fill offsets 8 to 39, two floats follow at 40 and 44, and a flag byte at 48 is
/// padded out to 56.
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Explicit, Size = 56)]
public struct AL_ProducerPollingUpdateData
{
    [FieldOffset(0)]
    public GenericPollingUpdateData genericData;

    [FieldOffset(8)]
    public ulong actionTemplateId;

    [FieldOffset(16)]
    public long chargedPower;

    [FieldOffset(24)]
    public ulong painterAlotId;

    [FieldOffset(32)]
    public long requiredPowerForPainting_kj_fpm;

    [FieldOffset(40)]
    public float animationProgress;

    [FieldOffset(44)]
    public float animationProgressThresholdForObjectHiding;

    [FieldOffset(48)]
    public byte showAnimationObject;
}

[Serializable]
[StructLayout(LayoutKind.Explicit, Size = 9)]
public struct AL_SplitterUpdateData
{
    [FieldOffset(0)]
    public GenericPollingUpdateData genericData;

    [FieldOffset(6)]
    public byte priorityIdx_output01;

    [FieldOffset(7)]
    public byte priorityIdx_output02;

    [FieldOffset(8)]
    public byte priorityIdx_output03;
}

/// <summary>
/// Same header and 16-bit-free layout as the producer up to offset 24, where an item buffer slot
/// fills the rest of the 32 bytes.
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Explicit, Size = 32)]
public struct AL_StartPollingUpdateData
{
    [FieldOffset(0)]
    public GenericPollingUpdateData genericData;

    [FieldOffset(8)]
    public ulong alotId;

    [FieldOffset(16)]
    public long chargedPower;

    [FieldOffset(24)]
    public CubeInterOp.ItemBufferPollingUpdateData itemBufferSlot_input;
}
