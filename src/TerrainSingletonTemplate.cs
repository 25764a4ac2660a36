/*
 * Asset that holds two fallback terrain textures, missingSideTexture and missingMSHTexture, and
 * has no load logic.
 */
using UnityEngine;
using RENMETIX;

[CreateAssetMenu(fileName = "../FoundryTemplates/Singletons/TerrainSingletonTemplate", menuName = "FOUNDRY/TerrainSingletonTemplate")]
public class TerrainSingletonTemplate : FoundryTemplate {
	public Texture2D missingSideTexture;
	public Texture2D missingMSHTexture;
}
