/*
 * Creates scratch renderer objects from a prefab, parents each under a shared container,
 * initializes it with a mining time and block type, and records it in a list on the instance that
 * Awake stored, so the static methods fail with a null reference until Awake has run.
 */
using System.Collections.Generic;
using UnityEngine;

public class BlockScratchRenderManager : MonoBehaviour
{
    private static BlockScratchRenderManager singleton;
    private List<BlockScratchRenderer> list_blockScratchRenderer = new List<BlockScratchRenderer>();

    private void Awake()
    {
        BlockScratchRenderManager.singleton = this;
    }

    public static BlockScratchRenderer initBlockScratchRendererAtPosition(
        Vector3 position,
        float miningTimeInSec,
        TerrainBlockType tbt)
    {
        BlockScratchRenderer component = Object.Instantiate<GameObject>(ResourceDB.blockScratchRenderer, position, Quaternion.identity).GetComponent<BlockScratchRenderer>();
        component.transform.SetParent(GameRoot.getBlockScratchRendererContainer().transform);
        component.init(miningTimeInSec, tbt);
        BlockScratchRenderManager.singleton.list_blockScratchRenderer.Add(component);
        return component;
    }

    public static List<BlockScratchRenderer> getAllBlockScratchRenderer()
    {
        // Returns the live list itself, not a copy, so callers see later additions.
        return BlockScratchRenderManager.singleton.list_blockScratchRenderer;
    }
}
