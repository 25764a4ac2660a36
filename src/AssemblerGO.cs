/*
 * After the base producer updates, plays the wheel animation while polled currentState is 0 and
 * stops it otherwise.
 */
using UnityEngine;

public class AssemblerGO : ProducerGO
{
	public Animation animation_wheels;

	protected override void machineUpdates()
	{
		base.machineUpdates();
		// Acts only when the playing state disagrees, so Play is not restarted on every poll.
		if (animation_wheels.isPlaying != (queryData.currentState == 0))
		{
			if (queryData.currentState == 0)
			{
				animation_wheels.Play();
			}
			else
			{
				animation_wheels.Stop();
			}
		}
	}
}
