/*
 * DecorPrototypeId packs two 32-bit values into one ulong by overlaying fields. DecorPrototype
 * owns one ComputeRendering prototype and turns each decor it is given into a rendered instance.
 * registerDecor derives scale, a small horizontal jitter and an optional Y rotation from the
 * decor's cell coordinates alone, so a cell always gets the same look. It then registers the
 * transform and stores the returned rendering id under the decor id DecorChunk built, which
 * removeDecor later uses to unregister it.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using RENMETIX;
using UnityEngine;
using UnityEngine.Rendering;

[StructLayout(LayoutKind.Explicit)]
internal struct DecorPrototypeId
{
    /// <summary>
    /// All three fields share storage: on little-endian hardware templateId32 is the low 32 bits of
    /// packed and variation the high 32 bits.
    /// </summary>
    [FieldOffset(0)] private ulong packed;
    [FieldOffset(0)] private uint templateId32;
    [FieldOffset(4)] private uint variation;

    public static ulong pack(uint templateId32, uint variation)
    {
        DecorPrototypeId unpacked = new();
        unpacked.templateId32 = templateId32;
        unpacked.variation = variation;

        return unpacked.packed;
    }

    public static void unpack(ulong packed, out uint templateId32, out uint variation)
    {
        DecorPrototypeId unpacked = new() { packed = packed };
        templateId32 = unpacked.templateId32;
        variation = unpacked.variation;
    }
}

public sealed class DecorPrototype
{
    private string name;
    private ComputeRendering.Prototype renderingPrototype;
    private bool allowYRotation;

    private int minScalePercent;
    private int maxScalePercent;
    private int prototypeTableIdx;

    Dictionary<ulong, ulong> decorIdToComputeRenderingId = new();

    public DecorPrototype(
        string name, ComputeRendering.Prototype renderingPrototype, int prototypeTableIdx,
        bool allowYRotation, int minScalePercent, int maxScalePercent)
    {
        this.name = name;
        this.renderingPrototype = renderingPrototype;
        this.prototypeTableIdx = prototypeTableIdx;
        this.minScalePercent = minScalePercent;
        this.maxScalePercent = maxScalePercent;
        this.allowYRotation = allowYRotation;
    }

    public string getName() => this.name;

    public void registerDecor(ulong decorId, Chunk.VegetationDecorData decor, Vector2 chunkOffset)
    {
        Chunk.getTerrainArrayCoords(decor.getTerrainArrayIdx(), out var localX, out var localY, out var localZ);

        // scale
        var scale = 1f;
        // With equal bounds, or a max below the min, the modulo below would divide by zero or
        // misbehave, so scale stays 1.
        if (this.maxScalePercent > this.minScalePercent)
        {
            // Picks a percentage in [min, max): with localX 2, localZ 3, min 80 and max 120, 22 ×
            // 1,271,271 = 27,967,962, which mod 40 is 2, giving 82 and scale 0.82.
            scale = (((localX + localZ + 17) * 1_271_271) % (this.maxScalePercent - this.minScalePercent) +
                this.minScalePercent) / 100f;
        }

        // position and rotation

        var offset = new Vector3(
            ((int)((localX + 1)  * (localZ + 1_000) * 613) % 79 - 40) / 100f,
            0,
            ((int)((localX + 1) * (localZ + 1_000) * 839) % 79 - 40) / 100f);

        var rotation = 0f;
        if (this.allowYRotation)
        {
            // For non-negative products this gives 0 to 358 degrees, using a different multiplier
            // from the jitter so rotation and offset don't move together.
            rotation = ((int)((localX + 1)  * (localZ + 3) * 167) % 359);
        }

        // The 0.5 centres the instance in its cell, and chunkOffset.y supplies the world Z.
        Matrix4x4 transform = Matrix4x4.TRS(
            new Vector3(chunkOffset.x + localX + 0.5f, localY, chunkOffset.y + localZ + 0.5f) + offset,
            Quaternion.Euler(0, rotation, 0),
            new Vector3(scale, scale, scale));

        var packedId = this.renderingPrototype.RegisterInstance(transform);
        // A decor id registered twice keeps only the latest rendering id, leaving the older
        // instance registered.
        this.decorIdToComputeRenderingId[decorId] = packedId;
    }

    public void removeDecor(ulong decorId)
    {
        // Unknown ids are ignored, which the chunk's removal paths depend on when they remove the
        // same decor more than once.
        if (this.decorIdToComputeRenderingId.TryGetValue(decorId, out var entry))
        {
            this.renderingPrototype.UnregisterInstance(entry);
            this.decorIdToComputeRenderingId.Remove(decorId);
        }
    }

    public int getPrototypeTableIdx() => this.prototypeTableIdx;

    public void drawEditor(EditorGUI gui)
    {
        // Disposing the returned object at method end restores the indentation.
        using var _ = gui.AutoIndent(1);

        gui.Text($"Count: {decorIdToComputeRenderingId.Count}");

        gui.TreeNode("Rendering Prototype:", () => this.renderingPrototype.DrawEditor(gui));
    }
}
