/*
 * Advances every active sequence by Unity's deltaTime on each late update and stops the ones that
 * report they have finished. Stopping goes through Sequence.stop back into stopSequence, which
 * removes the sequence from activeSequences and calls its onStop.
 */
using System;
using System.Collections.Generic;

namespace RENMETIX.ScriptedSequence
{
	public sealed class SequencePlaybackSystem : SystemManager.System
	{
		private List<Sequence> sequencesToStop = new List<Sequence>();

		private List<Sequence> tempSequences = new List<Sequence>();

		private List<Sequence> activeSequences = new List<Sequence>();

		public void stopSequence(Sequence sequence)
		{
			// Stopping a sequence that is not in the active list, for example stopping it twice,
			// throws.
			if (!activeSequences.Remove(sequence))
				throw new Exception("Sequence has not been started.");

			sequence.onStop();
		}

		[EventHandler]
		private void handle(OnLateUpdate a)
		{
			sequencesToStop.Clear();

			float dt = UnityEngine.Time.deltaTime;
			foreach (Sequence activeSequence in activeSequences)
			{
				if (!activeSequence.lateUpdate(dt))
				{
					tempSequences.Add(activeSequence);
				}
				else
				{
					sequencesToStop.Add(activeSequence);
				}
			}

			// Stops run before the swap below, while activeSequences is still the list that holds
			// the finished sequences; swapping first would make Remove fail and throw.
			foreach (Sequence sequence in sequencesToStop)
			{
				sequence.stop();
			}

			// The continuing sequences become the active list, and the old list is cleared for
			// reuse.
			var temp = tempSequences;
			tempSequences = activeSequences;
			activeSequences = temp;

			tempSequences.Clear();
		}
	}
}
