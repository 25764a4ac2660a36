/*
 * Connects the native building manager to the managed buildable-entity events. After system setup
 * it registers two static callbacks with the FoundryNative library, finds which component types
 * any registered event dispatcher listens for, and builds one
 * BuildableObjectTemplateEventDispatcher per template, keyed by template id. Native spawn and
 * destroy callbacks then go through static methods that record each entity's native pointer and
 * fan the event out; streaming and placeholder calls from managed code take the same per-template
 * route. All state is static and is cleared when the system leaves the world.
 */
using System;
using System.Collections.Generic;
using RENMETIX;
using UnityEngine;
using AOT;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

public class BuildableEntityEventDispatchingSystem : SystemManager.System
{
    static bool isInitialized = false;

    /// <summary>
    /// Native pointer per live entity id, added before spawn events fire and removed after destroy
    /// events fire.
    /// </summary>
    static Dictionary<ulong, IntPtr> entityPtrs = new();
    static Dictionary<ulong, BuildableObjectTemplateEventDispatcher> templateEventDispatchers = new();

    public delegate void buildableEntitySpawnedCB(ulong entityId, IntPtr entityPtr, ulong templateId, IOBool isLoadedFromSave);
    public delegate void buildableEntityDestroyedCB(ulong entityId, ulong templateId);

    [DllImportAttribute("FoundryNative", EntryPoint = "buildingManager_registerbuildableEntitySpawnedCB")]
    public static extern void buildingManager_registerbuildableEntitySpawnedCB(
        buildableEntitySpawnedCB cb);
    [DllImportAttribute("FoundryNative", EntryPoint = "buildingManager_registerbuildableEntityDestroyedCB")]
    public static extern void buildingManager_registerbuildableEntityDestroyedCB(
        buildableEntityDestroyedCB cb);
    
    [EventHandler]
    void handle(OnSystemManagerPostProcess e) {

        // Initialize the buildableentity spawned/destroyed event handler
        buildingManager_registerbuildableEntitySpawnedCB(nativeHandler_buildableEntitySpawned);
        buildingManager_registerbuildableEntityDestroyedCB(nativeHandler_buildableEntityDestroyed);

        // Find all event dispatchers which trigger when buildableobjects are spawned/hibernated
        var eventGenericTypes = new Type[] { 
            typeof(OnEntityStreamedIn<>), 
            typeof(OnEntityStreamedOut<>),
            typeof(OnEntitySpawned<>),
            typeof(OnEntityDestroyed<>),
            typeof(OnEntityPlaceholderCreated<>),
            typeof(OnEntityPlaceholderDestroyed<>)
        };
        var typesToIdentifyAndTrigger = new HashSet<Type>();
        foreach (var eventDispatcherInfo in World.Events.GetAllEventDispatchers())
        {
            var type = eventDispatcherInfo.Key;
            // Non-generic event types cannot match, and GetGenericTypeDefinition would throw on
            // them, so they are skipped first.
            if (!type.IsGenericType)
            {
                continue;
            }

            foreach (var triggerGenericType in eventGenericTypes)
            {
                if (triggerGenericType == type.GetGenericTypeDefinition())
                {
                    typesToIdentifyAndTrigger.Add(type);
                    break;
                }
            }

        }

        // Load the runtime types which we need to identify (the components)
        var runtimeTypes = new HashSet<Type>();
        foreach(var eventType in typesToIdentifyAndTrigger)
        {
            // The set removes duplicates, so a component used by several event kinds still gets
            // one typed dispatcher per template.
            runtimeTypes.Add(eventType.GetGenericArguments()[0]);
        }

        // Create all template cached event dispatchers;
        foreach (var templateKV in AssetManager.getAllAssetsOfType<BuildableObjectTemplate>())
        {
            // Keyed by the asset key, which later lookups compare with the native templateId and
            // with bgo.template.id.
            templateEventDispatchers[templateKV.Key] =
                new BuildableObjectTemplateEventDispatcher(systemManager, templateKV.Value, runtimeTypes);
        }

        isInitialized = true;
    }


    public static void triggerEntitySpawned(ulong entityId, IntPtr entityPtr, ulong templateId, bool isLoadedFromSave)
    {
        // Stored before the events fire, so handlers can already fetch the pointer through
        // tryGetEntityPtr.
        entityPtrs[entityId] = entityPtr;
        // An unknown templateId throws KeyNotFoundException from the dictionary indexer, as in
        // each lookup below.
        templateEventDispatchers[templateId].TriggerEntitySpawnend(entityId, isLoadedFromSave);
    }

    public static void triggerEntityDestroyed(ulong entityId, ulong templateId)
    {
        // Events fire before the pointer is removed, so destroy handlers can still read it.
        templateEventDispatchers[templateId].TriggerEntityDestroyed(entityId);
        entityPtrs.Remove(entityId);
    }

    public static void TriggerEntityStreamedIn(BuildableObjectGO bgo)
    {
        templateEventDispatchers[bgo.template.id].TriggerEntityStreamedIn(bgo);
    }

    public static void TriggerEntityStreamedOut(BuildableObjectGO bgo)
    {
        templateEventDispatchers[bgo.template.id].TriggerEntityStreamedOut(bgo);
    }

    public static void TriggerEntityPreviewCreated(BuildableObjectGO bgo)
    {
        templateEventDispatchers[bgo.template.id].TriggerEntityPlaceholderCreated(bgo);
    }

    public static void TriggerEntityPlaceholderDestroyed(BuildableObjectGO bgo)
    {
        templateEventDispatchers[bgo.template.id].TriggerEntityPlaceholderDestroyed(bgo);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool tryGetEntityPtr(ulong entityId, out nint entityPtr)
    {
        return entityPtrs.TryGetValue(entityId, out entityPtr);
    }


    /// <summary>
    /// Clears the static tables so a later world starts with no entities or template dispatchers.
    /// </summary>
    public override void OnRemovedFromWorld()
    {
        entityPtrs.Clear();
        templateEventDispatchers.Clear();
        isInitialized = false;
    }

    public Dictionary<ulong, IntPtr> getEntityPtrs()
    {
        return entityPtrs;
    }

    /// <summary>
    /// The attribute lets this static method be passed to native code under ahead-of-time
    /// compilation, where only static methods marked this way can serve as native callbacks.
    /// </summary>
    [MonoPInvokeCallback(typeof(buildableEntitySpawnedCB))]
    public static void nativeHandler_buildableEntitySpawned(
        ulong entityId,
        IntPtr entityPtr,
        ulong templateId,
        IOBool isLoadedFromSave)
    {
        // Any IOBool value other than iotrue counts as false.
        triggerEntitySpawned(entityId, entityPtr, templateId, isLoadedFromSave == IOBool.iotrue);
    }

    [MonoPInvokeCallback(typeof(buildableEntityDestroyedCB))]
    public static void nativeHandler_buildableEntityDestroyed(
        ulong entityId,
        ulong templateId)
    {
        triggerEntityDestroyed(entityId, templateId);
    }

}
