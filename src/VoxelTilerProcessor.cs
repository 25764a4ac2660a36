/*
 * Loads voxel tiler textures into a texture array in two stages. The constructor loads a
 * placeholder and an int mapping, then starts one asynchronous load per distinct texture id.
 * reserveSpaceInTextureArray must be called next: it gives each id a slot filled with the
 * placeholder and builds the per-entry slot mapping. Once every load is done, LateUpdate copies
 * the real textures over the placeholders, unloads the sources and then does nothing further.
 */
using RENMETIX;
using MessagePack;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public sealed class VoxelTilerProcessor : AssetProcessor {
    private int[] textureIds;
    private int[] nativeTextureMapping;
    private Texture2D placeholderTexture;
    private TextureArrayBuilder textureArrayBuilder;
    private Dictionary<int, int> textureIdToArraySlot = new Dictionary<int, int>();

    private Dictionary<int, ResourceRequest> idToResourceRequest = new Dictionary<int, ResourceRequest>();

    public VoxelTilerProcessor(string path) {
        string placeholderTexturePath = Path.Combine(path, "loadingplaceholder");
        placeholderTexture = Resources.Load<Texture2D>(placeholderTexturePath);

        if (placeholderTexture == null) {
            throw new System.Exception("Could not find voxel tiler placeholder: " + placeholderTexturePath + ")");
        }

        // Get texture mapping
        string textureMappingPath = Path.Combine(path, "textureMapping");
        TextAsset mappingBinary = Resources.Load<TextAsset>(textureMappingPath);
        // Entries may repeat; each position keeps its own id, while the loads below are
        // deduplicated.
        textureIds = mappingBinary.GetData<int>().ToArray();

        // Start loading voxel tiler textures
        for (int i = 0; i < textureIds.Length; i++) {
            int textureId = textureIds[i];

            if (!idToResourceRequest.ContainsKey(textureId)) {
                string texturePath = Path.Combine(path, "VoxelTilerTex" + textureId);
                idToResourceRequest[textureId] = Resources.LoadAsync<Texture2D>(texturePath);
            }
        }
    }

    public void reserveSpaceInTextureArray(TextureArrayBuilder textureArrayBuilder) {
        // Allocate indices for each destination, and obtain a remapping array.
        foreach (KeyValuePair<int, ResourceRequest> entry in idToResourceRequest) {
            // One slot per distinct id, holding the placeholder until LateUpdate copies the real
            // texture in.
            textureIdToArraySlot[entry.Key] = textureArrayBuilder.addTexture(placeholderTexture, true);
        }

        // Maps each mapping entry to its slot; ids [7, 7, 3] give two slots and a result whose
        // first two entries are equal.
        nativeTextureMapping = new int[textureIds.Length];
        for (int i = 0; i < textureIds.Length; i++) {
            nativeTextureMapping[i] = textureIdToArraySlot[textureIds[i]];
        }

        this.textureArrayBuilder = textureArrayBuilder;
    }

    /// <summary>
    /// Waits for reserveSpaceInTextureArray and for all loads; a single unfinished request
    /// postpones everything to a later frame.
    /// </summary>
    public override void LateUpdate() {
        if (textureArrayBuilder == null) {
            return;
        }

        if (idToResourceRequest == null) {
            return;
        }

        foreach (KeyValuePair<int, ResourceRequest> entry in idToResourceRequest) {
            if (!entry.Value.isDone) {
                return;
            }
        }

        foreach (KeyValuePair<int, ResourceRequest> entry in idToResourceRequest) {
            textureArrayBuilder.copyTextureIntoSlot(
                entry.Value.asset as Texture2D,
                textureIdToArraySlot[entry.Key]
            );
            Resources.UnloadAsset(entry.Value.asset);
        }

        Resources.UnloadAsset(placeholderTexture);

        // Null marks completion, so later calls return at the check above.
        idToResourceRequest = null;

        // Release any memory-leaking native texture arrays that were held over from last generation
        ResourceDB.releaseTextureArraySourceTextures();
    }

    /// <summary>
    /// Null until reserveSpaceInTextureArray has run.
    /// </summary>
    public int[] getNativeTextureMapping() {
        return nativeTextureMapping;
    }
}
