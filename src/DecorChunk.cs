/*
 * Tracks the decor placed in one chunk. Each decor gets a 64-bit id with the chunk id in the high
 * 32 bits and the decor's own id in the low 32 bits; that id maps to the index of its
 * DecorPrototype in a prototype table, and each terrain cell maps to the id placed on it. setDecor
 * hands decor to a prototype for rendering, and the removal methods find the owning prototype to
 * unregister it. Being a struct, copies share the same two dictionaries, and the default value
 * leaves them null, so only the constructor yields a usable chunk.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public struct DecorChunk
{
    public uint id;
    public Vector2 offset;
    Dictionary<uint, ulong> cellToDecorId;
    Dictionary<ulong, int> decorToPrototypeTableIdx;

    public DecorChunk(int initialCapacity)
    {
        this.id = 0;
        this.offset = Vector2.zero;
        this.decorToPrototypeTableIdx = new Dictionary<ulong, int>(initialCapacity);
        this.cellToDecorId = new Dictionary<uint, ulong>();
    }

    public void setDecor(DecorPrototype prototype, List<Chunk.VegetationDecorData> decorToAdd)
    {
        foreach (var decor in decorToAdd)
        {
            // For chunk id 3 and decor id 5 this gives 0x0000000300000005, unique across chunks as
            // long as ids within a chunk are unique.
            ulong decorId = ((ulong) this.id << 32) | (ulong) decor.id;
            if (this.decorToPrototypeTableIdx.ContainsKey(decorId))
            {
                // Decor earlier in the same list stays registered when this throws partway
                // through.
                throw new Exception($"Duplicate decor ids detected: {decorId}");
            }

            this.decorToPrototypeTableIdx[decorId] = prototype.getPrototypeTableIdx();

            prototype.registerDecor(decorId, decor, this.offset);

            // A second decor on the same cell replaces the cell's entry, while the earlier id
            // stays in the prototype map.
            this.cellToDecorId[decor.getTerrainArrayIdx()] = decorId;
        }
    }

    /// <summary>
    /// Only the render instance is removed; both maps keep the entry, so it still counts in
    /// getDecorCount, and clearDecor later asks the prototype to remove it again, which the
    /// prototype ignores.
    /// </summary>
    public void removeDecorByCell(uint cell, DecorPrototype[] prototypeTable)
    {
        if (this.cellToDecorId.TryGetValue(cell, out var decorId) &&
            this.decorToPrototypeTableIdx.TryGetValue(decorId, out var prototypeTableIdx))
        {
            prototypeTable[prototypeTableIdx].removeDecor(decorId);
        }
    }

    public void removeDecor(DecorPrototype prototype, List<Chunk.VegetationDecorData> decorsToRemove)
    {
        foreach (var decor in decorsToRemove)
        {
            ulong decorId = ((ulong) this.id << 32) | (ulong) decor.id;

            // The prototype is asked first, and it ignores unknown ids, so an unknown id reaches
            // the throw below with nothing changed.
            prototype.removeDecor(decorId);

            if (!this.decorToPrototypeTableIdx.Remove(decorId))
            {
                throw new Exception($"Could not find decor with id:{decorId}");
            }

            this.cellToDecorId.Remove(decor.getTerrainArrayIdx());
        }
    }

    public void clearDecor(DecorPrototype[] prototypeTable)
    {
        foreach (var decorPair in this.decorToPrototypeTableIdx)
        {
            prototypeTable[decorPair.Value].removeDecor(decorPair.Key);
        }

        this.cellToDecorId.Clear();
        this.decorToPrototypeTableIdx.Clear();
    }

    public int getDecorCount() => this.decorToPrototypeTableIdx.Count;
}
