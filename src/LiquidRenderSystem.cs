/*
 * Keeps one Unity mesh per liquid chunk and draws the visible ones. Each processMeshes call
 * collects finished meshes from LiquidMeshingSystem. For a new chunk id it takes a pooled
 * LiquidRenderChunk and a visibility batch entry, and it applies a mesh only if that mesh was
 * queued later than the one already shown. Sliding-window and liquid-modification events queue
 * chunks for meshing, and window removals free their render chunks. render runs after the
 * visibility batches update: it fills per-frame shader constants, picks the surface or underwater
 * material and draws each visible chunk. Material and per-liquid colour constants are uploaded
 * when loading completes.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using RENMETIX;
using C3.Profiling;
using Unity.Collections.LowLevel.Unsafe;
using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// Owns a Mesh that is reused across updates; visibilityBatchHandle is -1 while the chunk has no
/// batch entry.
/// </summary>
public sealed class LiquidRenderChunk
{
  public ulong chunkId;
  public int visibilityBatchHandle = -1;

  private Mesh mesh;
  private bool requiresPrepass;
  
  /// <summary>
  /// Tick of the queued chunk whose mesh is currently shown; older results are discarded by
  /// comparing against it.
  /// </summary>
  public int lastUpdateTick;

  List<LiquidEffectLocator> effectLocators = new List<LiquidEffectLocator>();
  List<GameObject> effects = new List<GameObject>();

  private static class Markers
  {
    public static readonly ProfilerMarker render = new ProfilerMarker("render");
    public static readonly ProfilerMarker updateMesh = new ProfilerMarker("updateMesh");
    public static readonly ProfilerMarker destroyEffects = new ProfilerMarker("destroyEffects");
    public static readonly ProfilerMarker createEffects = new ProfilerMarker("createEffects");
  }

  public LiquidRenderChunk()
  {
    mesh = new Mesh();
    mesh.name = "LiquidMesh";
  }

  /// <summary>
  /// Empty meshes are skipped. Under water, or when the mesh asked for it, the prepass material
  /// draws first, then the main material with the given transform as probe anchor.
  /// </summary>
  public void render(Material prepassMaterial, Material material, Transform probeAnchor, bool isUnderWater)
  {
    if(mesh.vertexCount > 0)
    {
      if(isUnderWater || requiresPrepass)
      {
        Graphics.DrawMesh(mesh, Matrix4x4.identity, prepassMaterial, 0, null, 0, null, ShadowCastingMode.Off, false);
      }
      Graphics.DrawMesh(mesh, Vector3.zero, Quaternion.identity, material, 0, null, 0, null, ShadowCastingMode.Off, true, probeAnchor, false);
    }
  }


  /// <summary>
  /// Replaces the mesh contents with the finished chunk's writable data. The apply call disposes
  /// that data, so it must not be used afterwards. Bounds are set from the finished chunk after
  /// applying.
  /// </summary>
  public void updateMesh(FinishedLiquidChunk finishedChunk, Mesh[] meshArray)
  {
    using (LiquidRenderChunk.Markers.updateMesh.Auto())
    {
      mesh.Clear();
      meshArray[0] = mesh;
      Mesh.ApplyAndDisposeWritableMeshData(finishedChunk.meshDataArray, mesh);
      mesh.bounds = finishedChunk.bounds;
      requiresPrepass = finishedChunk.requiresPrepass;
    }
  }

  public void drawEditor(EditorGUI gui)
  {
    gui.Object("Mesh:", mesh);
  }
}

public class LiquidRenderSystem : SystemManager.System
{
  /// <summary>
  /// Render chunks keyed by chunk id; an id gets an entry only once it has produced a finished
  /// mesh.
  /// </summary>
  Dictionary<ulong, LiquidRenderChunk> liquidRenderChunks = new Dictionary<ulong, LiquidRenderChunk>();
  /// <summary>
  /// Scratch list reused by each processMeshes call to receive finished chunks.
  /// </summary>
  List<FinishedLiquidChunk> finishedChunks = new List<FinishedLiquidChunk>();

  SimpleObjectPool<LiquidRenderChunk> freeRenderChunks = new SimpleObjectPool<LiquidRenderChunk>(() => new LiquidRenderChunk());
  private Mesh[] meshArray = new Mesh[1];

  /// <summary>
  /// Set by the editor button. The next processMeshes call requeues every render chunk and clears
  /// the flag.
  /// </summary>
  private bool forceRebuildAllMeshes = false;

  private VisibilityBatch<LiquidRenderChunk> visibilityBatch;

  private LiquidTuning tuning;

  private ShaderConstantBuffer<MaterialData> materialDataBuffer = new ShaderConstantBuffer<MaterialData>("materialData");
  private ShaderConstantBuffer<PerFrameData> perFrameDataBuffer = new ShaderConstantBuffer<PerFrameData>("perFrameData");

  private struct MaterialData
  {
    public Vector4 _UVParams; //x = uvScale, y = detailScale
    public Vector4 _SpecParams; //x = gloss, y = metallic, z = normalStrength
    public Vector4 _SpeedParams; //x = scrollSpeed, y = flowSpeed
    public Vector4 _FoamParams; //x = foamWidth, y = noise scale
    public Vector4 _SSRParams; //x = maxSampleCount, y = sampleStep, z = intensity, w = blend noise
    public Vector4 _WaterfallParams; //x = noise scale, y = texture tiling, z = flow speed
    public Vector4 _WaterfallFoamParams; //x = texture tiling, y = texture scale, z = texture flow speed
    public Vector4 _DepthParams; //x * position.y scale, y = ^power
  };

  /// <summary>
  /// Per-frame constants: two crossfading flow phases plus the underwater flag, with
  /// tuning.depthMask in _MiscParams.y.
  /// </summary>
  private struct PerFrameData
  {
    public Vector4 _FlowPhaseParams; // x = phaseTime0, y = phaseOpacity0, z = phaseTime1, w = phaseOpacity1
    public Vector4 _MiscParams; // x = isUnderWater
  };

  bool enableRendering = false;
  float phaseTime0;
  float phaseOpacity0;
  float phaseTime1;
  float phaseOpacity1;
  bool isUnderwater;
  /// <summary>
  /// perLiquidData holds three Vector4 values per liquid index: shallow colour, deep colour and
  /// foam colour.
  /// </summary>
  public static int PER_LIQUID_DATA_ID = Shader.PropertyToID("perLiquidData");
  public static int CULL_ID = Shader.PropertyToID("_Cull");
  Material underwaterMaterial;

  LiquidMeshingSystem meshingSystem;

  public override void OnAddedToWorld()
  {
    tuning = Resources.Load<LiquidTuning>("LiquidTuning");
    // A copy of the surface material with front-face culling, used when the camera is under the
    // liquid.
    underwaterMaterial = UnityEngine.Object.Instantiate(tuning.material);
    underwaterMaterial.SetFloat(CULL_ID, (int)CullMode.Front);

    meshingSystem = World.Systems.Get<LiquidMeshingSystem>();
    // 768 Vector4 entries at three per liquid allow liquid indices 0 to 255.
    perLiquidBuffer = new ComputeBuffer(768, UnsafeUtility.SizeOf<Vector4>(), ComputeBufferType.Constant);
    perLiquidData = new Vector4[768];

    visibilityBatch = new VisibilityBatch<LiquidRenderChunk>("LiquidChunks", World.Systems.Get<VisibilityBatchSystem>());
  }

  public override void OnRemovedFromWorld()
  {
      perLiquidBuffer.Release();
      perFrameDataBuffer.Cleanup();
      materialDataBuffer.Cleanup();
  }

  [EventHandler]
  void handle(OnCameraIsUnderwaterChanged evt)
  {
    isUnderwater = evt.isUnderwater;
  }

  [EventHandler]
  void handle(OnSlidingWindowChanged evt)
  {
    // A removed chunk releases its batch entry and goes back to the pool; a later finished mesh
    // for the same id creates a fresh render chunk.
    foreach (var chunkId in evt.chunksRemoved)
    {
      if(liquidRenderChunks.TryGetValue(chunkId, out var renderChunk))
      {
        visibilityBatch.Free(renderChunk.visibilityBatchHandle);
        renderChunk.visibilityBatchHandle = -1;

        liquidRenderChunks.Remove(chunkId);
        freeRenderChunks.returnObject(renderChunk);
      }
    }

    //Don't create a render chunk the first frame, we haven't generated the liquid yet
    foreach (var chunkId in evt.chunksAdded)
    {
      queueChunkForMeshing(chunkId);
    }
  }

  [EventHandler]
  void handle(OnLiquidChunkModified evt)
  {
    queueChunkForMeshing(evt.chunkId);
  }

  private void queueChunkForMeshing(ulong chunkId)
  {
    // Chunks outside the sliding window are ignored, so meshing is never requested for them.
    if (!ChunkManager.getSlidingWindow().ContainsKey(chunkId)) return;

    meshingSystem.queueChunk(chunkId);
  }

  [EventHandler]
  void handle(OnGameLoadUpdate a)
  {
    processMeshes();
  }

  [EventHandler]
  void handle(OnGameLoadCompleted evt)
  {
    // Rendering stays off until this event, so render does nothing during loading.
    enableRendering = true;
    updateMaterialData();
  }

  [EventHandler]
  void handle(OnLateUpdate _)
  {
    processMeshes();
  }

  [EventHandler]
  void handle(OnVisibilityBatchesUpdated a)
  {
    render();
  }

  private void render()
  {
    if (!enableRendering) return;

    // The underwater copy culls front faces; the prepass material below switches the same way.
    var material = isUnderwater ? underwaterMaterial : tuning.material;

    // phaseTime0 accumulates across frames and is wrapped by updateLiquidPhase, while phaseTime1
    // is rebuilt each frame half a cycle ahead. As a result the two opacities always sum to 1, and
    // the shader can crossfade the flows. With flowPhaseLength 2 and phaseTime0 0.5, opacity0 is
    // 0.25; phaseTime1 is 2.5, so opacity1 is 1 - 0.5/2 = 0.75.
    phaseTime0 += Time.deltaTime;
    updateLiquidPhase(ref phaseTime0, ref phaseOpacity0, tuning.flowPhaseLength);

    phaseTime1 = phaseTime0 + tuning.flowPhaseLength;
    updateLiquidPhase(ref phaseTime1, ref phaseOpacity1, tuning.flowPhaseLength);

    using (Markers.updateShaderConstants.Auto())
    {
      perFrameDataBuffer.SetData(new PerFrameData
      {
        _FlowPhaseParams = new Vector4
        {
          x = phaseTime0,
          y = phaseOpacity0,
          z = phaseTime1,
          w = phaseOpacity1,
        },
        _MiscParams = new Vector4
        {
          x = isUnderwater ? 1.0f : 0.0f,
          y = tuning.depthMask
        }
      });

      materialDataBuffer.BindToMaterial(material);
      perFrameDataBuffer.BindToMaterial(material);

      // Binds the whole per-liquid buffer: count times stride bytes, that is 768 * 16.
      material.SetConstantBuffer(PER_LIQUID_DATA_ID, perLiquidBuffer, 0, perLiquidBuffer.count * perLiquidBuffer.stride);
    }

    var depthMaterial = isUnderwater ? tuning.underwaterPrepassMaterial : tuning.prepassMaterial;
    var coc = World.Systems.Get<CameraFrustumSystem>().getCamera().transform;

    debugNumChunksDrawn = 0;
    // Only items the visibility batch reports as visible are drawn, and the counter feeds the
    // editor display.
    var visibleItems = visibilityBatch.VisibleItems;
    for (int i = 0; i < visibleItems.Length; i++)
    {
      visibleItems[i].render(depthMaterial, material, coc, isUnderwater);
      debugNumChunksDrawn++;
    }
  }

  private void updateMaterialData()
  {
    materialDataBuffer.SetData(new MaterialData
    {
      _UVParams = new Vector4()
      {
        x = tuning.uvScale,
        y = tuning.detailScale,
        z = 0.0f,
        w = 0.0f,
      },
      _SpecParams = new Vector4()
      {
        x = tuning.glossiness,
        y = tuning.metallic,
        z = tuning.normalStrength,
      },
      _SpeedParams = new Vector4()
      {
        x = tuning.scrollSpeed,
        y = tuning.flowSpeed,
      },
      _FoamParams = new Vector4()
      {
        x = tuning.foamWidth,
        y = tuning.foamNoise,
      },
      _SSRParams = new Vector4()
      {
        x = tuning.ssrMaxSampleCount,
        y = tuning.ssrSampleStep,
        z = tuning.ssrIntensity,
        w = tuning.ssrNoise,
      },
      _WaterfallParams = new Vector4
      {
        x = tuning.waterfallNoiseScale,
        y = tuning.waterfallNoiseTiling,
        z = tuning.waterfallFlowSpeed,
      },
      _WaterfallFoamParams = new Vector4
      {
        x = tuning.waterfallFoamTiling,
        y = tuning.waterfallFoamScale,
        z = tuning.waterfallFoamSpeed,
      },
      _DepthParams = new Vector4
      {
        x = tuning.depthScale,
        y = tuning.depthPower,
        z = tuning.depthFoam,
        w = tuning.refractStrength,
      },
    });

    // Liquid index i maps to an asset id through the lookup table. Indices with no matching
    // template leave their three entries unchanged. For index 5 the colours go to entries 15, 16
    // and 17. Shallow and deep colours are converted to linear space, while foam colour is passed
    // as stored.
    var liquidIdxLookupTable = GameRoot.LiquidIdxLookupTable;
    var numberOfLiquidTemplates = liquidIdxLookupTable.highestExistingKey + 1;
    var liquidTemplates = AssetManager.getAllAssetsOfType<LiquidTemplate>();

    for (int id = 0; id < numberOfLiquidTemplates; id++)
    {
      var assetId = liquidIdxLookupTable.table[id];
      if (liquidTemplates.TryGetValue(assetId, out var liquid))
      {
        var shallowColor = liquid.shallowColor.linear;
        var deepColor = liquid.deepColor.linear;
        var foamColor = liquid.foamColor;

        perLiquidData[id * 3] = new Vector4(shallowColor.r, shallowColor.g, shallowColor.b, shallowColor.a);
        perLiquidData[id * 3 + 1] = new Vector4(deepColor.r, deepColor.g, deepColor.b, deepColor.a);
        perLiquidData[id * 3 + 2] = new Vector4(foamColor.r, foamColor.g, foamColor.b, foamColor.a);
      }
    }
    perLiquidBuffer.SetData(perLiquidData);
  }

  /// <summary>
  /// Runs on the load and late-update events, the same events that drive
  /// LiquidMeshingSystem.processMeshes.
  /// </summary>
  private void processMeshes()
  {      
    if(forceRebuildAllMeshes)
    {
      foreach(var renderChunk in liquidRenderChunks)
      {
        queueChunkForMeshing(renderChunk.Key);
      }
      forceRebuildAllMeshes = false;
    }

    finishedChunks.Clear();
    meshingSystem.getFinishedChunks(finishedChunks);

    foreach (var chunk in finishedChunks)
    {
      var newRenderChunk = false;
      // A new render chunk starts with lastUpdateTick one below the result's tick, so the check
      // below always applies its first mesh. Its culling radius is the bounds' half-diagonal times
      // 1.25.
      if (!liquidRenderChunks.TryGetValue(chunk.chunkId, out var renderChunk))
      {
        renderChunk = freeRenderChunks.getObject();
        renderChunk.chunkId = chunk.chunkId;
        renderChunk.lastUpdateTick = chunk.updateTick - 1; //force update by setting difference to 1 infront
        renderChunk.visibilityBatchHandle = visibilityBatch.Allocate(chunk.bounds.center, chunk.bounds.extents.magnitude * 1.25f, renderChunk);
        liquidRenderChunks[chunk.chunkId] = renderChunk;
        newRenderChunk = true;
      }

      // A result that is not newer than the shown mesh is dropped. For example, if a result queued
      // at tick 12 is applied first, a result from tick 10 that arrives later gives 10 - 12 = -2
      // and is disposed. Disposal is needed because nothing else frees that writable mesh data.
      if (chunk.updateTick - renderChunk.lastUpdateTick > 0)
      {
        renderChunk.updateMesh(chunk, meshArray);
        renderChunk.lastUpdateTick = chunk.updateTick;

        // New chunks already received their culling info from Allocate.
        if(!newRenderChunk)
          visibilityBatch.UpdateItemCullingInfo(renderChunk.visibilityBatchHandle, chunk.bounds.center, chunk.bounds.extents.magnitude);
      }
      else
      {
        chunk.meshDataArray.Dispose();
      }
    }
  }

  /// <summary>
  /// Triangle wave: phaseTime is wrapped into [0, 2 * phaseLength), and opacity rises from 0 to 1
  /// over the first phaseLength and falls back over the second. With phaseLength 2, time 5 wraps to
  /// 1 and gives opacity 0.5. A non-positive length leaves both values untouched.
  /// </summary>
  void updateLiquidPhase(ref float phaseTime, ref float phaseOpacity, float phaseLength)
  {
    if (phaseLength <= 0.0f) return;

    while (phaseTime >= phaseLength * 2.0f)
    {
      phaseTime -= phaseLength * 2.0f;
    }

    if (phaseTime <= phaseLength)
    {
      phaseOpacity = phaseTime / phaseLength;
    }
    else
    {
      phaseOpacity = 1.0f - (phaseTime - phaseLength) / phaseLength;
    }
  }

  /// <summary>
  /// Requeues the chunk for meshing only if it currently has a render chunk.
  /// </summary>
  public void setDebugCell(ulong chunkId, int terrainArrayIdx)
  {
    if(liquidRenderChunks.TryGetValue(chunkId, out var renderChunk))
    {
      queueChunkForMeshing(chunkId);
    }
  }

  public bool isRenderingEnabled()
  {
    return enableRendering;
  }

  public void setRenderingEnabled(bool isEnabled)
  {
    enableRendering = isEnabled;
  }

  int debugNumChunksDrawn;

  ComputeBuffer perLiquidBuffer;
  Vector4[] perLiquidData;


  private static class Markers
  {
    public static readonly ProfilerMarker updateShaderConstants = new ProfilerMarker("updateShaderConstants");
    public static readonly ProfilerMarker editorOnly = new ProfilerMarker("editorOnly");
  }

  /// <summary>
  /// Editor panel with a rendering toggle, the draw count, each render chunk's mesh, the debug
  /// chunk when it has a render chunk, and a button that requests a full rebuild.
  /// </summary>
  public override void DrawEditor(EditorGUI gui)
  {
    gui.Checkbox("Enable Rendering", ref enableRendering);

    gui.Text($"Number of Chunks Drawn: {debugNumChunksDrawn}");

    gui.TreeNode($"Render Chunks({liquidRenderChunks.Count}):",
      () =>
      {
        foreach (var chunk in liquidRenderChunks)
        {
          chunk.Value.drawEditor(gui);
        }
      });

    if(liquidRenderChunks.TryGetValue(LiquidSystem.debugChunkIdx, out var renderChunk))
    {
      using (gui.AutoHorizontal())
      {
        gui.Text("Selected Debug Chunk:");
        renderChunk.drawEditor(gui);
      }
    }

    if (gui.Button("Rebuild All Meshes"))
    {
      forceRebuildAllMeshes = true;
    }
  }
}
