/// <summary>
/// Shadow casting choice stored in one byte, with names matching Unity's ShadowCastingMode.
/// </summary>
public enum ComputeShadowCastingMode : byte
{
	Off = 0,
	On = 1,
	TwoSided = 2,
	ShadowsOnly = 3
}
