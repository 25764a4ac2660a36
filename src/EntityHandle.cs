/*
 * Times four ways of reading a native entity's template id, while numIterations is non-zero. On
 * each late update it copies the id-to-pointer map from BuildableEntityEventDispatchingSystem into
 * matching arrays of EntityHandle and raw IntPtr. Each timed loop then runs numIterations times,
 * either walking every entry or reading the middle entry as many times as there are entries. An
 * EntityHandle resolves its pointer through that map on every call, so the handle loops pay for a
 * map lookup and the pointer loops do not.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

using RENMETIX.Profiling;

public readonly struct EntityHandle
{
    public readonly ulong id;

    public EntityHandle(ulong id) 
    {
        this.id = id;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool tryGetPtr(out System.IntPtr ptr) 
    { 
        // The id is resolved again on every call, because the struct holds only the id and caches
        // no pointer.
        return BuildableEntityEventDispatchingSystem.tryGetEntityPtr(id, out ptr); 
    }
}

public sealed class NativeEntityProfilingSystem : RENMETIX.SystemManager.System
{
    private class Markers 
    {
        public static readonly Timer handleRandomLookups = new Timer(nameof(handleRandomLookups));
        public static readonly Timer handleSameLocationLookups = new Timer(nameof(handleSameLocationLookups));
        public static readonly Timer ptrRandomLookups = new Timer(nameof(ptrRandomLookups));
        public static readonly Timer ptrSameLocationLookups = new Timer(nameof(ptrSameLocationLookups));
    }

    private int numIterations;
    private int idCount;
    private ulong debugTotal;

    [RENMETIX.SystemManager.EventHandler]
    private void handle(OnLateUpdate _)
    {
        if(numIterations == 0)
            return;

        var dict = World.Systems.Get<BuildableEntityEventDispatchingSystem>().getEntityPtrs();
        idCount = dict.Count;
        var ids = new System.Collections.Generic.List<EntityHandle>();
        var ptrs = new System.Collections.Generic.List<System.IntPtr>();
        {
            // Alternates between appending and inserting at the front, so the arrays do not follow
            // the map's enumeration order: keys k0,k1,k2,k3 end up as [k3,k1,k0,k2]. Both lists
            // are built the same way, so ids[i] and ptrs[i] still belong to the same entity.
            bool asc = false;
            foreach(var kvp in dict)
            {
                if(asc) {
                    ptrs.Insert(0, dict[kvp.Key]);
                    ids.Insert(0, new EntityHandle(kvp.Key));
                } else {
                    ptrs.Add(dict[kvp.Key]);
                    ids.Add(new EntityHandle(kvp.Key));
                }
                asc = !asc;
            }
        }

        var aIds = ids.ToArray();
        var aPtr = ptrs.ToArray();

        // Each loop adds its template ids into debugTotal, so the result of every lookup is used.
        debugTotal = 0UL;

        using(Markers.handleRandomLookups.Auto())
        {
            for(int i = 0; i < numIterations; ++i)
            foreach(var item in aIds)
            {
                item.tryGetPtr(out var ptr);
                debugTotal += NativeEntities.getTemplateId(ptr);
            }
        }

        using(Markers.handleSameLocationLookups.Auto())
        {
            // Takes the middle entry, for example index 2 of 4, and repeats that one lookup
            // aIds.Length times per iteration, so it makes as many lookups as the full walk above.
            var loc = aIds[aIds.Length / 2];
            for(int i = 0; i < numIterations; ++i)
            for(int inner = 0; inner < aIds.Length; ++inner)
            {
                loc.tryGetPtr(out var ptr);
                debugTotal += NativeEntities.getTemplateId(ptr);
            }
        }

        using(Markers.ptrRandomLookups.Auto())
        {
            for(int i = 0; i < numIterations; ++i)
            foreach(var item in aPtr)
            {
                debugTotal += NativeEntities.getTemplateId(item);
            }
        }

        using(Markers.ptrSameLocationLookups.Auto())
        {
            var loc = aPtr[aPtr.Length / 2];
            for(int i = 0; i < numIterations; ++i)
            for(int inner = 0; inner < aPtr.Length; ++inner)
            {
                debugTotal += NativeEntities.getTemplateId(loc);
            }
        }
    }
}
