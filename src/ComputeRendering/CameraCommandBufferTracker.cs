/*
 * Attaches command buffers to one camera and records each with its camera event, so
 * removeAllCommandBuffers can later detach exactly those buffers and leave others on the camera
 * alone.
 */
namespace ComputeRendering
{
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.Rendering;

    public sealed class CameraCommandBufferTracker
    {
        private List<CommandBufferEntry> commandBuffers = new List<CommandBufferEntry>();

        public CameraCommandBufferTracker(Camera camera)
        {
            this.camera = camera;
        }

        public void addCommandBuffer(CameraEvent cameraEvent, CommandBuffer commandBuffer)
        {
            this.camera.AddCommandBuffer(cameraEvent, commandBuffer);
            this.commandBuffers.Add(new CommandBufferEntry(commandBuffer, cameraEvent));
        }

        public void removeAllCommandBuffers()
        {
            // Unity's null check is also true for a destroyed camera; removal is then skipped, but
            // the list is still cleared.
            if (this.camera != null)
            {
                foreach (CommandBufferEntry entry in this.commandBuffers)
                {
                    this.camera.RemoveCommandBuffer(entry.cameraEvent, entry.commandBuffer);
                }
            }
            this.commandBuffers.Clear();
        }

        public Camera camera { get; private set; }

        /// <summary>
        /// Removal needs both the buffer and the event it was added under.
        /// </summary>
        private struct CommandBufferEntry
        {
            public CommandBuffer commandBuffer;
            public CameraEvent cameraEvent;
            public CommandBufferEntry(CommandBuffer commandBuffer, CameraEvent cameraEvent)
            {
                this.commandBuffer = commandBuffer;
                this.cameraEvent = cameraEvent;
            }
        }
    }
}
