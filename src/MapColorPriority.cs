/*
 * Pairs a map color with a byte priority. On load it stores the color as four rounded bytes in
 * alpha, red, green, blue order.
 */
using RENMETIX;
using UnityEngine;

[CreateAssetMenu(fileName = "NewMapColorPriority", menuName = "FOUNDRY/MapColorPriority")]
public class MapColorPriority : FoundryTemplate
{
	public const string idHash_prefix = "mcp_";

	public byte priority;

	public Color color = Color.black;

	[HideInInspector]
	public byte[] argb = new byte[4];

	public void onLoad()
	{
		// Rounds instead of truncating, so an alpha of 0.5 becomes 128.
		argb[0] = (byte)Mathf.RoundToInt(color.a * 255f);
		argb[1] = (byte)Mathf.RoundToInt(color.r * 255f);
		argb[2] = (byte)Mathf.RoundToInt(color.g * 255f);
		argb[3] = (byte)Mathf.RoundToInt(color.b * 255f);
	}

	public static ulong generateStringHash(string identifier)
	{
		return GameRoot.generateStringHash64("mcp_" + identifier);
	}
}
