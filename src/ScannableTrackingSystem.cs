/*
 * Keeps, per chunk id, a list of scannable entries with their map and indicator display data, plus
 * a set of unlock ids that gate them. registerScannable fills the per-chunk lists.
 * gatherScannablesForChunk and doesChunkHaveUnscannedResources read those lists and apply the same
 * gate: every valid required unlock must be in availableUnlocks or in an optional extra set from
 * the caller. registerUnlock grows that set, and unlockAllScannables bypasses the gate.
 */
using System.Collections.Generic;
using RENMETIX;
using UnityEngine;

public class ScannableTrackingSystem : RENMETIX.SystemManager.System
{
    /// <summary>
    /// When true, gatherScannablesForChunk returns every entry of a requested type and
    /// doesChunkHaveUnscannedResources reports false; the editor checkbox can toggle it at run
    /// time.
    /// </summary>
    public bool unlockAllScannables;

    public ScannableTrackingSystem(bool unlockAllScannables = false)
    {
        this.unlockAllScannables = unlockAllScannables;
    }

    /// <summary>
    /// Appends without looking for an existing id, so registering the same id twice leaves two
    /// entries in the chunk's list.
    /// </summary>
    public void registerScannable(ulong id, HashId type, string mapTooltipText, string unreachableMapTooltipText, Color mapColor, string indicatorText, Color indicatorColor, Sprite indicatorIcon, ulong chunkId, Vector3Int chunkLocalAABBPos, Vector3Int aabbSize, HashId[] requiredUnlocks, TerrainBlockType terrainBlockType)
    {
        if (!chunks.TryGetValue(chunkId, out var chunkData))
        {
            chunkData = new ChunkData
            {
                scannables = new List<Scannable>()
            };
            // ChunkData is a struct, but it holds only a reference to the list, so Adds made
            // through this local copy land in the stored entry.
            chunks[chunkId] = chunkData;
        }

        chunkData.scannables.Add(new Scannable
        {
            id = id,
            chunkId = chunkId,
            mapTooltipText = mapTooltipText,
            unreachableMapTooltipText = unreachableMapTooltipText,
            mapColor = mapColor,
            indicatorText = indicatorText,
            indicatorColor = indicatorColor,
            indicatorIcon = indicatorIcon,
            chunkLocalAABBPos = chunkLocalAABBPos,
            aabbSize = aabbSize,
            requiredUnlocks = requiredUnlocks,
            type = type,
            terrainBlockType = terrainBlockType
        });
    }

    /// <summary>
    /// Returns true as soon as one entry in the chunk, of any type, has a valid required unlock
    /// found in neither availableUnlocks nor additionalUnlocks. An unknown chunk, or one whose
    /// entries all pass the gate, gives false.
    /// </summary>
    public bool doesChunkHaveUnscannedResources(ulong chunkId, HashSet<HashId> additionalUnlocks = null)
    {
        if (unlockAllScannables)
        {
            return false;
        }
        if (chunks.TryGetValue(chunkId, out var chunkData))
        {
            foreach (var scannable in chunkData.scannables)
            {
                // As in gatherScannablesForChunk, invalid unlock ids are treated as no
                // requirement.
                foreach (var unlock in scannable.requiredUnlocks)
                {
                    if (unlock.IsValid() && !availableUnlocks.Contains(unlock))
                    {
                        if (additionalUnlocks == null || !additionalUnlocks.Contains(unlock))
                        {
                            return true;
                        }
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Appends matches to the caller's list without clearing it, so results from several chunks can
    /// be gathered into one list; an unknown chunk id adds nothing, and a null additionalUnlocks
    /// means only availableUnlocks count.
    /// </summary>
    public void gatherScannablesForChunk(ulong chunkId, HashSet<HashId> types, List<Scannable> scannables, HashSet<HashId> additionalUnlocks = null)
    {
        if (chunks.TryGetValue(chunkId, out var chunkData))
        {
            foreach (var scannable in chunkData.scannables)
            {
                if (types.Contains(scannable.type))
                {
                    bool allRequirementsFulfilled = true;
                    foreach (var unlock in scannable.requiredUnlocks)
                    {
                        if (unlock.IsValid() && !availableUnlocks.Contains(unlock))
                        {
                            if (additionalUnlocks == null || !additionalUnlocks.Contains(unlock))
                            {
                                allRequirementsFulfilled = false;
                                // One missing unlock is enough to exclude the entry, so the
                                // remaining unlocks are not checked.
                                break;
                            }
                        }
                    }
                    // unlockAllScannables is tested after the loop, so it also admits entries that
                    // failed the gate.
                    if (unlockAllScannables || allRequirementsFulfilled)
                    {
                        scannables.Add(scannable);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Matches by entry id within the given chunk only and removes just the first match; returns
    /// false if the chunk or the id is not found.
    /// </summary>
    public bool tryRemoveScannable(ulong chunkId, ulong entityId)
    {
        if (chunks.TryGetValue(chunkId, out var chunkData))
        {
            for (int i = 0; i < chunkData.scannables.Count; i++)
            {
                if (chunkData.scannables[i].id == entityId)
                {
                    chunkData.scannables.RemoveAt(i);
                    return true;
                }
            }
        }
        return false;
    }

    public void registerUnlock(HashId unlock)
    {
        availableUnlocks.Add(unlock);
    }

    public bool hasUnlock(HashId unlock)
    {
        return availableUnlocks.Contains(unlock);
    }

    public override void DrawEditor(EditorGUI gui)
    {
        gui.Checkbox("Unlock All Scannables:", ref unlockAllScannables);
        gui.TreeNode("Unlocks:", () =>
        {
            foreach (var unlock in availableUnlocks)
            {
                gui.Text(unlock.ToString());
            }
        });
    }

    struct ChunkData
    {
        public List<Scannable> scannables;
    }
    Dictionary<ulong, ChunkData> chunks = new Dictionary<ulong, ChunkData>();

    /// <summary>
    /// Filled only by registerUnlock; nothing in this class removes ids.
    /// </summary>
    HashSet<HashId> availableUnlocks = new HashSet<HashId>();
}
