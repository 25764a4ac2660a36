/*
 * Maps offsets in a building's local grid to world cells or points, and builds the extra bounding
 * boxes some templates add to a placed building. When a template does not rotate around X, the
 * _getWorldPosition helpers turn the offset by one of four quarter-turn orientations about Y, with
 * v3i, Vector3Int and Vector3 variants of the same arithmetic. When it does rotate around X, the
 * public getWorldPositionByLocalOffset overloads rotate the offset by a quaternion about the box
 * center instead. setAdditionalAABBS passes each extra box through _createAdditionalAABB, which
 * uses the v3i variant.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

public static class BuildableEntity
{
    /// <summary>
    /// Asks the native library for the template of the filter at filterIdx of the given type,
    /// written to templateIdOut, with the returned IOBool as the result flag.
    /// </summary>
    [DllImport("FoundryNative")]
    public static extern IOBool buildableEntity_getFilterTemplate(
        ulong entityId,
        int type,
        ref ulong templateIdOut,
        uint filterIdx);

    [DllImport("FoundryNative")]
    public static extern IOBool buildableEntity_hasAnyDataCableConnected(ulong entityId);

    public static void setAdditionalAABBS(
        BuildableObjectTemplate buildableObjectTemplate,
        AABB3D _aabb,
        BuildingManager.BuildOrientation orientation)
    {
        // Null or empty input returns without touching _aabb.
        if (buildableObjectTemplate.additionalAABBs_input == null || buildableObjectTemplate.additionalAABBs_input.Length == 0)
            return;
        // Templates that rotate around X only get a warning, and their extra boxes are still
        // placed with the Y orientation alone.
        if (buildableObjectTemplate.canBeRotatedAroundXAxis)
            Debug.LogWarning(((object) "missing support for additional aabbs on unlocked orientation"));
        AABB3D _aabb1 = _aabb;
        foreach (BuildableObjectTemplate.AdditionalAABB3D additionalAabB in buildableObjectTemplate.additionalAABBs_input)
        {
            // Each extra box is derived from the base box's origin and size, not from the previous
            // extra box, and is set as next of the box before it, so the boxes keep the input
            // order.
            _aabb1.next = BuildableEntity._createAdditionalAABB(_aabb.x0, _aabb.y0, _aabb.z0, _aabb.wx, _aabb.wy, _aabb.wz, orientation, additionalAabB);
            _aabb1 = _aabb1.next;
        }
    }

    private static AABB3D _createAdditionalAABB(
        int x0,
        int y0,
        int z0,
        int wx,
        int wy,
        int wz,
        BuildingManager.BuildOrientation orientation,
        BuildableObjectTemplate.AdditionalAABB3D additionalAABB)
    {
        v3i v3i = BuildableEntity._getWorldPositionByLocalOffset_buildOrientationY(x0, y0, z0, wx, wy, wz, (int) orientation, additionalAABB.localOffset);
        int _wx;
        int _wy;
        int _wz;
        BuildingManager.getWidthFromOrientation((Vector3Int) additionalAABB.size, orientation, out _wx, out _wy, out _wz);
        // The turned offset is the box's minimum corner only for xPos; for the other orientations
        // the box runs toward lower x, z or both from that cell, so those coordinates move back by
        // the rotated width minus one. Example for zNeg: a cell at z 21 with rotated depth 2 gives
        // z0 20.
        if (orientation != BuildingManager.BuildOrientation.xPos)
        {
            switch (orientation)
            {
                case BuildingManager.BuildOrientation.zNeg:
                    v3i.z = v3i.z - _wz + 1;
                    break;
                case BuildingManager.BuildOrientation.xNeg:
                    v3i.x = v3i.x - _wx + 1;
                    v3i.z = v3i.z - _wz + 1;
                    break;
                case BuildingManager.BuildOrientation.zPos:
                    v3i.x = v3i.x - _wx + 1;
                    break;
            }
        }
        return new AABB3D(v3i.x, v3i.y, v3i.z, _wx, _wy, _wz);
    }

    /// <summary>
    /// Y only adds the offset. Case 0 measures from the minimum corner, case 2 from the opposite
    /// corner with both offsets negated, and cases 1 and 3 start at a far edge and swap local x and
    /// z. Example with origin x 10, z 20, size 3 by 2 and offset x 1: cases 0 to 3 give (11,20),
    /// (10,20), (11,21) and (12,21). Any other value returns the origin with only y offset.
    /// </summary>
    public static v3i _getWorldPositionByLocalOffset_buildOrientationY(
        int x,
        int y,
        int z,
        int wx,
        int wy,
        int wz,
        int orientation,
        v3i localOffset)
    {
        v3i v3i = new v3i(x, y + localOffset.y, z);
        switch (orientation)
        {
            case 0:
                v3i.x = v3i.x + localOffset.x;
                v3i.z = v3i.z + localOffset.z;
                break;
            case 1:
                v3i.z = v3i.z + wz - 1;
                v3i.x = v3i.x + localOffset.z;
                v3i.z = v3i.z - localOffset.x;
                break;
            case 2:
                v3i.x = v3i.x + wx - 1;
                v3i.z = v3i.z + wz - 1;
                v3i.x = v3i.x - localOffset.x;
                v3i.z = v3i.z - localOffset.z;
                break;
            case 3:
                v3i.x = v3i.x + wx - 1;
                v3i.x = v3i.x - localOffset.z;
                v3i.z = v3i.z + localOffset.x;
                break;
        }
        return v3i;
    }

    /// <summary>
    /// Same arithmetic as the v3i version, for Vector3Int; the two must stay in step.
    /// </summary>
    public static Vector3Int _getWorldPositionByLocalOffsetOrientationY(
        int x,
        int y,
        int z,
        int wx,
        int wy,
        int wz,
        int orientation,
        Vector3Int localOffset)
    {
        Vector3Int vector3Int = new Vector3Int(x, y + localOffset.y, z);
        switch (orientation)
        {
            case 0:
                vector3Int.x = vector3Int.x + localOffset.x;
                vector3Int.z = vector3Int.z + localOffset.z;
                break;
            case 1:
                vector3Int.x = vector3Int.x;
                vector3Int.z = vector3Int.z + wz - 1;
                vector3Int.x = vector3Int.x + localOffset.z;
                vector3Int.z = vector3Int.z - localOffset.x;
                break;
            case 2:
                vector3Int.x = vector3Int.x + wx - 1;
                vector3Int.z = vector3Int.z + wz - 1;
                vector3Int.x = vector3Int.x - localOffset.x;
                vector3Int.z = vector3Int.z - localOffset.z;
                break;
            case 3:
                vector3Int.x = vector3Int.x + wx - 1;
                vector3Int.z = vector3Int.z;
                vector3Int.x = vector3Int.x - localOffset.z;
                vector3Int.z = vector3Int.z + localOffset.x;
                break;
        }
        return vector3Int;
    }

    /// <summary>
    /// Unpacks the box's origin and size and passes the orientation as its integer value, which the
    /// cases 0 to 3 switch on.
    /// </summary>
    public static Vector3Int _getWorldPositionByLocalOffset_buildOrientationY(
        Vector3Int localOffset,
        AABB3D aabb,
        BuildingManager.BuildOrientation orientation)
    {
        return BuildableEntity._getWorldPositionByLocalOffsetOrientationY(aabb.x0, aabb.y0, aabb.z0, aabb.wx, aabb.wy, aabb.wz, (int) orientation, localOffset);
    }

    public static Vector3Int getWorldPositionByLocalOffset(
        BuildableObjectTemplate bot,
        AABB3D aabb,
        Vector3Int localOffset,
        BuildingManager.BuildOrientation buildOrientationY,
        Quaternion orientationUnlocked)
    {
        Vector3Int vector3Int;
        if (!bot.canBeRotatedAroundXAxis)
        {
            vector3Int = BuildableEntity._getWorldPositionByLocalOffset_buildOrientationY(localOffset, aabb, buildOrientationY);
        }
        else
        {
            // Takes the offset cell's center relative to the template's center, rotates it, adds
            // it to the box center and floors to a cell. Example with identity rotation, size
            // 3x1x1, offset zero and center (11.5,5.5,20.5): relative (-1,0,0), point
            // (10.5,5.5,20.5), cell (10,5,20).
            Vector3 vector3 = (Vector3) localOffset + new Vector3(0.5f, 0.5f, 0.5f) - new Vector3(bot.size.x / 2f, bot.size.y / 2f, bot.size.z / 2f);
            Vector3 point = orientationUnlocked * vector3;
            Vector3 vector = aabb.getCenter() + point;
            vector3Int = new Vector3Int(Mathf.FloorToInt((float) vector.x), Mathf.FloorToInt((float) vector.y), Mathf.FloorToInt((float) vector.z));
        }
        return vector3Int;
    }

    /// <summary>
    /// Float variant of the quarter-turn arithmetic, so fractional offsets stay fractional.
    /// </summary>
    public static Vector3 _getWorldPositionByLocalOffsetOrientationY(
        int x,
        int y,
        int z,
        int wx,
        int wy,
        int wz,
        int orientation,
        Vector3 localOffset)
    {
        Vector3 vector3 = new Vector3((float) x, (float) (y + localOffset.y), (float) z);
        switch (orientation)
        {
            case 0:
                vector3.x = vector3.x + localOffset.x;
                vector3.z = vector3.z + localOffset.z;
                break;
            case 1:
                vector3.x = vector3.x + 0.0f;
                vector3.z = vector3.z + (float) (wz - 1);
                vector3.x = vector3.x + localOffset.z;
                vector3.z = vector3.z - localOffset.x;
                break;
            case 2:
                vector3.x = vector3.x + (float) (wx - 1);
                vector3.z = vector3.z + (float) (wz - 1);
                vector3.x = vector3.x - localOffset.x;
                vector3.z = vector3.z - localOffset.z;
                break;
            case 3:
                vector3.x = vector3.x + (float) (wx - 1);
                vector3.z = vector3.z + 0.0f;
                vector3.x = vector3.x - localOffset.z;
                vector3.z = vector3.z + localOffset.x;
                break;
        }
        return vector3;
    }

    public static Vector3 _getWorldPositionByLocalOffset_buildOrientationY(
        Vector3 localOffset,
        AABB3D aabb,
        BuildingManager.BuildOrientation orientation)
    {
        return BuildableEntity._getWorldPositionByLocalOffsetOrientationY(aabb.x0, aabb.y0, aabb.z0, aabb.wx, aabb.wy, aabb.wz, (int) orientation, localOffset);
    }

    public static Vector3 getWorldPositionByLocalOffset(
        BuildableObjectTemplate bot,
        AABB3D aabb,
        Vector3 localOffset,
        BuildingManager.BuildOrientation buildOrientationY,
        Quaternion orientationUnlocked)
    {
        Vector3 vector3;
        if (!bot.canBeRotatedAroundXAxis)
        {
            vector3 = BuildableEntity._getWorldPositionByLocalOffset_buildOrientationY(localOffset, aabb, buildOrientationY);
        }
        else
        {
            // Same centering and rotation as the integer overload, without flooring, so a point is
            // returned rather than a cell.
            Vector3 vector3_1 = localOffset + new Vector3(0.5f, 0.5f, 0.5f) - new Vector3(bot.size.x / 2f, bot.size.y / 2f, bot.size.z / 2f);
            Vector3 point = orientationUnlocked * vector3_1;
            vector3 = (Vector3) aabb.getCenter() + point;
        }
        return vector3;
    }

    /// <summary>
    /// Fields sit at fixed byte offsets within a 64-byte block, so moving a field or changing its
    /// type changes how those bytes are read.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Explicit, Size = 64)]
    public struct BuildableEntityGeneralData
    {
        [FieldOffset(0)]
        public ulong buildableObjectTemplateId;
        [FieldOffset(8)]
        public v3i pos;
        [FieldOffset(20)]
        public v3 center;
        [FieldOffset(32)]
        public ulong _aabbPtr;
        [FieldOffset(40)]
        public Quaternion orientationUnlocked;
        [FieldOffset(56)]
        public byte orientationY;
        [FieldOffset(57)]
        public byte itemMode;
    }
}
