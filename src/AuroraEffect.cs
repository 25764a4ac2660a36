/*
 * Every frame, pushes the aurora intensity and its inner and outer colours to global shader
 * properties, scaling intensity by the linked environment event's blend progress when one is
 * assigned.
 */
using UnityEngine;

public class AuroraEffect : MonoBehaviour
{
	public float AuroraIntensity = 0.4f;
	public EnvironmentEvent linkedEnvironmentEvent;

	public Color AuroraOuterColor = Color.cyan;
	public Color AuroraInnerColor = Color.green;

	private void Update()
	{
		var intensity = linkedEnvironmentEvent ? AuroraIntensity * linkedEnvironmentEvent.getBlendProgress() : AuroraIntensity;
        Shader.SetGlobalFloat("_LightIntensity", intensity);
		Shader.SetGlobalColor("_InnerColor", AuroraInnerColor);
		Shader.SetGlobalColor("_OuterColor", AuroraOuterColor);
	}
}
