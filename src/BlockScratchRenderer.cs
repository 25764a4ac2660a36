using UnityEngine;

/// <summary>
/// The cracks drawn over a block while it is being mined: the crack progress runs from 0 to 1 over
/// the block's mining time and is handed to the renderer's material.
/// </summary>
public class BlockScratchRenderer : MonoBehaviour
{
    private static readonly int PROGRESS_ID = Shader.PropertyToID("_Progress");

    public Renderer scratchRenderer;

    private float miningTimeInSec;
    private float elapsedSec;
    private MaterialPropertyBlock propertyBlock;

    public TerrainBlockType terrainBlockType { get; private set; }

    public float progress => miningTimeInSec > 0 ? Mathf.Clamp01(elapsedSec / miningTimeInSec) : 1f;

    public void init(float miningTimeInSec, TerrainBlockType tbt)
    {
        this.miningTimeInSec = miningTimeInSec;
        terrainBlockType = tbt;
        elapsedSec = 0;
        propertyBlock = new MaterialPropertyBlock();
        applyProgress();
    }

    private void Update()
    {
        elapsedSec += Time.deltaTime;
        applyProgress();
    }

    private void applyProgress()
    {
        if (scratchRenderer == null)
        {
            return;
        }
        propertyBlock.SetFloat(PROGRESS_ID, progress);
        scratchRenderer.SetPropertyBlock(propertyBlock);
    }

    public void destroyBlockScratchRenderer()
    {
        BlockScratchRenderManager.getAllBlockScratchRenderer().Remove(this);
        Destroy(gameObject);
    }
}
