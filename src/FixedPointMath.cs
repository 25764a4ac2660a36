using System;
using System.Runtime.CompilerServices;
using MessagePack;
using UnityEngine;

/// <summary>
/// Fixed-point values are scaled by 10000, so 1.5 is stored as 15000. Products are formed in long
/// before scaling back down, so a*b must fit in a long.
/// </summary>
public static class FixedPointMath
{
    /// <summary>
    /// 1.0 in fixed point.
    /// </summary>
    public const long FPM_ONE_10k = 10000L;

    /// <summary>
    /// Fixed point multiplication using fixed point factor.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static long fpm_mul(long a, long b) {
        // Truncates toward zero. For example, 15000 * 15000 / 10000 = 22500 (1.5 * 1.5 = 2.25).
        return (a * b) / 10000L;
    }
    
        /// <summary>
    /// Fixed point multiplication using fixed point factor with rounding.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static long fpm_mul_r(this long a, long b) {
        // Adding half the factor rounds positive results to the nearest unit. A negative product
        // still rounds toward zero after the offset.
        return ((a * b) + 5000L) / 10000L;
    }

    /// <summary>
    /// Fixed point division using fixed point factor.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static long fpm_div(long a, long b) {
        // b must not be zero, or this throws DivideByZeroException. For example, 10000 * 10000 /
        // 20000 = 5000 (1 / 2 = 0.5).
        return (a * 10000L) / b;
    }

    /// <summary>
    /// Fixed point division using fixed point factor with rounding.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static long fpm_div_r(this long a, long b) {
        // Adding half of b rounds positive results to the nearest unit.
        return (a * 10000L + b / 2) / b;
    }

    /// <summary>
    /// Returns the number of digits after the comma depending on the used fixed point factor.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int getDigitsAfterComma() {
        int digitsAfterComma = 0;
        long temp_factor = 10000L;
        // Counts the powers of ten in the factor. 10000 gives 4.
        while (temp_factor > 1) {
            temp_factor /= 10;
            digitsAfterComma++;
        }

        return digitsAfterComma;
    }

    /// <summary>
    /// Linearly interpolates between v0 and v1 given a interpolation factor t
    /// </summary>
    /// <param name="v0">value at t == 0</param>
    /// <param name="v1">value at t == 1</param>
    /// <param name="t">interpolation factor between 0 and 1</param>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static long fpm_lerp(long v0, long v1, long t) {
        // t is fixed-point, so 5000 means halfway. For example, v0=0, v1=20000, t=5000 gives
        // 10000.
        return v0 + fpm_mul(t, v1 - v0);
    }

    [MessagePackObject]
    public class FPM_V3Serializeable
    {
        [Key(0)]
        public long[] v = new long[3];

        /// <summary>
        /// The source array needs at least 3 elements. The values are copied into the field's own
        /// array, not aliased.
        /// </summary>
        [SerializationConstructor]
        public FPM_V3Serializeable(long[] v)
        {
            this.v[0] = v[0];
            this.v[1] = v[1];
            this.v[2] = v[2];
        }
    }
    
    //==========
    // Classes
    //==========
    
    /// <summary>
    /// Fixed Point Math Vector3
    /// </summary>
    [Serializable]
    public struct FPM_V3
    {
        public static FPM_V3 Zero = new FPM_V3(0,0,0);
        
        public long x;
        public long y;
        public long z;

        public FPM_V3(long x, long y, long z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
        
        /// <summary>
        /// Converts the given FPM_V3 to a unity vector.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Vector3 toV3() {
            // The float result loses precision for large coordinates; it is meant for display and
            // placement, not for simulation.
            return new Vector3(this.x / 10000f,
                               this.y / 10000f,
                               this.z / 10000f);
        }

        /// <summary>
        /// Converts position in game world to block coordinates (rounded down to integer coordinates)
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Vector3Int toBlockCoordinates() {
            Vector3 blockCoordinates = toV3();
            // Floor, not truncation, so -0.5 maps to block -1.
            return new Vector3Int(Mathf.FloorToInt(blockCoordinates.x), 
                                  Mathf.FloorToInt(blockCoordinates.y), 
                                  Mathf.FloorToInt(blockCoordinates.z));
        }
        
        public override bool Equals(object obj)
        {
            if (!(obj is FPM_V3))
            {
                return false;
            }

            FPM_V3 other = (FPM_V3)obj;
            return this.x == other.x && this.y == other.y && this.z == other.z;
        }
        
        public override int GetHashCode()
        {
            // The hash combines all three components, matching Equals, so equal vectors hash
            // equally.
            int hashCode = 373119288;
            hashCode = hashCode * -1521134295 + x.GetHashCode();
            hashCode = hashCode * -1521134295 + y.GetHashCode();
            hashCode = hashCode * -1521134295 + z.GetHashCode();
            return hashCode;
        }
    }
}
