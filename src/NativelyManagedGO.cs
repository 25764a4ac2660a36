using UnityEngine;

// This is useful when the native frame calculates information that is only required for rendering. (Not simulation)
// (i.e.) component-based camera driving directions
public class NativelyManagedGO : MonoBehaviour {
    /// <summary>
    /// Identity the native side keeps for this instance; getAuxData below uses parentInstanceIdx
    /// and idx to look it up again.
    /// </summary>
    ushort goIdx;
    byte runningId;
    int parentInstanceIdx, idx;

    public virtual void init(BuildingManager.ManagedGameObjectData data, int parentInstanceIdx, int idx, byte runningId) { // Called on initial instance _construction_
        this.goIdx = data.goIdx;
        this.runningId = runningId;
        this.parentInstanceIdx = parentInstanceIdx;
        this.idx = idx;
    }

    public virtual void renderUpdate(BuildingManager.ManagedGameObjectData data) { // Called every frame
        // Basic default implementation of updating the GO's position and rotation based on the data passed in, good for simple rendering updates, but can be overridden for more complex behavior
        this.transform.position = data.position.toUnityV3();
        this.transform.rotation = data.rotation.toUnityQuaternion();
    }

    public virtual void cleanUp() { // Called when freed to the pool.
    }



    public ushort getGoIdx() {
        return goIdx;
    }

    /// <summary>
    /// Pooled objects reuse the same address, so callers should compare this id before acting on an
    /// instance that may have been replaced.
    /// </summary>
    public byte getRunningId() { // Useful for particle instances for instance, to prevent killing a different particle emitter that spawned at the same address
        return runningId;
    }


    /// <summary>
    /// Returns false when the native lookup does not report success; the ref outputs should then be
    /// treated as unset.
    /// </summary>
    protected bool getAuxData(ref ulong out_parentEntityId, ref ulong out_genericData01) {
        return BuildingManager.buildingManager_managedGoRenderingSystem_getAuxData((uint)parentInstanceIdx, (uint)idx, ref out_parentEntityId, ref out_genericData01) == IOBool.iotrue;
    }
}
