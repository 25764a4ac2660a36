/*
 * Carries a construction command for a modular entity through the lockstep event system. For type
 * 0, the constructor flattens a building-node tree into a list in depth-first order. It numbers
 * nodes from 1 and records each node's parent id and slot, with 0 as the root's parent. When
 * processed, type 0 pushes that list to the entity and starts construction, type 1 stops it, and
 * type 2 dismantles it. When the event's character is the local client's, the interaction blocker
 * is cleared afterwards.
 */
using MessagePack;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

#nullable disable
[MessagePackObject(false)]
public class SetModularEntityConstructionStateDataEvent : GameRoot.LockstepEvent
{
  [DllImport("FoundryNative")]
  public static extern uint modularEntityBase_startConstruction(ulong entityId);

  [DllImport("FoundryNative")]
  public static extern uint modularEntityBase_stopConstruction(ulong entityId);

  [DllImport("FoundryNative")]
  public static extern uint modularEntityBase_dismantleConstruction(ulong entityId);

  [Key(0)]
  public ulong characterHash;
  /// <summary>
  /// 0 starts construction with node data, 1 stops, 2 dismantles; other values run no command.
  /// </summary>
  [Key(1)]
  public uint type;
  [Key(2)]
  public ulong relatedEntityId;
  [Key(3)]
  public List<SetModularEntityConstructionStateDataEvent.SerializedMBMFData> list_nodeData = new List<SetModularEntityConstructionStateDataEvent.SerializedMBMFData>();

  public SetModularEntityConstructionStateDataEvent(
    ulong characterHash,
    uint type,
    ulong relatedEntityId,
    MBMFData_BuildingNode rootNode)
  {
    this.characterHash = characterHash;
    this.type = type;
    this.relatedEntityId = relatedEntityId;
    // Only start commands carry the node tree; for stop and dismantle the list stays empty.
    if (type != 0U)
      return;
    // Numbering starts at 1 so parent id 0 can stand for "no parent" on the root.
    uint idGen = 1;
    this._crawlNodes_serializeData(this.list_nodeData, rootNode, ref idGen, 0U, 0U);
  }

  [SerializationConstructor]
  public SetModularEntityConstructionStateDataEvent(
    ulong characterHash,
    uint type,
    ulong relatedEntityId,
    List<SetModularEntityConstructionStateDataEvent.SerializedMBMFData> list_nodeData)
  {
    this.characterHash = characterHash;
    this.type = type;
    this.relatedEntityId = relatedEntityId;
    this.list_nodeData = list_nodeData;
  }

  private void _crawlNodes_serializeData(
    List<SetModularEntityConstructionStateDataEvent.SerializedMBMFData> list_nodeData,
    MBMFData_BuildingNode node,
    ref uint idGen,
    uint parentNodeId,
    uint parentAttachmentPointIdx)
  {
    // Overwrites the live node's id as well, so the caller's tree ends up with the same ids as the
    // list.
    node.id = idGen++;
    list_nodeData.Add(new SetModularEntityConstructionStateDataEvent.SerializedMBMFData(node.id, node.botId, parentNodeId, parentAttachmentPointIdx));
    // Pre-order crawl: for example, a root with A in slot 0 and B in slot 2, and A holding C in
    // slot 1, yields root 1 (parent 0), A 2 (1, 0), C 3 (2, 1), B 4 (1, 2). Every parent therefore
    // comes before its children.
    for (uint index = 0; (long) index < (long) node.attachmentPoints.Length; ++index)
    {
      if (node.attachmentPoints[(int) index] != null)
        this._crawlNodes_serializeData(list_nodeData, node.attachmentPoints[(int) index], ref idGen, node.id, index);
    }
  }

  public override void processEvent()
  {
    Character byUsernameHash = CharacterManager.getByUsernameHash(this.characterHash);
    if (byUsernameHash == null)
    {
      // Without a character, no command runs and the interaction blocker is left as it was.
      Debug.LogWarning("SetModularEntityConstructionStateDataEvent: missing character hash \"" + this.characterHash.ToString() + "\"");
    }
    else
    {
      if (this.type == 0U)
      {
        // The data buffer is initialized before the list entries are pushed in pre-order, and
        // construction starts only after all of them.
        ModularBuildingManagerFrame.modularEntityBase_initPushConstructionModeData(this.relatedEntityId, 2U);
        foreach (SetModularEntityConstructionStateDataEvent.SerializedMBMFData serializedMbmfData in this.list_nodeData)
          ModularBuildingManagerFrame.modularEntityBase_pushConstructionModeData(this.relatedEntityId, 2U, serializedMbmfData.id, serializedMbmfData.botId, serializedMbmfData.parentNodeId, serializedMbmfData.parentAttachmentPointIdx);
        SetModularEntityConstructionStateDataEvent.modularEntityBase_startConstruction(this.relatedEntityId);
      }
      else if (this.type == 1U)
        SetModularEntityConstructionStateDataEvent.modularEntityBase_stopConstruction(this.relatedEntityId);
      else if (this.type == 2U)
        SetModularEntityConstructionStateDataEvent.modularEntityBase_dismantleConstruction(this.relatedEntityId);
      // Only the local client's own character clears the blocker.
      if (!byUsernameHash.sessionOnly_isClientCharacter)
        return;
      ModularBuildingManagerFrame.setInteractionBlockerState(false);
    }
  }

  [MessagePackObject(false)]
  public struct SerializedMBMFData
  {
    [Key(0)]
    public uint id;
    [Key(1)]
    public ulong botId;
    [Key(2)]
    public uint parentNodeId;
    [Key(3)]
    public uint parentAttachmentPointIdx;

    public SerializedMBMFData(uint id, ulong botId, uint parentNodeId, uint parentAttachmentPointIdx)
    {
      this.id = id;
      this.botId = botId;
      this.parentNodeId = parentNodeId;
      this.parentAttachmentPointIdx = parentAttachmentPointIdx;
    }
  }
}
