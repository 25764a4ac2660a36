/*
 * Debug system that stamps a test factory in front of the camera, on Ctrl+Shift+J or an editor
 * button, and forwards frame updates and lockstep post ticks to the current stamper. The stamper
 * reference and the cached start pose are shared between the rebuild path, both event handlers and
 * the editor panel.
 */
using RENMETIX;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.UI;

public class FactoryLiveEditingSystem : SystemManager.System
{
    private bool useCachedStampPos = true;
    
    void stampFactory(FactoryStamper stamper)
    {
        FluidBenchmarkStamper.stampFluidBenchmark(stamper);
    }
    
    void rebuildFactory()
    {
        // Raises the merge rate before stamping so the new layout appears at once.
        BuildingManager.buildingManager_setNumberOfSegmentsToMergePerTick(1000); //We don't want to wait for the tick when we're doing rapid prototyping.

        // Old entities must be destroyed before the reference is replaced below, otherwise nothing
        // would hold them for later removal.
        if (stamper != null)
        {
            stamper.destroyStampedEntities();
        }
       
        
        
        var cameraTransform = World.Systems.Get<CameraFrustumSystem>().getCamera().transform;
        Vector3 stamperBase = cameraTransform.position;
        Vector3 stamperForward = cameraTransform.forward;
        // The first rebuild has no stamper, so it caches the camera pose; later rebuilds reuse
        // that pose while the option is on, keeping the factory in place.
        if(stamper != null && useCachedStampPos)
        {
            stamperBase = cachedStamperStartPos;
            stamperForward = cachedStamperForward;
        }
        else
        {
            cachedStamperStartPos = stamperBase;
            cachedStamperForward = stamperForward;
        }
        stamper = new FactoryStamper(stamperBase, stamperForward);
        stampFactory(stamper);
    }

    FactoryStamper stamper = null;
    
    Vector3 cachedStamperStartPos = Vector3.zero;
    Vector3 cachedStamperForward = Vector3.zero;
    


    [EventHandler]
    void handle(OnLateUpdate _)
    {
        if (DebugInput.GetKeyDown(KeyCode.J) && DebugInput.GetKey(KeyCode.LeftShift) && DebugInput.GetKey(KeyCode.LeftControl))
        {
            rebuildFactory();
        }
        
        if (stamper != null)
        {
            stamper.update(Time.deltaTime);
        }
    }
    
    
    [EventHandler]
    void handle(OnLockstepPstTick evt)
    {
        if (stamper != null)
        {
            stamper.pstLockstepUpdate(evt.tick);
        }
    }

    public override void DrawEditor(EditorGUI gui)
    {
        gui.Checkbox("Use Cached Stamper Pos: ", ref useCachedStampPos);
        if (gui.Button("Spawn Conveyor Factory"))
        {
            rebuildFactory();
        }
        // Clearing keeps the stamper reference, so it still gets updates and the next rebuild
        // still uses the cached pose.
        if (gui.Button("Clear Conveyor Factory"))
        {
            if (stamper != null)
            {
                stamper.destroyStampedEntities();
            }
        }
    }
}
