/*
 * Packs a window plane's identity into 16 bytes overlaid by two ulong halves, so comparing,
 * equating and hashing only read idPart0 and idPart1. The first half holds the two plane axes as
 * signed bytes and the batch id; the second holds the three axis offsets and two unused bytes.
 */
using System;
using System.Runtime.InteropServices;
using RENMETIX;
using UnityEngine;

[StructLayout(LayoutKind.Explicit)]
public struct WindowPlaneId : IComparable<WindowPlaneId>
{
    [FieldOffset(0)]public ulong idPart0;
    [FieldOffset(8)]public ulong idPart1;

    [FieldOffset(0)]public sbyte planeX_x;
    [FieldOffset(1)]public sbyte planeX_y;
    [FieldOffset(2)]public sbyte planeX_z;

    [FieldOffset(3)] public sbyte planeY_x;
    [FieldOffset(4)]public sbyte planeY_y;
    [FieldOffset(5)]public sbyte planeY_z;

    [FieldOffset(6)]public ushort batchId;
    
    [FieldOffset(8)]public sbyte axisOffsetX;
    [FieldOffset(9)]public sbyte axisOffsetY;
    [FieldOffset(10)]public int axisOffsetZ;
    
    [FieldOffset(14)] public ushort unused;

    public WindowPlaneId(Vector3Int planeX, Vector3Int planeY,
        ushort batchId, int axisOffsetX, int axisOffsetY, int axisOffsetZ)
    {
        idPart0 = 0;
        idPart1 = 0;
        // Casts keep only the low 8 bits, so an axis offset of 200 is stored as -56 and gives the
        // same id as -56.
        this.planeX_x = (sbyte)planeX.x;
        this.planeX_y = (sbyte)planeX.y;
        this.planeX_z = (sbyte)planeX.z;

        this.planeY_x = (sbyte)planeY.x;
        this.planeY_y = (sbyte)planeY.y;
        this.planeY_z = (sbyte)planeY.z;

        this.batchId = batchId;
        this.axisOffsetX = (sbyte)axisOffsetX;
        this.axisOffsetY = (sbyte)axisOffsetY;
        this.axisOffsetZ = axisOffsetZ;
        this.unused = 0;
    }


    public int CompareTo(WindowPlaneId other)
    {
        // Compares the raw halves as unsigned numbers, so within one byte position a negative
        // sbyte ranks above any positive one.
        if (other.idPart0 > idPart0)
            return -1;
        else if (other.idPart0 < idPart0)
            return 1;

        if (other.idPart1 > idPart1)
            return -1;
        else if (other.idPart1 < idPart1)
            return 1;

        return 0;
    }

    public override bool Equals(object otherObj)
    {
        // Unboxing throws for null or any other type instead of returning false.
        WindowPlaneId other = (WindowPlaneId)otherObj;
        return idPart0 == other.idPart0 && idPart1 == other.idPart1;
    }

    public override int GetHashCode()
    {
        // Only the low 32 bits of idPart1 feed the hash, so ids differing only in idPart0 collide;
        // Equals still tells them apart.
        return (int)idPart1;
    }
}
