using UnityEngine;

/// <summary>
/// Attached to dynamic resolution cameras, will adjust camera resolution if frame deadlines are
/// repeatedly missed.
/// </summary>
[RequireComponent (typeof(Camera))]
public class DynamicResolutionCamera : MonoBehaviour
{
	/// <summary>
	/// Hysterisis resolution adjustment approach. If true it will give you a more reproducable downgrade but won't always return to native resolution.
	/// If false will also adjust resolution back up to native, even if its only blind luck thats the common case.
	/// </summary>
	public static bool sUseHysteresisModel = true;
	/// <summary>
	/// Budgets in milliseconds, matching FrameTiming: 1/35 s is about 28.57 ms with 14.29 ms
	/// padding; 1/60 s is 16.67 ms with 8.33 ms padding.
	/// </summary>
	static double kTargetFrameTime =  1.0f / 35.0f * 1000.0f;
	static double kTargetFramePadding = kTargetFrameTime / 2.0f;
	static double kTargetFrameTime60 = 1.0f / 60.0f * 1000.0f;
	static double kTargetFramePadding60 = kTargetFrameTime60 / 2.0f;


	/// <summary>
	/// In hysteresis mode, resolution is adjusted when there it is the case for more than X consecutive frames.
	/// </summary>
	static int kMinimumFramesOffTarget = 10;
	/// <summary>
	/// Steps of 0.1 between 0.5 and 1.0 give six possible scales.
	/// </summary>
	static float kResolutionScaleIncrement = 0.1f;
	static float kMaxResolutionScale = 1.0f;
	static float kMinResolutionScale = 0.5f;

	/// <summary>
	/// Only the most recent frame's timing is read.
	/// </summary>
	static readonly uint kMaxFrameTimings = 1;
	/// <summary>
	/// Starting value of AdaptiveResolutionScaling, so nothing scales until a caller enables it.
	/// </summary>
	static readonly bool kIsAdaptiveResolutionScalingSupported = false; // FrameTimingManager currently returns NULL if too early (FrameTiming.c GetCPUSubmissionTime)

	public float ResolutionScale
	{
		get
		{
			return resolutionScale;
		}
		set
		{
			// Clamped only to 0..1; the 0.5 floor applies to automatic steps, not to direct
			// assignments.
			if (resolutionScale != value)
			{
				resolutionScale = Mathf.Clamp01(value);
				UpdateAdaptiveResolutionScaling();
			}
		}
	}

	public int FramesOffTarget
	{
		get
		{
			return m_FramesOffTarget;
		}
	}

	private float resolutionScale = 1.0f;
	private int m_FramesOffTarget = 0;
	protected Camera renderCamera;

	private FrameTiming[]   m_FrameTimings = new FrameTiming[kMaxFrameTimings];
	private bool            internalAdaptiveResolutionScaling = kIsAdaptiveResolutionScalingSupported;

	public void Awake()
	{
		renderCamera = GetComponent<Camera>();
	}

	public bool AdaptiveResolutionScaling
	{
		get
		{
			return internalAdaptiveResolutionScaling;
		}
		set
		{
			internalAdaptiveResolutionScaling = value;
			// Before Awake, renderCamera is null and the camera flag is left untouched.
			if (renderCamera)
			{
				renderCamera.allowDynamicResolution = value;
			}
		}
	}

	public void Update()
	{
		UpdateAdaptiveResolutionScaling();
	}

