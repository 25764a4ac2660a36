/*
 * Animates a boiler from native polling data. The boiler is active when it is enabled, has its
 * foundation and reports state 1. That flag drives audio, particles and animation. When it flips,
 * a coroutine sweeps a pressure needle between -45 and 180 degrees.
 */
using System.Collections;
using System.Runtime.InteropServices;
using CubeInterOp;
using UnityEngine;

public class BoilerGO : BuildableObjectGO, IHasScreenPanelManager, IHasNativePollingUpdate, IHasAudioSourceFaderManager, IHasParticleSystemManager, IHasFluidBoxManager, IHasAnimationManager
{
	public ScreenPanelManager _screenPanelManager;

	public ParticleSystemManager _particleSystemManager;

	public AudioSourceFaderManager _audioSourceFaderManager;

	public FluidBoxManager _fluidBoxManager;

	public AnimationManager _animationManager;

	public GameObject boilerNeedle;

	private bool boilerNeedleTargetIsOn;

	private Coroutine boilerNeedleCoroutine;

	protected BoilerPollingUpdateData queryData;

	[DllImport("FoundryNative")]
	public static extern IOBool boilerEntity_queryPollingData(ulong entityId, ref BoilerPollingUpdateData data);

	public ScreenPanelManager ScreenPanelManager => _screenPanelManager;

	public ParticleSystemManager ParticleSystemManager => _particleSystemManager;

	public AudioSourceFaderManager AudioSourceFaderManager => _audioSourceFaderManager;

	public FluidBoxManager FluidBoxManager => _fluidBoxManager;

	public AnimationManager AnimationManager => _animationManager;

	public override void init(int renderMode, BuildableObjectTemplate buildableObjectTemplate, ulong relatedEntityId, int itemMode, Chunk anchoredChunk, UnityEngine.Color c)
	{
		base.init(renderMode, buildableObjectTemplate, relatedEntityId, itemMode, anchoredChunk, c);
	}

	public void nativePollingUpdate()
	{
		if (boilerEntity_queryPollingData(relatedEntityId, ref queryData) != 0)
		{
			machineUpdates();
		}
	}

	protected virtual void machineUpdates()
	{
		bool num = queryData.genericData.isEnabled_b() == 1 && queryData.genericData.isMissingFoundation == 0 && queryData.state == 1;
		float masterLevel = (num ? 1f : 0f);
		AudioSourceFaderManager.machineUpdates(masterLevel);
		ParticleSystemManager.machineUpdates(num, -1);
		AnimationManager.machineUpdates(num);
		// The casts to object make these plain reference checks; the needle restarts only when the
		// target changes, and any running sweep is stopped first so two coroutines never fight.
		if ((object)boilerNeedle != null && boilerNeedleTargetIsOn != num)
		{
			if ((object)boilerNeedleCoroutine != null)
			{
				StopCoroutine(boilerNeedleCoroutine);
				boilerNeedleCoroutine = null;
			}
			boilerNeedleCoroutine = StartCoroutine(BoilerNeedleCoroutine(num));
			boilerNeedleTargetIsOn = num;
		}
	}

	public IEnumerator BoilerNeedleCoroutine(bool isOn)
	{
		Quaternion rotation = boilerNeedle.transform.rotation;
		float currentAngle = rotation.eulerAngles.z;
		// eulerAngles.z lies in 0 to 360, so for example 315 is read back as -45 to keep the range
		// continuous.
		if (currentAngle > 180.1f)
		{
			currentAngle -= 360f;
		}
		while (Mathf.Abs(currentAngle - (float)(isOn ? 180 : (-45))) > 0.01f)
		{
			// Maps the angle onto 0 to 1 over the 225-degree span, so 67.5 gives 0.5; at 0.2 per
			// second, a full sweep takes about 5 seconds.
			float t = (currentAngle + 45f) / 225f;
			if (isOn)
			{
				t += Time.deltaTime * 0.2f;
			}
			else
			{
				t -= Time.deltaTime * 0.2f;
			}
			// Clamping lets Lerp land exactly on an endpoint, which ends the loop within its 0.01
			// tolerance.
			t = Mathf.Clamp01(t);
			currentAngle = Mathf.Lerp(-45f, 180f, t);
			boilerNeedle.transform.localRotation = Quaternion.Euler(0f, 0f, currentAngle);
			yield return null;
		}
		boilerNeedleCoroutine = null;
	}
}
