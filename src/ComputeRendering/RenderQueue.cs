/*
 * Pairs a render queue number with its own shadow command buffer, named from that number. Clear
 * empties the buffer for reuse.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace ComputeRendering
{
    public sealed class RenderQueue
    {
        public RenderQueue(int renderQueueNum)
        {
            RenderQueueNum = renderQueueNum;
            ShadowCommandBuffer = new CommandBuffer();
            ShadowCommandBuffer.name = string.Format("ShadowCommandBuffer{0}", renderQueueNum);
        }

        public int RenderQueueNum { get; private set; }
        public CommandBuffer ShadowCommandBuffer { get; private set; }

        public void Clear()
        {
            ShadowCommandBuffer.Clear();
        }
    }
}
