/*
 * Defines two MessagePack-serializable value carriers. v3 is a 12-byte float vector that compares
 * components exactly and can be built from a Unity Vector3. v3_fpm is a 24-byte class that holds
 * three long components. The spline exporter fills both from the same sample, and v3_fpm gets each
 * float scaled by 10000 and truncated.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using MessagePack;
using UnityEngine;



[Serializable]
[StructLayout(LayoutKind.Explicit, Size = 12)]
[MessagePackObject]
public struct v3
{
    /// <summary>
    /// The key numbers give MessagePack an x, y, z order that matches the explicit byte offsets.
    /// </summary>
    [FieldOffset(0)] [Key(0)] public float x;

    [FieldOffset(4)] [Key(1)] public float y;

    [FieldOffset(8)] [Key(2)] public float z;

    [IgnoreMember]
    public static readonly v3 zero = new v3(0, 0, 0);

    public v3(float x, float y, float z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }
    
    public v3(Vector3 unityVector3)
    {
        this.x = unityVector3.x;
        this.y = unityVector3.y;
        this.z = unityVector3.z;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool operator ==(v3 lhs, v3 rhs)
    {
        // Floats are compared exactly, so a vector with a NaN component is not equal to itself.
        return lhs.x == rhs.x && lhs.y == rhs.y && lhs.z == rhs.z;
    }

    public static bool operator !=(v3 lhs, v3 rhs) => !(lhs == rhs);

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public override bool Equals(object other) => other is v3 o && Equals(o);

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool Equals(v3 other) => this == other;

    public override int GetHashCode()
    {
        var a = y.GetHashCode();
        var b = z.GetHashCode();
        // y and z are shifted in opposite directions before being XORed with x, so swapping
        // components generally changes the hash.
        var hash = x.GetHashCode() ^ (a << 4) ^ (a >> 28) ^ (b >> 4) ^ (b << 28);
        return hash;
    }

    public override string ToString()
    {
        // Prints as (1|2|3).
        return $"({x}|{y}|{z})";
    }
}



[Serializable]
[StructLayout(LayoutKind.Explicit, Size = 24)]
[MessagePackObject]
public class v3_fpm
{
    [FieldOffset(0)] [Key(0)] public long x;

    [FieldOffset(8)] [Key(1)] public long y;
    
    [FieldOffset(16)] [Key(2)] public long z;
    
    public v3_fpm(long x, long y, long z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }
}
