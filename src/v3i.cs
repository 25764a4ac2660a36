/*
 * Converts to and from Unity's integer and float vectors, adds and subtracts per component, and
 * compares all three components for equality, with a hash that lets it key dictionaries.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using MessagePack;
using UnityEngine;

/// <summary>
/// Integer counterpart of v3, passed by value to the native library: field offsets fix the 12-byte
/// x, y, z layout. Keys 0 to 2 set the MessagePack wire order, so renumbering them breaks already
/// serialized data.
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Explicit, Size = 12)]
[MessagePackObject]
public struct v3i
{
    [FieldOffset(0)] [Key(0)] public int x;

    [FieldOffset(4)] [Key(1)] public int y;

    [FieldOffset(8)] [Key(2)] public int z;

    /// <summary>
    /// IgnoreMember keeps the shared zero out of the serialized keys.
    /// </summary>
    [IgnoreMember]
    public static readonly v3i zero = new v3i(0, 0, 0);

    public v3i(int x, int y, int z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public v3i(Vector3Int unityVector3Int)
    {
        this.x = unityVector3Int.x;
        this.y = unityVector3Int.y;
        this.z = unityVector3Int.z;
    }

    public Vector3 ToUnityV3() => new Vector3(x, y, z);

    /// <summary>
    /// Each component is cast to float before squaring, so 50000 squared (2.5e9, above
    /// int.MaxValue) does not overflow.
    /// </summary>
    [IgnoreMember]
    public float magnitude => Mathf.Sqrt((float)x * x + (float)y * y + (float)z * z);

    /// <summary>
    /// Int sums wrap on overflow unless the project compiles with overflow checks.
    /// </summary>
    public static v3i operator +(v3i lhs, v3i rhs) => new v3i(lhs.x + rhs.x, lhs.y + rhs.y, lhs.z + rhs.z);

    public static v3i operator -(v3i lhs, v3i rhs) => new v3i(lhs.x - rhs.x, lhs.y - rhs.y, lhs.z - rhs.z);

    public static implicit operator Vector3Int(v3i v) => new Vector3Int(v.x, v.y, v.z);

    public static implicit operator Vector3(v3i v) => new Vector3(v.x, v.y, v.z);

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool operator ==(v3i lhs, v3i rhs)
    {
        return lhs.x == rhs.x && lhs.y == rhs.y && lhs.z == rhs.z;
    }

    public static bool operator !=(v3i lhs, v3i rhs) => !(lhs == rhs);

    public override bool Equals(object other) => other is v3i o && this == o;

    public bool Equals(v3i other) => this == other;

    public override int GetHashCode()
    {
        // Equal vectors hash equal; for (1, 1, 1), y<<4 gives 16 and z<<28 gives 268435456, so the
        // hash is 1 ^ 16 ^ 268435456 = 268435473.
        var hash = x ^ (y << 4) ^ (y >> 28) ^ (z >> 4) ^ (z << 28);
        return hash;
    }

    public override string ToString()
    {
        // (1, 2, 3) prints as (1|2|3).
        return $"({x}|{y}|{z})";
    }
}