	private void UpdateAdaptiveResolutionScaling()
	{
		if (AdaptiveResolutionScaling)
		{
				// Must run before GetLatestTimings each frame, or no new timings are returned.
				FrameTimingManager.CaptureFrameTimings(); // this causes the timings to remain available through the FrameTimingManager.GetLatestTimings calls. see additional doc.
		
				// Get the previously captured FrameTimings. numFrames may be less than requested if less are available.
				if ( FrameTimingManager.GetLatestTimings(kMaxFrameTimings, m_FrameTimings) > 0)
				{
					// Only an exact 60 target uses the 60 fps budget; any other value, including
					// the default -1, uses 35 fps.
					bool is_target_60 = Application.targetFrameRate == 60;

					double desired_frame_time = is_target_60 ? kTargetFrameTime60 : kTargetFrameTime;
					double gpu_frame_time = m_FrameTimings[0].gpuFrameTime;
					double cpu_frame_time = m_FrameTimings[0].cpuFrameTime;
             
					if (sUseHysteresisModel)
					{
						// Upscaling needs 30 consecutive fast frames against 10 slow ones for
						// downscaling, so the scale drops quickly and recovers slowly.
						int hysteresis_buffer_size = kMinimumFramesOffTarget * 3;
         
						// Dead band around the budget; frame times inside it decay the counter
						// instead of stepping.
						double hysteresis_padding = is_target_60 ? 0.003f : 0.0046f;
         
						// Lowering render resolution cuts GPU work, so downscaling requires the
						// GPU to be the slower side as well as over budget.
						if (gpu_frame_time > cpu_frame_time && gpu_frame_time > desired_frame_time + hysteresis_padding)
						{
							// At the minimum scale the counter resets every slow frame instead of
							// counting.
							if (m_FramesOffTarget < kMinimumFramesOffTarget && ResolutionScale > kMinResolutionScale)
							{
								m_FramesOffTarget++;
							}
							else
							{
								m_FramesOffTarget = 0;
								if (ResolutionScale > kMinResolutionScale)
								{
									// Example: 1.0, 0.9, ... 0.5; the Max keeps float error from
									// stepping below 0.5.
									ResolutionScale = Mathf.Max(kMinResolutionScale, ResolutionScale - kResolutionScaleIncrement);
									Debug.Log("Decreased resolution scale to:" + ResolutionScale.ToString() + " gpu:" + gpu_frame_time.ToString() + " cpu:" + cpu_frame_time.ToString() );
								}
							}
						}
						else if (gpu_frame_time < desired_frame_time - hysteresis_padding)
						{
							// Unlike downscaling, upscaling doesn't check whether the GPU is the
							// slower side.
							if (m_FramesOffTarget > -(hysteresis_buffer_size) && ResolutionScale < kMaxResolutionScale)
							{
								m_FramesOffTarget--;
							}
							else
							{
								m_FramesOffTarget = 0;
								if (ResolutionScale < kMaxResolutionScale)
								{
									ResolutionScale = Mathf.Min(kMaxResolutionScale, ResolutionScale + kResolutionScaleIncrement);
									Debug.Log("Increased resolution scale to:" + ResolutionScale.ToString() + " gpu:" + gpu_frame_time.ToString() + " cpu:" + cpu_frame_time.ToString() );
								}
							}
						}
						else	// within the hysteresis padding, therefore don't adjust.
						{
							// The counter drifts one step toward zero per frame, so scattered
							// spikes don't add up to a step.
							if (m_FramesOffTarget > 0)
							{
								m_FramesOffTarget--;
							}
							else if (m_FramesOffTarget < 0)
							{
								m_FramesOffTarget++;
							}
						}
					}
					else   // old model
					{
						// Example at 35 fps: slow means GPU above 42.86 ms, fast means below 14.29
						// ms. The counter resets when the direction changes and steps after 11
						// consecutive frames.
						double frame_padding = is_target_60 ? kTargetFramePadding60 : kTargetFramePadding;
						if (gpu_frame_time - frame_padding > desired_frame_time && gpu_frame_time > cpu_frame_time)
						{
							if (m_FramesOffTarget < 0)
							{
								m_FramesOffTarget = 0;
							}
							m_FramesOffTarget++;
							if (m_FramesOffTarget > kMinimumFramesOffTarget)
							{
								m_FramesOffTarget = 0;
								if (ResolutionScale > kMinResolutionScale)
								{
									ResolutionScale = Mathf.Max(kMinResolutionScale, ResolutionScale - kResolutionScaleIncrement);
									Debug.Log("Decreased resolution scale to:" + ResolutionScale.ToString() + " gpu:" + gpu_frame_time.ToString() + " cpu:" + cpu_frame_time.ToString() );
								}
        
							}
						}
						else if (gpu_frame_time + frame_padding  < desired_frame_time)
						{
							if (m_FramesOffTarget > 0)
							{
								m_FramesOffTarget = 0;
							}
							m_FramesOffTarget--;
							if (m_FramesOffTarget < -kMinimumFramesOffTarget)
							{
								m_FramesOffTarget = 0;
								if (ResolutionScale < kMaxResolutionScale)
								{
									ResolutionScale = Mathf.Min(kMaxResolutionScale, ResolutionScale + kResolutionScaleIncrement);
									Debug.Log("Increased resolution scale to:" + ResolutionScale.ToString() + " gpu:" + gpu_frame_time.ToString() + " cpu:" + cpu_frame_time.ToString() );
								}
							}
						}
					}
				}
				
		}
        
        // Buffers are resized only when the scale differs from the current factors, not every
        // frame.
        if (AdaptiveResolutionScaling)
        {
            if (ResolutionScale != UnityEngine.ScalableBufferManager.heightScaleFactor
                || ResolutionScale != UnityEngine.ScalableBufferManager.widthScaleFactor)
            {
                Debug.Log("ScalableBufferManager ResizeBuffers to: " + ResolutionScale);
                UnityEngine.ScalableBufferManager.ResizeBuffers(ResolutionScale, ResolutionScale);
            }
        }
	}
};
