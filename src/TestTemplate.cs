/*
 * Template asset, creatable from the FOUNDRY/Test Template menu, holding one texture.
 */
using RENMETIX;
using UnityEngine;

[CreateAssetMenu(fileName = "TestTemplate", menuName = "FOUNDRY/Test Template")]
public class TestTemplate : FoundryTemplate
{
    public const string idHash_prefix = "tt_";

    public Texture2D texture;
}
