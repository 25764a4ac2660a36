/*
 * Adds command buffers to one light while recording each light event and buffer, so that
 * removeAllCommandBuffers can later detach all of them in one call and empty the record.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace ComputeRendering
{
	public sealed class LightCommandBufferTracker
	{
		private struct CommandBufferEntry
		{
			public CommandBuffer commandBuffer;
			public LightEvent lightEvent;
		}

		private List<CommandBufferEntry> commandBuffers = new List<CommandBufferEntry>();
		public Light light { get; private set; }

		public LightCommandBufferTracker(Light light)
		{
			this.light = light;
		}

		public void addCommandBuffer(LightEvent lightEvent, CommandBuffer commandBuffer)
		{
			this.light.AddCommandBuffer(lightEvent, commandBuffer);
			this.commandBuffers.Add(new CommandBufferEntry
			{
				commandBuffer = commandBuffer,
				lightEvent = lightEvent,
			});
		}

		/// <summary>
		/// Only the event and buffer are recorded; removal later uses the two-argument
		/// RemoveCommandBuffer.
		/// </summary>
		public void addCommandBuffer(LightEvent lightEvent, CommandBuffer commandBuffer, ShadowMapPass shadowMapPass)
		{
			this.light.AddCommandBuffer(lightEvent, commandBuffer, shadowMapPass);
			this.commandBuffers.Add(new CommandBufferEntry
			{
				commandBuffer = commandBuffer,
				lightEvent = lightEvent,
			});
		}

		public void removeAllCommandBuffers()
		{
			// A destroyed light compares equal to null, in which case removal is skipped but the
			// record is still emptied.
			if (this.light != null)
			{
				foreach (var commandBufferEntry in this.commandBuffers)
				{
					this.light.RemoveCommandBuffer(commandBufferEntry.lightEvent, commandBufferEntry.commandBuffer);
				}
			}
			this.commandBuffers.Clear();
		}
	}
}
