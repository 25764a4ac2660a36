/*
 * Binds the terrain albedo and side-mask texture arrays to the MeshRenderer on the same object
 * through a property block, which is set up once in Start.
 */
using UnityEngine;

using Unity.Mathematics;


public class SimulatedRenderChunk : MonoBehaviour
    {
        MeshRenderer meshRenderer;
        MaterialPropertyBlock mpb_renderChunk;
		
		public Object menuTxArrayAlbedoOverride;
        
        void Awake(){
            meshRenderer = GetComponent<MeshRenderer>();
        }

        void Start()
        {
            mpb_renderChunk = new MaterialPropertyBlock();

            // An override that is set is cast to Texture2DArray, which throws if it holds any
            // other object type.
            Texture2DArray tx_albedo = menuTxArrayAlbedoOverride != null ? (Texture2DArray)menuTxArrayAlbedoOverride : ResourceDB.getTxArrayAlbedo().getTextureArray();
            
            mpb_renderChunk.SetTexture("_txA_albedo", tx_albedo);
            mpb_renderChunk.SetTexture("_txA_sideMask", ResourceDB.getTxArrayEdgeMask().getTextureArray());

            meshRenderer.SetPropertyBlock(mpb_renderChunk);
        }
    }
