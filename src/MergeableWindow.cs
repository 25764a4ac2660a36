/*
 * Unity component that only stores a window size and a post-merge destroy flag.
 */
using UnityEngine;

public class MergeableWindow : MonoBehaviour
{
    public Vector3Int windowSize;
    public bool destroyGameObjectAfterMerging;
}
