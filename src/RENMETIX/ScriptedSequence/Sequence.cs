/*
 * Plays a timeline of nodes. Each lateUpdate advances the playback time, starts pending nodes
 * whose start time has passed, then updates active nodes and stops those past their stop time or
 * reporting completion. It returns true once no node is pending or active. Pending and active
 * lists are double-buffered with tempNodes, which is swapped in and cleared each pass.
 */
using System.Collections.Generic;

namespace RENMETIX.ScriptedSequence
{
	public sealed class Sequence
	{
		private float playbackTime;

		private float playbackSpeed;

		private List<SequenceNode> tempNodes;

		private List<SequenceNode> nodes;

		private List<SequenceNode> activeNodes;

		private SystemManager systemManager;

		public void onStop()
		{
			foreach (SequenceNode node in activeNodes)
			{
				node.onStop();
			}
		}

		public bool lateUpdate(float dt)
		{
			// Playback speed scales time; for example, speed 2 with dt 0.016 advances playbackTime
			// by 0.032, and nodes also receive the scaled dt.
			dt *= playbackSpeed;
			playbackTime += dt;

			foreach (SequenceNode node in nodes)
			{
				if (node.getStartTime() <= playbackTime)
				{
					node.onStart();
					activeNodes.Add(node);
				}
				else
				{
					tempNodes.Add(node);
				}
			}

			// After the swap, nodes holds only the nodes not yet started.
			var temp = tempNodes;
			tempNodes = nodes;
			nodes = temp;

			tempNodes.Clear();
			
			// Nodes started above are already in activeNodes, so they get their first lateUpdate,
			// or are stopped, in the same call.
			foreach (SequenceNode node in activeNodes)
			{
				if (node.getStopTime() <= playbackTime)
				{
					node.onStop();
				}
				else if (node.lateUpdate(dt))
				{
					node.onStop();
				}
				else
				{
					tempNodes.Add(node);
				}
			}

			temp = tempNodes;
			tempNodes = activeNodes;
			activeNodes = temp;

			tempNodes.Clear();
			
			return nodes.Count == 0 && activeNodes.Count == 0;
		}

		public void stop()
		{
			// Goes through the playback system, which throws if this sequence is not active and
			// otherwise calls onStop.
			systemManager.Get<SequencePlaybackSystem>().stopSequence(this);
		}
	}
}
