using UnityEngine;
using static ColourUtilities;

/**
	API for manipulating colours and conversions between colour types.
 */
public class ColourUtilities
{
	/**
		Combines two colours channel by channel using a given blend operator.
	 */
	public static Color BlendFunction(Color basec, Color blendc, BlendOpFunction b)
	{
		// Alpha is always 1 whatever the inputs.
		return new Color(b(basec.r, blendc.r), b(basec.g, blendc.g), b(basec.b, blendc.b), 1.0f);
	}

	public delegate float BlendOpFunction(float basef, float blend);
	public static float BlendColorDodgef(float basef, float blend)
	{
		// Blend 1 would divide by zero, so it returns 1. Example: base 0.25, blend 0.5 gives 0.5.
		if (blend == 1.0)
		{
			return blend;
		}
		else
		{ 
			return Mathf.Min(basef / (1.0f - blend), 1.0f);
		}
	}

	public static float BlendColorBurnf(float basef, float blend)
	{
		// Blend 0 would divide by zero, so it returns 0.
		if (blend == 0.0)
		{
			return blend;
		}
		else
		{
			return Mathf.Max(1.0f-((1.0f - basef) / blend), 0.0f );
		}
	}

	public static float BlendVividLightf(float basef, float blend)
	{
		// Blend 0..0.5 maps to burn 0..1; 0.5..1 maps to dodge 0..1.
		if (blend >= 0.5)
		{
			return BlendColorDodgef(basef, 2.0f * (blend - 0.5f));
		}
		else
		{
			return BlendColorBurnf(basef, 2.0f * (blend));
		}
	}
};
