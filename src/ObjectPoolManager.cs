/*
 * Holds two process-wide object pools, which stay null until InitOnApplicationStart creates them.
 */
using UnityEngine;
using UnityEngine.UI;
using RENMETIX;

public static class ObjectPoolManager
{
    public static ObjectPool<AABB3D> aabb3ds;
    public static ObjectPool<CubeInterOp.CubeInventorySlotData> cio_slotData;

    public static void InitOnApplicationStart()
    {
        aabb3ds = new ObjectPool<AABB3D>(1024, 32);
        cio_slotData = new ObjectPool<CubeInterOp.CubeInventorySlotData>(64, 64);
    }
}
