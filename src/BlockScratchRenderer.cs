using UnityEngine;

/// <summary>
/// The cracks drawn over a block while it is being mined.
/// </summary>
public class BlockScratchRenderer : MonoBehaviour
{
    public void init(float miningTimeInSec, TerrainBlockType tbt)
    {
    }

    public void destroyBlockScratchRenderer()
    {
        BlockScratchRenderManager.getAllBlockScratchRenderer().Remove(this);
        Destroy(gameObject);
    }
}
