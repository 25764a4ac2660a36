/*
 * Builds the per-material texture table for voxel terrain and the shared tuning constants, and
 * hands both to the chunk shaders. Callers fill the table with registerMaterialSettings, one call
 * per material index, and then call finalizeMaterialSettings. That call uploads the whole table to
 * a GPU constant buffer, binds it to the given property block and to the reflection proxy
 * material, and then refreshes the tuning constants. Those constants come from the
 * ChunkMaterialTuning asset loaded when the system is added, plus the trim mask texture and UV
 * sizes read from ChunkTrimSystem.
 */
using RENMETIX;
using UnityEngine;
using Unity.Collections.LowLevel.Unsafe;

public sealed class ChunkMaterialSettingsSystem : SystemManager.System
{
    /// <summary>
    /// Property IDs are resolved once at class load, so the binding calls below reuse the integer
    /// instead of the string.
    /// </summary>
    public static int TRIPLANAR_SETTINGS_ID = Shader.PropertyToID("_TriplanarSettings");
    public static int MATERIAL_SETTINGS_ID = Shader.PropertyToID("materialSettings");
    public static int TRIM_MASK_MAP_ID = Shader.PropertyToID("_trimMaskMap");


    // Stores each voxel material's "surface material" - the texture indices used for each side of a chunk voxel.
    //	x = top texture index, y = side texture index, z = bottom texture index, w = blend smoothness
    // Next is microsurface texture indices for each side of a chunk voxel.
    Vector4[] materialSettings = new Vector4[256 * 3];	


    /// <summary>
    /// Holds one MaterialData value, rewritten on each updateTuneableParameters call and bound to
    /// the property block under the name materialData.
    /// </summary>
    ShaderConstantBuffer<MaterialData> materialDataBuffer;

    ChunkMaterialTuning tuning;

    ComputeBuffer materialSettingsBuffer;

    struct MaterialData
    {	
        public Vector4 _TriplanarSettings;
        public Vector4 _HeightSettings;
        public Vector4 _NoiseSettings;
        public Vector4 _MicroVerticalNoiseSettings;
        public Vector4 _MacroVerticalNoiseSettings;
        public Vector4 _TrimMaskParameters;
        public Vector4 _LodParameters;
    }


    public override void OnAddedToWorld()
    {
        tuning = Resources.Load<ChunkMaterialTuning>("ChunkMaterialTuning");
        materialDataBuffer = new ShaderConstantBuffer<MaterialData>("materialData");

        // Sized to the full table: 768 entries of 16 bytes each, so the range bound in
        // finalizeMaterialSettings is 12288 bytes.
        materialSettingsBuffer = new ComputeBuffer(materialSettings.Length, UnsafeUtility.SizeOf<Vector4>(), ComputeBufferType.Constant);
    }

    public override void OnRemovedFromWorld()
    {
        materialSettingsBuffer.Release();
        materialDataBuffer.Cleanup();
    }

    public void registerMaterialSettings(
        byte materialIdx,
        byte topTextureIdx,
        byte sideTextureIdx,
        byte bottomTextureIdx,
        bool usesTextureTiling,
        bool useLayerNoise,
        byte defaultMshTextureIdx,
        byte sideMshTextureIdx,
        byte sideEdgeMaskTextureIdx,
        byte sideEdgeMaskMshTextureIdx,
        byte bottomMshTextureIdx,
        float blendSmoothness
    ) {
        // Each flag is carried in the sign of a stored index: a true flag multiplies by -1, so a
        // side index of 5 with tiling becomes -5, while a false flag leaves it at 5.
        var textureTiling = usesTextureTiling ? -1.0f : 1.0f;
        var layerNoise = useLayerNoise ? -1.0f : 1.0f;
        // Each material owns three consecutive slots starting at materialIdx * 3; because the
        // index is a byte, the last material, 255, uses slots 765 to 767, the end of the array.
        materialSettings[materialIdx * 3] = new Vector4(topTextureIdx, sideTextureIdx * textureTiling, bottomTextureIdx * layerNoise, blendSmoothness);
        materialSettings[materialIdx * 3 + 1] = new Vector4(defaultMshTextureIdx, sideMshTextureIdx, 0.0f, bottomMshTextureIdx);
        materialSettings[materialIdx * 3 + 2] = new Vector4(sideEdgeMaskTextureIdx, sideEdgeMaskMshTextureIdx, 0.0f, 0.0f);//flat space for maybe future bottom mask etc..
    }

    public void finalizeMaterialSettings(MaterialPropertyBlock propertyBlock)
    {
        // SetData copies the array as it stands now, so a registerMaterialSettings call made
        // afterwards reaches the GPU only on the next finalize.
        materialSettingsBuffer.SetData(materialSettings);
        propertyBlock.SetConstantBuffer(MATERIAL_SETTINGS_ID, materialSettingsBuffer, 0, materialSettingsBuffer.count * materialSettingsBuffer.stride);
        ResourceDB.resourceLinker.material_txarray_terrain_ingame_reflection_proxy.SetConstantBuffer(MATERIAL_SETTINGS_ID, materialSettingsBuffer, 0, materialSettingsBuffer.count * materialSettingsBuffer.stride);

        updateTuneableParameters(propertyBlock);
    }

    void updateTuneableParameters(MaterialPropertyBlock propertyBlock)
    {
        // ChunkTrimSystem must already be in the world, because its texture and UV sizes are read
        // here on every update.
        var chunkTrimSystem = World.Systems.Get<ChunkTrimSystem>();
        propertyBlock.SetTexture(TRIM_MASK_MAP_ID, chunkTrimSystem.getTexture());

        var triplanarSettings = new Vector4(
            tuning.triplanarTiling,
            tuning.triplanarBlendOffset,
            tuning.triplanarBlendExponent,
            0
        );

        // The LOD vector stores the trim start distance and the reciprocal of the fade span; with
        // start 100 and end 300, its y is 1/200 = 0.005.
        materialDataBuffer.SetData(new MaterialData() {
            _TriplanarSettings = triplanarSettings,
            _HeightSettings = new Vector4(
                tuning.heightMinBlendRange,
                tuning.heightMaxBlendRange,
                tuning.heightScale,
                0
            ),
            _NoiseSettings = new Vector4(
                tuning.noiseTiling,
                tuning.noiseMin,
                tuning.noiseMax,
                0
            ),
            _MicroVerticalNoiseSettings = new Vector4(
                tuning.microVerticalNoiseAmplitude,
                tuning.microVerticalNoiseFrequency,
                tuning.microVerticalNoiseOffset,
                0
            ),
            _MacroVerticalNoiseSettings = new Vector4(
                tuning.macroVerticalNoiseAmplitude,
                tuning.macroVerticalNoiseFrequency,
                tuning.macroVerticalNoiseOffset,
                0
            ),
            _TrimMaskParameters = chunkTrimSystem.getTrimMaskParameters(),
            _LodParameters = new Vector4(
                tuning.trimStartLodDistance,
                1.0f / (tuning.trimEndLodDistance - tuning.trimStartLodDistance),
                0,
                0
            )
        });
        materialDataBuffer.BindToPropertyBlock(propertyBlock);

        // The reflection proxy material receives only the triplanar vector directly, next to the
        // material table bound to it in finalizeMaterialSettings.
        ResourceDB.resourceLinker.material_txarray_terrain_ingame_reflection_proxy.SetVector(TRIPLANAR_SETTINGS_ID, triplanarSettings);
    }

    public override void DrawEditor(EditorGUI gui)
    {
        gui.Object(tuning);
    }
}
