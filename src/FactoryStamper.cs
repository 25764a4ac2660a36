/*
 * Places buildings, terrain cuts and liquid into the world from a movable cursor through chained
 * calls. A caller sets position and facing, picks a template and options, then calls stamp, which
 * creates entities through the native library and steps the cursor forward by each footprint. Each
 * placement applies the current options: fills, recipes, power chaining, station names and a
 * mirrored copy. pushState and popState save and restore that configuration so nested sequences
 * can return to where they began. Stamped ids are kept for destroyStampedEntities; spawners and
 * per-update actions made while stamping run only when the owner calls update and
 * pstLockstepUpdate.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;

public class FactoryStamper {
    /// <summary>
    /// Native entry points; stampTemplate returns the new entity id, and internalStampTemplate
    /// treats 0 as a failed stamp, while the fill loops call addItem until it returns iofalse.
    /// </summary>
    [DllImport("FoundryNative")]
    public static extern ulong FactoryStamper_stampTemplate(Vector3Int pos, byte orientation, Quaternion orientationUnlocked, ulong botId, byte itemMode, IOBool isInputLoader, ulong entityToConnectPowerTo);

    [DllImport("FoundryNative")]
    public static extern IOBool FactoryStamper_addItem(ulong entityId, ulong itemTemplateId);

    [DllImport("FoundryNative")]
    public static extern void FactoryStamper_fillWithElement(ulong entityId, ulong elementId);

    [DllImport("FoundryNative")]
    public static extern void FactoryStamper_setAssemblyLineProducerActionTemplate(ulong entityId, ulong assemblyLineProducerActionTemplate);

    [DllImport("FoundryNative")]
    public static extern void FactoryStamper_setAssemblyLineObjectTemplate(ulong entityId, ulong assemblyLineObjectTemplate);

    [DllImport("FoundryNative")]
    public static extern void FactoryStamper_destroyEntity(ulong entityId);

    /// <summary>
    /// The template, liquid and recipe stay selected across stamps until replaced by another lookup
    /// or restored by popState.
    /// </summary>
    private BuildableObjectTemplate template;
    private LiquidTemplate liquidTemplate;
    private CraftingRecipe craftingRecipe;
    /// <summary>
    /// Cursor cell and the axes that movement uses; forwardDir and rightDir are unit vectors on x
    /// or z set together by forward(Vector3), while upDir stays (0,1,0).
    /// </summary>
    private Vector3Int position;
    private Vector3Int forwardDir;
    private Vector3Int rightDir;
    private Vector3Int upDir;
    /// <summary>
    /// Grid orientation passed to the native stamp; once changed by orientXNeg, orientZNeg or
    /// reverseOrientation it no longer follows forwardDir, and orientationUnlocked is passed
    /// alongside it.
    /// </summary>
    private BuildingManager.BuildOrientation orientation;
    public Quaternion orientationUnlocked = Quaternion.identity;

    /// <summary>
    /// Mirror plane: a point p lies on it when normal.x*p.x + normal.z*p.z equals mirrorDist; only
    /// the x and z parts of the normal are used.
    /// </summary>
    private bool isMirroring;
    private Vector3Int mirrorPlaneNormal;
    private int mirrorDist;

    /// <summary>
    /// Ids of entities the native stamp created, kept so destroyStampedEntities can remove them;
    /// failed stamps are not added.
    /// </summary>
    private List<ulong> stampedEntities = new List<ulong>();

    /// <summary>
    /// Passed unchanged to every native stamp call.
    /// </summary>
    private byte templateItemMode;
    private bool shouldAutoEmptyAlConsumer;

    /// <summary>
    /// Cleared after each stamp iteration, so it attaches a FactoryStamperItemSpawner to at most
    /// one placement.
    /// </summary>
    private ItemTemplate itemSpawnerTemplate;

    private ItemTemplate fillItemTemplate;
    private ElementTemplate fillElementTemplate;
    private ElementTemplate elementSpawnerTemplate;

    /// <summary>
    /// Passed to the native stamp as IOBool; starts true.
    /// </summary>
    private bool isInputLoader = true;
    
    /// <summary>
    /// When shouldAutoConnectPowerLines is set, each stamp records its entity here and the next
    /// stamp passes it to the native call; otherwise it is reset to 0 after each stamp.
    /// </summary>
    private bool shouldAutoConnectPowerLines;
    private ulong entityToConnectPowerTo;

    private AssemblyLineObjectTemplate assemblyLineObjectTemplate;
    private AssemblyLineProducerActionTemplate assemblyLineProducerActionTemplate;

    /// <summary>
    /// Snapshots for pushState and popState; position, facing, templates and options are saved,
    /// while stamped ids, spawners, update actions, itemSpawnerTemplate, entityToConnectPowerTo and
    /// clearLoadConditions carry across a pop.
    /// </summary>
    private Stack<State> stateStack = new();

    private List<FactoryStamperItemSpawner> itemSpawners = new();

    private string destinationStationName;
    private bool clearLoadConditions;

    /// <summary>
    /// Closures queued while stamping; update runs every one of them on each call, and nothing
    /// removes them.
    /// </summary>
    private List<Action> updateActions = new();

    private string stationName;

    /// <summary>
    /// Starts at the given world position and facing, with upDir fixed to +y and the grid
    /// orientation picked from the dominant horizontal axis of forwardDir.
    /// </summary>
    public FactoryStamper(Vector3 position, Vector3 forwardDir) {
        // pos truncates toward zero, so shifting negative x and z by 1 first makes -2.3 land on -3
        // rather than -2.
        if (position.x < 0) {
            position.x -= 1;
        }

        if (position.z < 0) {
            position.z -= 1;
        }
        
        upDir = new Vector3Int(0, 1, 0);

        pos(position);
        forward(forwardDir);

        // Same axis rule as forward(Vector3): ties go to z and a zero component counts as
        // positive, so (0,0,0) gives zPos.
        if (Mathf.Abs(forwardDir.x) > MathF.Abs(forwardDir.z)) {
            if (forwardDir.x >= 0.0f) {
                orientation = BuildingManager.BuildOrientation.xPos;
            }
            else {
                orientation = BuildingManager.BuildOrientation.xNeg;
            }
        }
        else {
            if (forwardDir.z >= 0.0f) {
                orientation = BuildingManager.BuildOrientation.zPos;
            }
            else {
                orientation = BuildingManager.BuildOrientation.zNeg;
            }
        }
    }

    /// <summary>
    /// These moves step along the current axes; negative amounts move the other way, and none of
    /// them change orientation.
    /// </summary>
    public FactoryStamper forward(int amount = 1) {
        position += forwardDir * amount;
        return this;
    }

    public FactoryStamper back(int amount = 1) {
        position -= forwardDir * amount;
        return this;
    }

    public FactoryStamper right(int amount = 1) {
        position += rightDir * amount;
        return this;
    }
    
    public FactoryStamper left(int amount = 1) {
        position -= rightDir * amount;
        return this;
    }

    public FactoryStamper up(int amount = 1) {
        position += upDir * amount;
        return this;
    }

    public FactoryStamper down(int amount = 1) {
        position -= upDir * amount;
        return this;
    }

    /// <summary>
    /// On a failed lookup only an error is logged and the chain continues; liquid and recipe behave
    /// the same way.
    /// </summary>
    public FactoryStamper bot(string id) {
        if (!RENMETIX.AssetManager.tryGetAsset(id, out template)) {
            Debug.LogError("Could not find bot: " + id);
        }

        return this;
    }

    public FactoryStamper liquid(string id) {
        if (!RENMETIX.AssetManager.tryGetAsset(id, out liquidTemplate)) {
            Debug.LogError("Could not find liquid template: " + id);
        }

        return this;
    }

    public FactoryStamper recipe(string id) {
        if (!RENMETIX.AssetManager.tryGetAsset(id, out craftingRecipe)) {
            Debug.LogError("Could not find crafting recipe: " + id);
        }

        return this;
    }

    /// <summary>
    /// Value copy of the configuration saved by pushState; it holds references to templates, not
    /// copies of them.
    /// </summary>
    private struct State {
        public BuildableObjectTemplate template;
        public LiquidTemplate liquidTemplate;
        public CraftingRecipe craftingRecipe;
        public Vector3Int position;
        public Vector3Int forwardDir;
        public Vector3Int rightDir;
        public Vector3Int upDir;
        public BuildingManager.BuildOrientation orientation;
        public Quaternion orientationUnlocked;
        public bool isMirroring;
        public Vector3Int mirrorPlaneNormal;
        public int mirrorDist;
        public byte templateItemMode;
        public bool shouldAutoEmptyAlConsumer;
        public ItemTemplate fillItemTemplate;
        public ElementTemplate fillElementTemplate;
        public ElementTemplate elementSpawnerTemplate;
        public bool shouldAutoConnectPowerLines;
        public AssemblyLineObjectTemplate assemblyLineObjectTemplate;
        public AssemblyLineProducerActionTemplate assemblyLineProducerActionTemplate;
        public bool isInputLoader;
        public string destinationStationName;
        public string stationName;
    }

    /// <summary>
    /// Snapshots are cheap values, so nested push/pop pairs can move the cursor and swap templates,
    /// then return exactly.
    /// </summary>
    public FactoryStamper pushState() {
        stateStack.Push(
            new State {
                template = this.template,
                liquidTemplate = this.liquidTemplate,
                craftingRecipe = this.craftingRecipe,
                position = this.position,
                forwardDir = this.forwardDir,
                rightDir = this.rightDir,
                upDir = this.upDir,
                orientation = this.orientation,
                orientationUnlocked = this.orientationUnlocked,
                isMirroring = this.isMirroring,
                mirrorPlaneNormal = this.mirrorPlaneNormal,
                mirrorDist = this.mirrorDist,
                templateItemMode = this.templateItemMode,
                shouldAutoEmptyAlConsumer = this.shouldAutoEmptyAlConsumer,
                fillItemTemplate = this.fillItemTemplate,
                fillElementTemplate = this.fillElementTemplate,
                elementSpawnerTemplate = this.elementSpawnerTemplate,
                shouldAutoConnectPowerLines = this.shouldAutoConnectPowerLines,
                assemblyLineObjectTemplate = this.assemblyLineObjectTemplate,
                assemblyLineProducerActionTemplate = this.assemblyLineProducerActionTemplate,
                isInputLoader = this.isInputLoader,
                stationName = this.stationName, 
                destinationStationName = this.destinationStationName
            }
        );
        return this;
    }

    /// <summary>
    /// Restores every saved field at once, including position, so whatever moved since the matching
    /// pushState is undone.
    /// </summary>
    public FactoryStamper popState() {
        if (stateStack.Count == 0) {
            Debug.LogError("Mismatched push/pop");
        }
        var state = stateStack.Pop();
        this.template = state.template;
        this.liquidTemplate = state.liquidTemplate;
        this.craftingRecipe = state.craftingRecipe;
        this.position = state.position;
        this.forwardDir = state.forwardDir;
        this.rightDir = state.rightDir;
        this.upDir = state.upDir;
        this.orientation = state.orientation;
        this.orientationUnlocked = state.orientationUnlocked;
        this.isMirroring = state.isMirroring;
        this.mirrorPlaneNormal = state.mirrorPlaneNormal;
        this.mirrorDist = state.mirrorDist;
        this.templateItemMode = state.templateItemMode;
        this.shouldAutoEmptyAlConsumer = state.shouldAutoEmptyAlConsumer;
        this.fillItemTemplate = state.fillItemTemplate;
        this.fillElementTemplate = state.fillElementTemplate;
        this.elementSpawnerTemplate = state.elementSpawnerTemplate;
        this.shouldAutoConnectPowerLines = state.shouldAutoConnectPowerLines;
        this.assemblyLineObjectTemplate = state.assemblyLineObjectTemplate;
        this.assemblyLineProducerActionTemplate = state.assemblyLineProducerActionTemplate;
        this.isInputLoader = state.isInputLoader;
        this.stationName = state.stationName;
        this.destinationStationName = state.destinationStationName;
        return this;
    }

    /// <summary>
    /// Places amount copies in a row: each iteration stamps at the cursor, optionally stamps a
    /// mirror copy, then advances by the footprint depth so the next copy abuts it; without a
    /// template it logs and stamps nothing.
    /// </summary>
    public FactoryStamper stamp(int amount = 1) {
        if (template == null) {
            Debug.LogError("No valid template selected.");
            return this;
        }

        for (int i = 0; i < amount; ++i) {
            // Returns the footprint length along forwardDir, for example 3 for a building three
            // cells deep in the facing direction.
            int distance = internalStampTemplate(position, orientation, template);

            if (isMirroring) {
                // Compute the shortest distance from this point to the mirror plane
                int distanceFromPlane =
                    mirrorPlaneNormal.x * position.x + mirrorPlaneNormal.z * position.z - mirrorDist;

                // Skip the position if it's on the mirror plane.
                if (distanceFromPlane != 0) {
                    // Mirror the position across the mirror plane
                    Vector3Int mirroredPos = position - mirrorPlaneNormal * distanceFromPlane * 2;
                    // The copy keeps the same orientation and does not move the cursor; with
                    // normal (1,0,0) and mirrorDist 10, a cursor at x=13 is 3 from the plane and
                    // its copy lands at x=7.
                    internalStampTemplate(mirroredPos, orientation, template);
                }
            }
            
            // Clearing here limits a chosen spawner template to the first placement of this stamp
            // call.
            itemSpawnerTemplate = null;
            forward(distance);
        }

        return this;
    }

    private static string[] CONVEYOR_STRAIGHT_TEMPLATES = new string[] {
        "_base_conveyor_i", "_base_conveyor_ii", "_base_conveyor_iii",
    };
    private static string[] CONVEYOR_SLOPED_TEMPLATES = new string[] {
        "_base_conveyor_slope_i", "_base_conveyor_slope_ii", "_base_conveyor_slope_iii",
    };
    private static string[] CONVEYOR_SLOPED_DOWN_TEMPLATES = new string[] {
        "_base_conveyor_slope_i_down", "_base_conveyor_slope_ii_down", "_base_conveyor_slope_iii_down",
    };

    /// <summary>
    /// Computes the footprint corner for xPos and for the requested orientation, both from the
    /// origin, and returns the xPos corner minus the requested one; internalStampTemplate adds this
    /// to the cursor so each rotation is shifted by how far its corner moves.
    /// </summary>
    private Vector3Int getPlacementOffset(Vector3Int position, BuildingManager.BuildOrientation orientation, BuildableObjectTemplate template) {
        int minLocalX, minLocalY, minLocalZ;
        BuildingManager.getWidthFromOrientation(template, BuildingManager.BuildOrientation.xPos, out minLocalX, out minLocalY, out minLocalZ);
        int posX, posY, posZ;
        BuildingManager.getWidthFromOrientation(template, orientation, out posX, out posY, out posZ);

        var min = BuildableEntity._getWorldPositionByLocalOffsetOrientationY(0, 0, 0, minLocalX, minLocalY, minLocalZ, 0, Vector3Int.zero);
        var worldPos = BuildableEntity._getWorldPositionByLocalOffsetOrientationY(0, 0, 0, posX, posY, posZ, (int)orientation, Vector3Int.zero);
        return min - worldPos;
    }

    /// <summary>
    /// Stamps one entity and applies every configured option to it, returning the absolute
    /// footprint length along forwardDir for stamp to advance by.
    /// </summary>
    private int internalStampTemplate(Vector3Int position, BuildingManager.BuildOrientation orientation,
                                       BuildableObjectTemplate template) {
        int posX, posY, posZ;
        BuildingManager.getWidthFromOrientation(template, orientation, out posX, out posY, out posZ);
        // Only the x or z term is non-zero; facing -z with a footprint 3 deep gives -3, later
        // returned as 3.
        var distance = forwardDir.x * posX + forwardDir.z * posZ;

        var offset = getPlacementOffset(position, orientation, template);

        ulong entityId = FactoryStamper_stampTemplate(position + offset, (byte)orientation, orientationUnlocked, template.id, templateItemMode, (isInputLoader ? IOBool.iotrue : IOBool.iofalse), entityToConnectPowerTo);
        // An id of 0 means the native stamp failed; only real ids are recorded for later
        // destruction.
        if (entityId == 0) {
            Debug.LogError($"Could not stamp entity: position={position}, orientation={orientation}, template={template.identifier}");
        }
        else {
            stampedEntities.Add(entityId);
        }

        // Chains power: with auto-connect on, the next stamp links to this entity; with it off the
        // link target is cleared.
        if (shouldAutoConnectPowerLines) {
            entityToConnectPowerTo = entityId;
        }
        else {
            entityToConnectPowerTo = 0;
        }

        // The spawner tops this entity up with items on every lockstep tick through
        // pstLockstepUpdate.
        if (itemSpawnerTemplate != null) {
            itemSpawners.Add(new FactoryStamperItemSpawner(entityId, itemSpawnerTemplate));
        }

        if (assemblyLineObjectTemplate != null) {
            FactoryStamper_setAssemblyLineObjectTemplate(entityId, assemblyLineObjectTemplate.id);
        }

        if (assemblyLineProducerActionTemplate != null) {
            FactoryStamper_setAssemblyLineProducerActionTemplate(entityId, assemblyLineProducerActionTemplate.id);
        }

        // Pre-process agent paintbot
        if (template.al_producer_machineType == BuildableObjectTemplate.AL_ProducerMachineType.Painter) {
            // Painter machines get a painting action for the droid object, choosing for each part
            // the first colour variant that has a paint element.
            AssemblyLineObjectTemplate alObjectTemplate = ItemTemplateManager.getAssemblyLineObjectTemplate("_base_droid01");
            AL_ProducerSetPaintingActionEvent setPaintingActionEvent = new AL_ProducerSetPaintingActionEvent(
                GameRoot.getClientCharacter().usernameHash,
                entityId,
                alObjectTemplate.id
            );

            foreach (AssemblyLineObjectTemplate.AssemblyLineObjectPart part in alObjectTemplate.objectParts) {
                foreach (AssemblyLineObjectTemplate.ComponentColorVariant colorVariant in part.colorVariants) {
                    if (colorVariant.paintElementTemplate != null) {
                        setPaintingActionEvent.addColorVariant(part.id, colorVariant.id);
                        break;
                    }
                }
            }
                
            // The event is processed at once under the local character's username hash, as is the
            // producer task below.
            setPaintingActionEvent.processEvent();
        }

        if (fillItemTemplate) {
            while (FactoryStamper_addItem(entityId, fillItemTemplate.id) != IOBool.iofalse) {
                // Keep adding items until we're at capacity
            }
        }

        // Elements are filled in a single native call, unlike items.
        if (fillElementTemplate) {
            FactoryStamper_fillWithElement(entityId, fillElementTemplate.id);
        }
        
        {
            ProducerGO producerGO;
            // A recipe is only applied when the building's prefab has a ProducerGO; other
            // buildings ignore it.
            if (craftingRecipe && template.prefabOnDisk.TryGetComponent(out producerGO)) {
                new ProducerSetTaskEvent(
                    GameRoot.getClientCharacter().usernameHash,
                    entityId,
                    craftingRecipe.id,
                    false,
                    default
                ).processEvent();
            }
        }
        
        {
            if (elementSpawnerTemplate) {
                // The id is copied into a local so the queued closure refills this entity with
                // that element on every update, even after the template field changes.
                ulong elementTemplateId = elementSpawnerTemplate.id;
                updateActions.Add(() => FactoryStamper_fillWithElement(entityId, elementTemplateId));
            }
        }
        
        {
            AL_EndConsumerGO endConsumer;
            if (template.prefabOnDisk.TryGetComponent(out endConsumer)) {
                // End consumers always get the _base_robot_01 item template, looked up again on
                // every such stamp.
                ItemTemplate itemTemplate = RENMETIX.AssetManager.getAsset<ItemTemplate>("_base_robot_01");
                SalesWarehouseConfigEvent.alEndConsumer_setItemTemplate(
                    entityId,
                    itemTemplate.id
                );

                // Emptying is queued per entity and runs on each update call for the stamper's
                // lifetime.
                if (shouldAutoEmptyAlConsumer) {
                    // Empty the AL end consumer on every update
                    updateActions.Add(() => {
                        SalesWarehouseConfigEvent.alEndConsumer_emptyItems(entityId);
                    });
                }
            }
        }

        if (!string.IsNullOrEmpty(stationName)) {
            // Names apply only to entities of type 98; others ignore stationName.
            if (EntityManager.checkForEntityType(entityId, 98)) {
                // The full byte array is passed with a length capped at 128, so a 200-byte name is
                // passed with length 128.
                int stationNameByteCount = Encoding.UTF8.GetByteCount(stationName);
                byte[] stationNameBytes = Encoding.UTF8.GetBytes(stationName);

                // Ensure the name length is within the limit
                stationNameByteCount = Mathf.Min(stationNameByteCount, 128);
                
                DroneTransportGO.droneTransportEntity_setStationName(entityId, stationNameBytes, (uint)stationNameByteCount);
            }
        }

        if (!string.IsNullOrEmpty(destinationStationName)) {
            if (EntityManager.checkForEntityType(entityId, 98)) {
                int stationNameByteCount = Encoding.UTF8.GetByteCount(destinationStationName);
                byte[] stationNameBytes = Encoding.UTF8.GetBytes(destinationStationName);
                
                // Ensure the name length is within the limit
                stationNameByteCount = Mathf.Min(stationNameByteCount, 128);
                
                // Same capping rule as the station name, applied to the destination name.
                DroneTransportGO.droneTransportEntity_setDestinationName(entityId, stationNameBytes, (uint)stationNameByteCount);
            }
        }

        // Load conditions are reset only when clearLoadConditions is set and the entity is of type
        // 98.
        if (clearLoadConditions && EntityManager.checkForEntityType(entityId, 98)) {
            if (clearLoadConditions) {
                // Defaults to no conditions
                DroneTransportGO.droneTransportEntity_setLoadConditions(entityId, DroneTransportGO.LOAD_CONDITION_FLAG_TIMER, 0, 0, 0);
            }
        }

        // The absolute value makes stamp advance forward whichever sign the axis has.
        return Math.Abs(distance);
    }

    /// <summary>
    /// Truncates each component toward zero; the constructor compensates for negative x and z only.
    /// </summary>
    public FactoryStamper pos(Vector3 pos) {
        position = new Vector3Int((int)pos.x, (int)pos.y, (int)pos.z);
        return this;
    }

    /// <summary>
    /// Snaps to a single axis with a sign; rightDir is forward rotated so that x+ gives z- and z+
    /// gives x+.
    /// </summary>
    public FactoryStamper forward(Vector3 forwardDir) {
        // Ties in magnitude go to z, and Mathf.Sign returns 1 for 0, so facing (0,0,0) becomes +z
        // with right +x.
        if (Mathf.Abs(forwardDir.x) > Mathf.Abs(forwardDir.z)) {
            this.forwardDir = new Vector3Int((int)Mathf.Sign(forwardDir.x), 0, 0);
            this.rightDir = new Vector3Int(0, 0, -(int)Mathf.Sign(forwardDir.x));
        }
        else {
            this.forwardDir = new Vector3Int(0, 0, (int)Mathf.Sign(forwardDir.z));
            this.rightDir = new Vector3Int((int)Mathf.Sign(forwardDir.z), 0, 0);
        }
        return this;
    }

    /// <summary>
    /// Only the grid orientation changes; movement axes stay as they were.
    /// </summary>
    public FactoryStamper orientXNeg() {
        orientation = BuildingManager.BuildOrientation.xNeg;
        return this;
    }

    public FactoryStamper orientZNeg() {
        orientation = BuildingManager.BuildOrientation.zNeg;
        return this;
    }

    /// <summary>
    /// Flips between the opposite pairs xPos/xNeg and zPos/zNeg; movement axes are unaffected.
    /// </summary>
    public FactoryStamper reverseOrientation() {
        orientation = getReverseOrientation(orientation);
        return this;
    }

    private static BuildingManager.BuildOrientation getReverseOrientation(BuildingManager.BuildOrientation orientation) {
        switch (orientation) {
            case BuildingManager.BuildOrientation.xPos:
                return BuildingManager.BuildOrientation.xNeg;
            case BuildingManager.BuildOrientation.xNeg:
                return BuildingManager.BuildOrientation.xPos;
            case BuildingManager.BuildOrientation.zPos:
                return BuildingManager.BuildOrientation.zNeg;
            case BuildingManager.BuildOrientation.zNeg:
                return BuildingManager.BuildOrientation.zPos;
            default:
                // Any orientation outside the four axis values throws.
                throw new Exception($"Unhandled orientation:{orientation}");
        }
    }

    /// <summary>
    /// Angles in degrees, turned into a quaternion that is passed with every later native stamp
    /// until changed.
    /// </summary>
    public FactoryStamper euler(float x, float y, float z) {
        orientationUnlocked = Quaternion.Euler(x, y, z);
        return this;
    }

    /// <summary>
    /// Every later stamp fills its entity with this item until clearFillItem or popState changes
    /// it.
    /// </summary>
    public FactoryStamper fillItem(string id) {
        if (!RENMETIX.AssetManager.tryGetAsset(id, out fillItemTemplate)) {
            Debug.LogError("Could not find item template: " + id);
        }

        return this;
    }

    public FactoryStamper clearFillItem() {
        fillItemTemplate = null;

        return this;
    }

    /// <summary>
    /// Sent with each later stamp; FactoryStamper flips it between the loaders at each end of a
    /// conveyor in FluidBenchmarkStamper.
    /// </summary>
    public FactoryStamper inputLoader(bool isInputLoader) {
        this.isInputLoader = isInputLoader;
        return this;
    }

    /// <summary>
    /// Removes terrain in a box that starts at the cursor, spans sizeX forward and sizeY up and
    /// reaches sizeZ/2 to each side, then advances the cursor by sizeX.
    /// </summary>
    public FactoryStamper dig(int sizeX, int sizeY, int sizeZ) {
        // Example: cursor (0,0,0), forward +x, right -z and sizes 80,8,8 give p1 (0,0,4) and p2
        // (80,8,-4); integer division drops an odd half-cell, so sizeZ 5 reaches 2 each side.
        Vector3Int p1 = position + -rightDir * sizeZ / 2;
        Vector3Int p2 = position + forwardDir * sizeX + upDir * sizeY + rightDir * sizeZ / 2;

        // Iterate over the specified range
        Vector3Int min = Vector3Int.Min(p1, p2);
        // Per-component Min and Max give a valid box whichever way the axes point, here (0,0,-4)
        // to (80,8,4).
        Vector3Int max = Vector3Int.Max(p1, p2);

        var iter = new ChunkIterator(min, max);
        foreach (ChunkSection chunkSection in iter)
        {
            foreach (ChunkCell chunkCell in chunkSection)
            {
                // remove the terrain block, ignoring any mesh updates
                byte _ = 0;
                ChunkManager.chunks_removeTerrainBlock(chunkSection.chunkId, (uint)chunkCell.cell, ref _);
            }
        }

        // Each corner is reflected separately and the box is rebuilt from their min and max, so
        // the copy covers the same cells reflected across the plane.
        if (isMirroring) {
            // Compute the shortest distance from p1 to the mirror plane
            int distanceFromPlane1 =
                mirrorPlaneNormal.x * p1.x + mirrorPlaneNormal.z * p1.z - mirrorDist;
            Vector3Int mirrorP1 = p1 - mirrorPlaneNormal * distanceFromPlane1 * 2;
            int distanceFromPlane2 =
                mirrorPlaneNormal.x * p2.x + mirrorPlaneNormal.z * p2.z - mirrorDist;
            Vector3Int mirrorP2 = p2 - mirrorPlaneNormal * distanceFromPlane2 * 2;

            
            Vector3Int mirrorMin = Vector3Int.Min(mirrorP1, mirrorP2);
            Vector3Int mirrorMax = Vector3Int.Max(mirrorP1, mirrorP2);
            
             iter = new ChunkIterator(mirrorMin, mirrorMax);
            foreach (ChunkSection chunkSection in iter)
            {
                foreach (ChunkCell chunkCell in chunkSection)
                {
                    // remove the terrain block, ignoring any mesh updates
                    byte _ = 0;
                    ChunkManager.chunks_removeTerrainBlock(chunkSection.chunkId, (uint)chunkCell.cell, ref _);
                }
            }
        }

        // Advances past the dug region so the next call continues from its far end.
        forward(sizeX);
        return this;
    }

    /// <summary>
    /// Same box as dig, but each cell also has its terrain removed and is set to the selected
    /// liquid with value 255.
    /// </summary>
    public FactoryStamper spawnLiquid(int sizeX, int sizeY, int sizeZ) {
        if (liquidTemplate == null) {
            Debug.LogError("Liquid template is null");
        }

        Vector3Int p1 = position + -rightDir * sizeZ / 2;
        Vector3Int p2 = position + forwardDir * sizeX + upDir * sizeY + rightDir * sizeZ / 2;

        // Iterate over the specified range
        Vector3Int min = Vector3Int.Min(p1, p2);
        Vector3Int max = Vector3Int.Max(p1, p2);

        // The byte id comes from reversing GameRoot's liquid index lookup on the template id.
        byte liquidId = (byte)GameRoot.LiquidIdxLookupTable.getKeyByValue(liquidTemplate.id);
        LiquidSystem liquidSystem = GameRoot.World.Systems.Get<LiquidSystem>();

        var iter = new ChunkIterator(min, max);
        foreach (ChunkSection chunkSection in iter)
        {
            foreach (ChunkCell chunkCell in chunkSection)
            {
                // remove the terrain block, ignoring any mesh updates
                byte _ = 0;
                ChunkManager.chunks_removeTerrainBlock(chunkSection.chunkId, (uint)chunkCell.cell, ref _);

                // Set the liquid at this position
                liquidSystem.setLiquidCell(
                    chunkCell.x + chunkSection.chunkWorldMin.x,
                    chunkCell.y + chunkSection.chunkWorldMin.y,
                    chunkCell.z + chunkSection.chunkWorldMin.z,
                    liquidId,
                    255
                );
            }
        }

        // Mirrors the box exactly as dig does and fills the copy with the same liquid.
        if (isMirroring) {
            // Compute the shortest distance from p1 to the mirror plane
            int distanceFromPlane1 =
                mirrorPlaneNormal.x * p1.x + mirrorPlaneNormal.z * p1.z - mirrorDist;
            Vector3Int mirrorP1 = p1 - mirrorPlaneNormal * distanceFromPlane1 * 2;
            int distanceFromPlane2 =
                mirrorPlaneNormal.x * p2.x + mirrorPlaneNormal.z * p2.z - mirrorDist;
            Vector3Int mirrorP2 = p2 - mirrorPlaneNormal * distanceFromPlane2 * 2;

            
            Vector3Int mirrorMin = Vector3Int.Min(mirrorP1, mirrorP2);
            Vector3Int mirrorMax = Vector3Int.Max(mirrorP1, mirrorP2);
            
             iter = new ChunkIterator(mirrorMin, mirrorMax);
            foreach (ChunkSection chunkSection in iter)
            {
                foreach (ChunkCell chunkCell in chunkSection)
                {
                    // remove the terrain block, ignoring any mesh updates
                    byte _ = 0;
                    ChunkManager.chunks_removeTerrainBlock(chunkSection.chunkId, (uint)chunkCell.cell, ref _);

                    // Set the liquid at this position
                    liquidSystem.setLiquidCell(
                        chunkCell.x + chunkSection.chunkWorldMin.x,
                        chunkCell.y + chunkSection.chunkWorldMin.y,
                        chunkCell.z + chunkSection.chunkWorldMin.z,
                        liquidId,
                        255
                    );
                }
            }
        }

        // Like dig, the cursor ends sizeX further forward.
        forward(sizeX);
        return this;
    }

    /// <summary>
    /// The owner must call this each frame; spawner update does nothing, and every queued action,
    /// such as element refills or consumer emptying, runs on every call.
    /// </summary>
    public void update(float dt) {
        foreach (var spawner in itemSpawners) {
            spawner.update(dt);
        }

        foreach (var action in updateActions) {
            action();
        }
    }

    /// <summary>
    /// Lockstep ticks drive only the item spawners, which refill their entities until the native
    /// add call returns iofalse.
    /// </summary>
    public void pstLockstepUpdate(ulong tickId) {
        foreach (var spawner in itemSpawners) {
            spawner.pstLockstepUpdate(tickId);
        }
    }

    /// <summary>
    /// Destroys only entities this stamper recorded and clears the list, so a second call does
    /// nothing; queued update actions and spawners stay registered.
    /// </summary>
    public void destroyStampedEntities() {
        foreach (ulong id in stampedEntities) {
            FactoryStamper_destroyEntity(id);
        }
        stampedEntities.Clear();
    }
}
