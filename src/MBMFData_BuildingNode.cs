/*
 * Holds one module in a tree of modular-building parts: each node keeps its template plus one
 * child slot per connection node on that template, with null meaning nothing is attached there.
 * MessagePack stores only the template id, the child array and the node id. The template, UI
 * entry, preview, orientation, bounds and offset are runtime-only. The serialization constructor
 * looks the template up again from the stored id. The finalizer warns when a node is collected
 * while it still references a preview object.
 */
using MessagePack;
using UnityEngine;

#nullable disable
[MessagePackObject(false)]
public class MBMFData_BuildingNode
{
  [IgnoreMember]
  public BuildableObjectTemplate bot;
  [Key(0)]
  public ulong botId;
  [Key(1)]
  public MBMFData_BuildingNode[] attachmentPoints;
  [Key(2)]
  public uint id;
  [IgnoreMember]
  public MBMF_ModuleEntry uiEntry;
  [IgnoreMember]
  public ModularBuildingPreview mb_preview;
  [IgnoreMember]
  public BuildingManager.BuildOrientation buildOrientationY;
  [IgnoreMember]
  public AABB3D aabb;
  [IgnoreMember]
  public Vector3 globalBaseOffset = Vector3.zero;

  public MBMFData_BuildingNode(BuildableObjectTemplate bot, uint id = 0)
  {
    this.bot = bot;
    this.botId = bot.id;
    this.id = id;
    // Every slot starts null, so a new node has no children attached.
    this.attachmentPoints = new MBMFData_BuildingNode[bot.modularBuildingConnectionNodes.Length];
  }

  ~MBMFData_BuildingNode()
  {
    // The Unity bool conversion is false for both null and destroyed objects, so only a live
    // preview triggers the warning.
    if (!(bool) this.mb_preview)
      return;
    Debug.LogWarning("~MBMFData_BuildingNode(): not null: " + this.bot.id.ToString() + ", id: " + this.id.ToString());
  }

  [SerializationConstructor]
  public MBMFData_BuildingNode(
    ulong botId,
    MBMFData_BuildingNode[] attachmentPoints,
    uint id)
  {
    this.botId = botId;
    // Rebuilds the non-serialized template reference from the stored id.
    this.bot = ItemTemplateManager.getBuildableObjectTemplate(botId);
    this.id = id;
    this.attachmentPoints = attachmentPoints;
  }

  public void generateUIEntry(GameObject prefab_moduleEntry, Transform parentTransform)
  {
    // Only logs; the old entry object is not destroyed and this node's reference is replaced by
    // the new one.
    if ((bool) this.uiEntry)
      Debug.LogError("generateUIEntry: err01");
    this.uiEntry = GameObject.Instantiate<GameObject>(prefab_moduleEntry, parentTransform, false).GetComponent<MBMF_ModuleEntry>();
    this.uiEntry.initForBOT(this.bot, this);
  }
}
