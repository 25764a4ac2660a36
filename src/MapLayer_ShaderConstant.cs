/*
 * Ties a layer's state to a global shader float, 1 when enabled and 0 when disabled, for shaders
 * that read that property.
 */
using RENMETIX;
using UnityEngine;

public class MapLayer_ShaderConstant : MapLayer
{
	private int shaderConstantPropertyId;

	public MapLayer_ShaderConstant(HashId layerId, string name, string shaderConstantId)
		: base(layerId, name)
	{
		// The property name is turned into an id once here instead of on every toggle.
		shaderConstantPropertyId = Shader.PropertyToID(shaderConstantId);
	}

	public override void OnEnable()
	{
		base.OnEnable();

		Shader.SetGlobalFloat(shaderConstantPropertyId, 1f);
	}

	public override void OnDisable()
	{
		base.OnDisable();

		Shader.SetGlobalFloat(shaderConstantPropertyId, 0f);
	}
}
