/*
 * Plays the drilling sound, animation and particles of the rail miner from a single drilling flag.
 * The audio fader is updated on every call, while the animation and particles change only when the
 * flag flips.
 */
using UnityEngine;


public class OreVeinRailMinerGO : MonoBehaviour
{
	public Animation animator_drill;
	public AudioSource audioSource_drilling;
	public ParticleSystem ps_drilling;
	private AudioSourceFader asf_drilling;
	private bool _cache_railMinerDrillAnimation;

	void Awake()
	{
		// The fader is created in Awake, so machineUpdate relies on Awake having already run.
		asf_drilling = new AudioSourceFader(audioSource_drilling, 1f, 1f);
	}

	public void machineUpdate(bool isDrilling)
	{
		if (GameRoot.ExitToMainMenuCalled)
		{
			return;
		}

		// Handle drilling audio
		asf_drilling.renderUpdate(isDrilling, true);

		// Handle drilling animation / particle system at once.
		setRailMinerAnimation(isDrilling);
	}

	public void setRailMinerAnimation(bool newState)
	{
		// The cached state stops the animation and particles from restarting on every poll while
		// drilling continues.
		if (newState == this._cache_railMinerDrillAnimation)
		{
			// Already in desired state
			return;
		}

		if (newState)
		{
			animator_drill.Play();
			ps_drilling.Play(false);
		}
		else
		{
			animator_drill.Stop();
			// StopEmitting ends new emission but lets particles already emitted finish.
			ps_drilling.Stop(false, ParticleSystemStopBehavior.StopEmitting);
		}
		this._cache_railMinerDrillAnimation = newState;
	}
}
