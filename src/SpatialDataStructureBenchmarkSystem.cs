/*
 * Runs a fixed series of timed passes on every late update over one set of entities held in
 * several layouts: a flat struct array, a flat class array, per-chunk lists, a visibility grid and
 * a packed handle dictionary. These are followed by an array copy, frustum-plane culling, grid
 * add/remove and two reorderings. All layouts are allocated and filled together whenever
 * entityCount or chunkCount no longer matches what is allocated, so they hold the same ids. Each
 * pass runs inside a named marker scope and folds entity ids into the data field. The final passes
 * permute structEntityArray in place, so later frames see a different element order.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using RENMETIX;
using RENMETIX.Profiling;
using MessagePack;
using Sirenix.Utilities;
using Unity.Mathematics;
using UnityEngine;

public class SpatialDataStructureBenchmarkSystem : SystemManager.System
{
    /// <summary>
    /// Nothing runs while entityCount is zero, which is the field's initial value, so the sizing
    /// fields must be set before any pass executes.
    /// </summary>
    [EventHandler]
    private void handle(OnLateUpdate a)
    {
        if (entityCount == 0) return;

        // On the first call structEntityArray is null, so the || short-circuits before
        // chunks.Length is read while chunks is still null; after the rebuild, chunks is set.
        if (
            (structEntityArray == null || structEntityArray.Length != entityCount) ||
            chunkCount != chunks.Length
        )
        {
            minPos = new Vector3Int(int.MaxValue, int.MaxValue, int.MaxValue);
            maxPos = new Vector3Int(int.MinValue, int.MinValue, int.MinValue);
            structEntityArray = new StructEntity[entityCount];
            classEntityArray = new ClassEntity[entityCount];
            visGrid = new VisGrid<StructEntity>(5);
            packedHandleDict = new PackedHandleDict<ulong, StructEntity>(4);
            chunks = new Chunk[chunkCount];

            swapTemp = new StructEntity[entityCount];
            swapTargetIndices = new int[entityCount];

            for (int chunkIdx = 0; chunkIdx < chunkCount; chunkIdx++)
            {
                chunks[chunkIdx] = new Chunk();
            }

            for (int i = 0; i < entityCount; i++)
            {
                // Entities are laid out row by row on the XZ plane; e.g. with entitiesPerRow 10, X
                // spacing 2 and Z spacing 3, entity 23 sits in row 2 at x 6, z 6. An
                // entitiesPerRow of zero throws DivideByZeroException.
                int row = i / entitiesPerRow;
                int x = (i % entitiesPerRow) * spaceBetweenEntitiesX;
                int z = row * spaceBetweenEntitiesZ;
                Vector3Int pos = new Vector3Int(x, 0, z);

                minPos = Vector3Int.Min(pos, minPos);
                maxPos = Vector3Int.Max(pos, maxPos);

                int layer = 5;
                ulong entityId = (ulong)i;
                // visState cycles through the enum's underlying values 0 to 3 in index order.
                structEntityArray[i] = new StructEntity { entityId = entityId, visState = (VisGrid.VisState)(i % 4) };
                classEntityArray[i] = new ClassEntity { entityId = entityId };

                // Entities go to chunks round-robin, e.g. with chunkCount 3, entities 0, 3 and 6
                // land in chunk 0; a chunkCount of zero makes the modulo throw.
                var chunkClassEntities = chunks[i % chunkCount].classEntities;
                chunkClassEntities.Add(new ClassEntity { entityId = entityId });

                var chunkStructEntities = chunks[i % chunkCount].structEntities;
                chunkStructEntities.Add(new StructEntity { entityId = entityId });

                // Of the entries created in this loop, only the grid's copy gets pos set; the
                // array, chunk and dictionary entries are built without it.
                visGrid.add(pos, layer, entityId, new StructEntity
                    { entityId = entityId, visState = (VisGrid.VisState)(i % 4), pos = pos });


                packedHandleDict.Add((ulong)i, new StructEntity { entityId = entityId });
            }

            // A fixed seed gives the same swap targets on every rebuild, so randomSwap timings
            // stay comparable.
            ulong rngSeed = 1234;
            DeterministicRandom rng = new DeterministicRandom(rngSeed);
            for (int i = 0; i < swapTargetIndices.Length; i++)
            {
                // Targets are drawn independently and can repeat, so several entities may be
                // written to the same slot in randomSwap.
                swapTargetIndices[i] = rng.range(0, entityCount - 1);
            }
        }


        Camera cam = Camera.main;
        Vector3 camPos = cam.transform.position;
        // Compared against sqrMagnitude, so this is a squared distance: entities within 100 units
        // of the camera pass.
        float MaxCullDist = 10000;

        using (Markers.iterateStructArray.Auto())
        {
            for (int i = 0; i < entityCount; i++)
            {
                ref StructEntity entity = ref structEntityArray[i];
                Vector3 dist = entity.pos - camPos;
                if (dist.sqrMagnitude <= MaxCullDist)
                {
                    // data only accumulates; in the default unchecked context, ulong sums and the
                    // subtractions below wrap instead of throwing.
                    data += entity.entityId;
                }
            }
        }

        using (Markers.switchOnVisState.Auto())
        {
            for (int i = 0; i < entityCount; i++)
            {
                ref StructEntity entity = ref structEntityArray[i];
                // Hidden states add the id and visible states subtract it; any other underlying
                // value leaves data unchanged.
                switch (entity.visState)
                {
                    case VisGrid.VisState.Hidden:
                    case VisGrid.VisState.NewlyHidden:
                        data += entity.entityId;
                        break;
                    case VisGrid.VisState.Visible:
                    case VisGrid.VisState.NewlyVisible:
                    {
                        data -= entity.entityId;
                        break;
                    }
                }
            }
        }


        using (Markers.iterateClassArray.Auto())
        {
            for (int i = 0; i < entityCount; i++)
            {
                // This is a ref to an array slot that holds a class reference, so fields are
                // reached through that reference, unlike in the struct pass.
                ref ClassEntity entity = ref classEntityArray[i];

                Vector3 dist = entity.pos - camPos;
                if (dist.sqrMagnitude <= MaxCullDist)
                {
                    data += entity.getEntityId();
                }
            }
        }

        using (Markers.iterateChunkClassEntities.Auto())
        {
            foreach (var chunk in chunks)
            {
                // Culls a whole chunk by its single pos, then visits every entity in it; Chunk.pos
                // is not assigned here, so every chunk keeps the default position.
                Vector3 dist = chunk.pos - camPos;
                if (dist.sqrMagnitude <= MaxCullDist)
                {
                    foreach (var entity in chunk.classEntities)
                    {
                        data += entity.getEntityId();
                    }
                }
            }
        }

        using (Markers.iterateChunkStructEntities.Auto())
        {
            foreach (var chunk in chunks)
            {
                Vector3 dist = chunk.pos - camPos;
                if (dist.sqrMagnitude <= MaxCullDist)
                {
                    foreach (var entity in chunk.structEntities)
                    {
                        data += entity.entityId;
                    }
                }
            }
        }

        visGridIteratedEntityCount = 0;
        using (Markers.iterateVisibilityGrid.Auto())
        {
            using (Markers.updateVisibility.Auto())
            {
                visGrid.updateVisibility(cam, cam.farClipPlane);
            }

            // Sphere creation and Object.Destroy are limited to play mode, because Object.Destroy
            // cannot be used in edit mode.
            if (Application.isPlaying)
            {
                foreach (var cell in visGrid.getDirtyCells())
                {
                    Span<StructEntity> items = cell.Items;
                    // ItemsVisData is indexed in step with Items, so entry i holds the state of
                    // item i.
                    var visDatas = cell.ItemsVisData;
                    for (int i = 0; i < items.Length; i++)
                    {
                        // Taken by ref so that testObject is written into the cell's storage and
                        // is still there when the item later turns NewlyHidden.
                        ref StructEntity item = ref items[i];
                        visGridIteratedEntityCount++;
                        switch (visDatas[i].visState)
                        {
                            case VisGrid.VisState.Hidden: break;
                            case VisGrid.VisState.NewlyVisible:
                            {
                                item.testObject = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                                item.testObject.transform.position = item.pos;

                                data -= item.entityId;
                                break;
                            }

                            case VisGrid.VisState.Visible:
                            {
                                data += item.entityId;
                                break;
                            }
                            case VisGrid.VisState.NewlyHidden:
                            {
                                // Destroys the sphere made on NewlyVisible and clears the field so
                                // that no stale reference is kept.
                                UnityEngine.Object.Destroy(item.testObject);
                                item.testObject = null;

                                data += item.entityId;
                                break;
                            }
                        }
                    }
                }
            }
        }

        using (Markers.iteratePackedHandleDict.Auto())
        {
            var span = packedHandleDict.Values;
            foreach (ref var entity in span)
            {
                Vector3 dist = entity.pos - camPos;
                if (dist.sqrMagnitude <= MaxCullDist)
                {
                    data += entity.entityId;
                }
            }
        }

        {
            // The copy buffers are reallocated only when arrayCopyItemCount changes, so steady
            // frames time the copy alone.
            if (
                arrayCopySource == null ||
                arrayCopySource.Length != arrayCopyItemCount
            )
            {
                arrayCopySource = new StructEntity[arrayCopyItemCount];
                arrayCopyDest = new StructEntity[arrayCopyItemCount];
            }

            using (Markers.arrayCopy.Auto())
            {
                {
                    // Copies exactly arrayCopyItemCount elements, which both buffers match after
                    // the check above; a count of zero copies nothing.
                    Array.Copy(arrayCopySource, arrayCopyDest, arrayCopyItemCount);
                }
            }
        }

        Plane[] planes = GeometryUtility.CalculateFrustumPlanes(cam);

        using (Markers.cullingPlaneArray.Auto())
        {
            // Each entity is tested against all six planes, and its id is added once per plane
            // where its signed distance reaches its radius, so up to six times per entity.
            foreach (StructEntity entity in structEntityArray)
            {
                foreach (Plane plane in planes)
                {
                    if (plane.GetDistanceToPoint(entity.pos) >= entity.radius)
                    {
                        data += entity.entityId;
                    }
                }
            }
        }

        using (Markers.cullingSinglePlane.Auto())
        {
            Plane plane = planes[0];
            foreach (StructEntity entity in structEntityArray)
            {
                if (plane.GetDistanceToPoint(entity.pos) >= entity.radius)
                {
                    data += entity.entityId;
                }
            }
        }

        using (Markers.cullingZeroPlanes.Auto())
        {
            foreach (StructEntity entity in structEntityArray)
            {
                bool isVisible = true;
                // Only the first cullingPlaneCount planes are checked, and the loop stops at the
                // first one that reaches the radius. With a count of zero every entity counts as
                // visible; a count above six throws IndexOutOfRangeException.
                for (int planeIdx = 0; planeIdx < cullingPlaneCount; planeIdx++)
                {
                    Plane plane = planes[planeIdx];
                    if (plane.GetDistanceToPoint(entity.pos) >= entity.radius)
                    {
                        isVisible = false;
                        break;
                    }
                }

                if (isVisible)
                {
                    data += entity.entityId;
                }
            }
        }

        // A new grid is built every frame, so each add pass starts empty and the previous grid is
        // left for collection.
        visibilityGrid_addItems = new VisGrid<StructEntity>(5);
        using (Markers.addItemsToVisibilityGrid.Auto())
        {
            for (int i = 0; i < entityCount; i++)
            {
                ulong entityId = (ulong)i;
                // Every entity is added at position zero.
                visibilityGrid_addItems.add(Vector3Int.zero, 5, entityId,
                    new StructEntity
                        { entityId = entityId, visState = VisGrid.VisState.Hidden, pos = Vector3.zero, radius = 5 });
            }
        }

        using (Markers.removeItemsFromVisibilityGrid.Auto())
        {
            for (int i = 0; i < entityCount; i++)
            {
                ulong entityId = (ulong)i;
                // Removes the same ids that were added just above, so this pass depends on the add
                // pass having run first in the same frame.
                visibilityGrid_addItems.Remove(entityId);
            }
        }

        using (Markers.swap.Auto())
        {
            for (int i = entityCount - 1; i >= 0; i--)
            {
                // Pairs index i with a partner offset by half the count; e.g. with entityCount 4,
                // i = 3, 2, 1, 0 gives j = 2, 3, 0, 1, so each pair is swapped twice.
                int j = (entityCount - i - 1 + entityCount / 2) % entityCount;
                StructEntity temp = structEntityArray[i];
                structEntityArray[i] = structEntityArray[j];
                structEntityArray[j] = temp;
            }
        }

        using (Markers.randomSwap.Auto())
        {
            // Takes a snapshot first so that every value scattered below comes from the pre-pass
            // order, not from a slot that was already overwritten.
            for (int i = 0; i < entityCount; i++)
            {
                swapTemp[i] = structEntityArray[i];
            }

            for (int i = 0; i < entityCount; i++)
            {
                // When targets repeat, the highest i written to a slot wins, and slots that no
                // index targets keep their previous entity.
                structEntityArray[swapTargetIndices[i]] = swapTemp[i];
            }
        }
    }
    
    #region variables

    private StructEntity[] structEntityArray;
    private ClassEntity[] classEntityArray;

    private VisGrid<StructEntity> visGrid;
    private VisGrid<StructEntity> visibilityGrid_addItems;
    private PackedHandleDict<ulong, StructEntity> packedHandleDict;

    private Chunk[] chunks;

    /// <summary>
    /// These are the sizing inputs for the rebuild; entityCount, chunkCount and entitiesPerRow must
    /// all be nonzero for it to complete.
    /// </summary>
    private int entityCount;
    private int chunkCount;
    private int spaceBetweenEntitiesX;
    private int spaceBetweenEntitiesZ;
    private int entitiesPerRow;

    private int arrayCopyItemCount;

    private int visGridIteratedEntityCount;
    /// <summary>
    /// Running sum that every pass writes to, giving each loop an observable result.
    /// </summary>
    private ulong data = 0;
    private Vector3Int minPos;
    private Vector3Int maxPos;

    private StructEntity[] arrayCopySource;
    private StructEntity[] arrayCopyDest;

    private StructEntity[] swapTemp;
    private int[] swapTargetIndices;

    /// <summary>
    /// Number of frustum planes the zero-plane pass checks, from 0 to 6.
    /// </summary>
    private int cullingPlaneCount;

    private class Chunk
    {
        public Vector3 pos;
        public List<ClassEntity> classEntities = new List<ClassEntity>();
        public List<StructEntity> structEntities = new List<StructEntity>();
    }

    /// <summary>
    /// Markers show under their string names, so iteratePackedHandleDict appears as
    /// packedHandleDict.
    /// </summary>
    private class Markers
    {
        public static readonly ProfilerMarker iterateStructArray = new ProfilerMarker("iterateStructArray");
        public static readonly ProfilerMarker switchOnVisState = new ProfilerMarker("switchOnVisState");
        public static readonly ProfilerMarker iterateClassArray = new ProfilerMarker("iterateClassArray");
        public static readonly ProfilerMarker iterateChunkClassEntities = new ProfilerMarker("iterateChunkClassEntities");
        public static readonly ProfilerMarker iterateChunkStructEntities = new ProfilerMarker("iterateChunkStructEntities");

        public static readonly ProfilerMarker iterateVisibilityGrid = new ProfilerMarker("iterateVisibilityGrid");
        public static readonly ProfilerMarker iteratePackedHandleDict = new ProfilerMarker("packedHandleDict");

        public static readonly ProfilerMarker arrayCopy = new ProfilerMarker("arrayCopy");

        public static readonly ProfilerMarker cullingPlaneArray = new ProfilerMarker("cullingPlaneArray");
        public static readonly ProfilerMarker cullingSinglePlane = new ProfilerMarker("cullingSinglePlane");
        public static readonly ProfilerMarker cullingZeroPlanes = new ProfilerMarker("cullingZeroPlanes");

        public static readonly ProfilerMarker addItemsToVisibilityGrid = new ProfilerMarker("addItemsToVisibilityGrid");
        public static readonly ProfilerMarker removeItemsFromVisibilityGrid = new ProfilerMarker("removeItemsFromVisibilityGrid");

        public static readonly ProfilerMarker swap = new ProfilerMarker("swap");
        public static readonly ProfilerMarker randomSwap = new ProfilerMarker("randomSwap");

        public static readonly ProfilerMarker updateVisibility = new ProfilerMarker("updateVisibility");
    }
    #endregion
}
