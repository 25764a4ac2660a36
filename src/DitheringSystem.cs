/*
 * Loads a dithering tuning asset when added to the world, then on each late update pushes its
 * pattern, a screen-based tiling scale and three debug values into global shader properties.
 */
using RENMETIX;
using UnityEngine;

public class DitheringSystem : RENMETIX.SystemManager.System
{
	private DitheringTuning tuning;
	private bool enableAnimation = false;

	private static int DITHER_TEX_ID = Shader.PropertyToID ("_DitherTex");
	private static int DITHER_TEX_ST_ID = Shader.PropertyToID ("_DitherTex_ST");
	private static int DITHER_DEBUG_VALUES_ID = Shader.PropertyToID ("_DitherDebugValues");

	public override void OnAddedToWorld ()
	{
		tuning = Resources.Load<DitheringTuning> ("DitheringTuning");
	}

	private void setGlobalShaderValues ()
	{
		float textureScaleX = tuning.ditherPattern.width;
		float textureScaleY = tuning.ditherPattern.height;
		float screenX = Screen.width * 0.5f;
		float screenY = Screen.height * 0.5f;

		Shader.SetGlobalTexture (DITHER_TEX_ID, tuning.ditherPattern);
		// Tiling is half the screen size divided by the pattern size, e.g. a 1920x1080 screen with
		// a 64x64 pattern gives 15 by 8.4375.
		Shader.SetGlobalVector (DITHER_TEX_ST_ID, new Vector4 (screenX / textureScaleX, screenY / textureScaleY, 0.0f, 0.0f));
		Shader.SetGlobalVector (DITHER_DEBUG_VALUES_ID, new Vector4 (tuning.debugDitherAmount, tuning.debugDitherFadeDistance, tuning.debugDitherFadeRange, 0.0f));
	}

	[EventHandler]
	void handle (OnLateUpdate _)
	{
		setGlobalShaderValues ();
		if (enableAnimation) {
			// Written after the upload, so the new amount reaches shaders on the next late update;
			// Abs keeps it between 0 and 1.
			tuning.debugDitherAmount = Mathf.Abs( Mathf.Sin(Time.time * 0.5f) );
		}
	}

	public override void DrawEditor (EditorGUI gui)
	{
		gui.Object<DitheringTuning> (tuning);
		gui.Checkbox ("Debug Animate", ref enableAnimation, null);
	}
}
