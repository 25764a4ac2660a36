/*
 * Holds a batch id, a local window id and a Vector3Int window size.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public struct MergeableWindowData
{
    public ushort batchId;

    public int localWindowId;

    public Vector3Int windowSize;
}
