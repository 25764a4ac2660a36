/*
 * Base timeline node with start and stop times; subclasses override onStart, onStop and
 * lateUpdate, returning true from lateUpdate to finish early.
 */
namespace RENMETIX.ScriptedSequence
{
	public class SequenceNode
	{
		private float startTime;

		private float stopTime;

		public virtual void onStart() { }

		public virtual void onStop() { }

		public virtual bool lateUpdate(float dt)
		{
			return false;
		}

		public float getStartTime()
		{
			return startTime;
		}

		public float getStopTime()
		{
			return stopTime;
		}
	}
}
