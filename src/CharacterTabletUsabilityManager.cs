/*
 * Runs the handheld tablet for each frame. renderUpdate first calls handleAnalyzerData, which
 * casts a ray of up to 16 units from the client character and resolves what was hit: a terrain
 * voxel, a building block or a placed building. It records the target template, game object and
 * orientation, and it builds localized analyzer text when asked to. handleQuickActions then reads
 * that target, enables or greys out the copy, paste and data-system actions, and reacts to the
 * bound buttons. Copied settings are kept per instance, while the signal rows and data-device
 * helpers are static and shared by all instances. Pastes are queued as lockstep events and are not
 * applied directly.
 */
using MessagePack;
using UnityEngine;

public class CharacterTabletUsabilityManager
{
    /// <summary>
    /// Rich-text colour placed into a quick-action label while its action is unavailable. Every
    /// label colour in handleQuickActions starts with this value and switches to color_available
    /// only when that action's conditions pass.
    /// </summary>
    private const string color_greyOut = "#888888";
    /// <summary>
    /// Rich-text colour placed into a quick-action label when its action can be used on the current
    /// target.
    /// </summary>
    private const string color_available = "#AAFF00";

    /// <summary>
    /// Keeps the last copied building settings for this instance. renderUpdate's reset touches only
    /// analyzerTarget, so a copy taken from one building stays available for pasting onto another
    /// building in a later frame.
    /// </summary>
    private CopiedConfigurationData copiedConfigurationData = new CopiedConfigurationData();
    /// <summary>
    /// Per-call scratch state. handleAnalyzerData fills it, handleQuickActions reads it, and
    /// renderUpdate clears its target fields afterwards, which leaves the text fields intact.
    /// </summary>
    private AnalyzerTarget analyzerTarget = new AnalyzerTarget();
    /// <summary>
    /// Created the first time a building is hit in equipment mode 1 while the character is not
    /// looking at a screen panel. It is then reused for every later hit, so at most one grid exists
    /// per instance.
    /// </summary>
    private PlacementHelperGrid helperGrid;

    /// <summary>
    /// Returns the live object, not a snapshot. Later copies are visible through it, and any change
    /// a caller makes alters what a later paste sends or what getLastCopiedConfigText reports.
    /// </summary>
    public CopiedConfigurationData _getLastCopiedConfigurationData()
    {
        return this.copiedConfigurationData;
    }

    /// <summary>
    /// The analyzer string is rebuilt only on renderUpdate calls with generateText set. Between
    /// those calls this returns the last built text, even after the target fields have been reset.
    /// </summary>
    public string getAnalyzerTargetString()
    {
        return this.analyzerTarget.analyzerText;
    }

    /// <summary>
    /// Holds the labelled hotkeys built by handleQuickActions, including their colour tags. It is
    /// cleared and rebuilt only when text generation is on.
    /// </summary>
    public string getQuickActionsString()
    {
        return this.analyzerTarget.quickActionsText;
    }

    /// <summary>
    /// Non-empty only when the last text-generating call hit a pipe whose segment holds more than
    /// one element. Otherwise it stays at the empty string set during the text reset.
    /// </summary>
    public string getWarningString()
    {
        return this.analyzerTarget.warningText;
    }

    // analyzer grabbed content
    private static string analyzer_noTargetText = "POT_HH_TABLET_NO_TARGET";

    // data folder analyzer
    private static int[] signalGridData = new int[512];
    /// <summary>
    /// Thirteen display rows, filled in order from the 512-entry signalGridData buffer for a data
    /// cable or from a data source's 20 configured entries. Qualifying entries beyond the
    /// thirteenth are not shown; they raise uiSignalGrid_hasHiddenData instead.
    /// </summary>
    private static SignalGridHelper[] uiSignalGridData = new SignalGridHelper[13];
    /// <summary>
    /// Set when a fourteenth qualifying signal was found, which stops the scan. It is cleared only
    /// at the start of text-generating calls.
    /// </summary>
    private static bool uiSignalGrid_hasHiddenData = false;
    /// <summary>
    /// One display row. For a data cable, signalIdx is the position in the cable buffer; for a data
    /// source, it is the index stored in the source's own configuration. signal is the value at
    /// that entry.
    /// </summary>
    public struct SignalGridHelper
    {
        public int signalIdx;
        public int signal;

        /// <summary>
        /// Zeroes the row. handleAnalyzerData calls this on every row before refilling, so rows
        /// past the last filled one read as index 0 with value 0.
        /// </summary>
        public void reset()
        {
            this.signalIdx = 0;
            this.signal = 0;
        }
    }

    /// <summary>
    /// Returns the static array itself. Its rows reflect only the most recent text-generating
    /// analysis, and a consumer can use getUISignalData_hasHiddenData to tell whether any signals
    /// were left out.
    /// </summary>
    public SignalGridHelper[] getUISignalData()
    {
        return CharacterTabletUsabilityManager.uiSignalGridData;
    }

    public bool getUISignalData_hasHiddenData()
    {
        return CharacterTabletUsabilityManager.uiSignalGrid_hasHiddenData;
    }

    /// <summary>
    /// Static snapshot of the data memory currently aimed at. It is filled whenever the target is a
    /// data memory, whether or not text is generated, but it is reset only at the start of
    /// text-generating calls.
    /// </summary>
    private static DataMemoryHelper dataMemoryHelper = new DataMemoryHelper();
    public class DataMemoryHelper
    {
        /// <summary>
        /// Tells a consumer whether the slot indices below belong to the current target. reset sets
        /// it false, and only the data-memory branch of handleAnalyzerData sets it true.
        /// </summary>
        public bool targetIsDataMemory = false;
        public int signalIdx_input = 0;
        public int signalIdx_output = 0;
        public int signalIdx_reset = 0;

        /// <summary>
        /// Clears the flag and all three slot indices to zero, so a stale target cannot look like a
        /// data memory after the next text rebuild.
        /// </summary>
        public void reset()
        {
            this.targetIsDataMemory = false;
            this.signalIdx_input = 0;
            this.signalIdx_output = 0;
            this.signalIdx_reset = 0;
        }
    }

    public DataMemoryHelper getDataMemoryHelper()
    {
        return CharacterTabletUsabilityManager.dataMemoryHelper;
    }

    /// <summary>
    /// Static snapshot of the aimed-at data processor's left and right input slots, operator,
    /// output slot and optional sleep condition. It is filled from the entity's controls each time
    /// the processor is analysed.
    /// </summary>
    private static DataProcessorHelper dataProcessorHelper = new DataProcessorHelper();
    public class DataProcessorHelper
    {
        public bool targetIsDataProcessor = false;
        public int slotValue_input_left = 0;
        /// <summary>
        /// Operator byte copied unchanged from the controls struct; this class does not interpret
        /// it.
        /// </summary>
        public byte dsOperator = 0;
        public int slotValue_input_right = 0;
        public int slotValue_output = 0;
        /// <summary>
        /// Derived by comparing the controls' sleepStateCondition_isEnabled with IOBool.iotrue. The
        /// three sleep fields below are copied whether or not this is true.
        /// </summary>
        public bool hasSleepEnabled = false;
        public int slotValue_sleep_left = 0;
        public byte dsSleepOperator = 0;
        public int slotValue_sleep_right = 0;

        /// <summary>
        /// Returns every field to false or zero. handleAnalyzerData calls this before each text
        /// rebuild.
        /// </summary>
        public void reset()
        {
            this.targetIsDataProcessor = false;
            this.slotValue_input_left = 0;
            this.dsOperator = 0;
            this.slotValue_input_right = 0;
            this.slotValue_output = 0;
            this.hasSleepEnabled = false;
            this.slotValue_sleep_left = 0;
            this.dsSleepOperator = 0;
            this.slotValue_sleep_right = 0;
        }
    }

    public DataProcessorHelper getDataProcessorHelper()
    {
        return CharacterTabletUsabilityManager.dataProcessorHelper;
    }

    /// <summary>
    /// Static snapshot filled from a DataCompare entity's controls, including its output type and
    /// output value, when such an entity is analysed.
    /// </summary>
    private static DataEvaluatorHelper dataEvaluatorHelper = new DataEvaluatorHelper();
    public class DataEvaluatorHelper
    {
        public bool targetIsDataEvaluator = false;
        public int slotValue_input_left = 0;
        public byte dsOperator = 0;
        public int slotValue_input_right = 0;
        public int slotValue_output = 0;
        /// <summary>
        /// outputType and outputValue are copied unchanged from the controls' outputType and
        /// outputSlot_value; nothing here interprets them.
        /// </summary>
        public byte outputType = 0;
        public int outputValue = 0;

        public void reset()
        {
            this.targetIsDataEvaluator = false;
            this.slotValue_input_left = 0;
            this.dsOperator = 0;
            this.slotValue_input_right = 0;
            this.slotValue_output = 0;
            this.outputType = 0;
            this.outputValue = 0;
        }
    }

    public DataEvaluatorHelper getDataEvaluatorHelper()
    {
        return CharacterTabletUsabilityManager.dataEvaluatorHelper;
    }
    // end

    public class CopiedConfigurationData
    {
        /// <summary>
        /// Stays false until the first successful copy. While false, a paste reports error 1022 and
        /// getLastCopiedConfigText returns the "None" text.
        /// </summary>
        public bool anyConfigSet = false;
        /// <summary>
        /// Says which group of fields below belongs to the last copy. Paste requires it to equal
        /// the target template's type. A copy overwrites only its own type's fields, so fields of
        /// other types keep whatever an earlier copy left in them.
        /// </summary>
        public BuildableObjectTemplate.BuildableObjectType configType;
        // AutoProducer
        public AutoProducerDataSystemControls autoProducer_dcs;
        // Battery
        public BatteryDataSystemControls battery_dcs;
        // Burner Generator
        public BurnerGeneratorDataSystemControls burnerGenerator_dcs;
        // Conveyor
        public ConveyorDataSystemControls conveyor_dcs;
        // Data Compare
        public DataCompareEntityDataSystemControls dataCompare_dcs;
        // Data Memory Unit
        public DataMemoryEntityDataSystemControls dataMemory_dcs;
        // Data Processor
        public DataProcessingEntityDataSystemControls dataProcessor_dcs;
        // Data Source
        public int[] dataSource_signalIdxArray = new int[20];
        /// <summary>
        /// Both data-source arrays have 20 entries. Copy reads System.Math.Min of their lengths,
        /// which is 20, from the entity, and paste sends both arrays whole in a
        /// ConfigureDataSourceEvent.
        /// </summary>
        public int[] dataSource_signalValueArray = new int[20];
        /// <summary>
        /// Captured on copy and sent on paste only when the template's dataSourceEntity_mode is 1.
        /// For other modes it keeps its previous value and is ignored.
        /// </summary>
        public bool dataSource_broadcastState = false;
        // Door
        public DoorDataSystemControls door_dcs;
        // Drone Miner
        public DroneMinerDataSystemControls droneMiner_dcs;
        // Light
        public LightDataSystemControls light_dcs;
        // Loader
        public bool loader_isInput = false;
        /// <summary>
        /// A null filter is sent as id 0 in the SetLoaderConfig event on paste and is shown as
        /// "None" by getLastCopiedConfigText.
        /// </summary>
        public ItemTemplate loader_filterTemplate = null;
        public LoaderDataSystemControls loader_dcs;
        // Conveyor Balancer
        public int conveyorBalancer_inputPriority = 2;
        /// <summary>
        /// Both priorities start at 2. getLastCopiedConfigText shows 2 as "Balanced", 0 as "Left"
        /// and 1 as "Right", and any other value as an empty label.
        /// </summary>
        public int conveyorBalancer_outputPriority = 2;
        // Low Voltage Generator
        public LvgGeneratorDataSystemControls lvgGenerator_dcs;
        // Ore Vein Miner
        public OreVeinMinerDataSystemControls oreVeinMiner_dcs;
        // Producer
        public CraftingRecipe producer_craftingRecipe = null;
        /// <summary>
        /// Read from the producer alongside its recipe. On paste, both are carried by one
        /// ProducerSetTaskEvent, and a null recipe is sent as id 0.
        /// </summary>
        public ProducerDataSystemControls producer_dcs;
        // Pump
        public PumpDataSystemControls pump_dcs;
        // Pumpjack
        public PumpjackDataSystemControls pumpjack_dcs;
        // Solar Panel
        public SolarPanelDataSystemControls solarPanel_dcs;
        // Transformer
        public TransformerDataSystemControls transformer_dcs;
        // Pipe Loader
        public bool pipeLoader_isInput = false;
        /// <summary>
        /// As with the item loader, a null element filter is sent as id 0 on paste.
        /// </summary>
        public ElementTemplate pipeLoader_filterTemplate = null;
    }

    /// <summary>
    /// The aimed-at target for one renderUpdate call, together with the text built for it. The
    /// target fields are cleared each call; the text fields persist.
    /// </summary>
    public class AnalyzerTarget
    {
        /// <summary>
        /// Clears only the target and orientation. The three text fields are left alone so the
        /// getters can keep serving them on frames where generateText is false.
        /// </summary>
        public void reset()
        {
            this.boGO_target = null;
            this.bot_target = null;
            this.orientationY = 0;
            this.orientationUnlocked = Quaternion.identity;
        }

        /// <summary>
        /// The game object the ray actually hit. It is assigned before the walkway-parent
        /// substitution in handleAnalyzerData, so for an intra-walkway piece it holds the piece,
        /// not its parent.
        /// </summary>
        public BuildableObjectGO boGO_target = null;
        /// <summary>
        /// Set from a terrain block's parent template or from the building-part lookup for terrain
        /// hits. It is replaced with boGO_target's template whenever a game object was found. Null
        /// makes handleQuickActions grey everything out.
        /// </summary>
        public BuildableObjectTemplate bot_target = null;
        /// <summary>
        /// Full rotation, recorded only for templates that allow rotation and can rotate around the
        /// X axis. It is snapped to the nearest right angle before being applied to the build
        /// settings.
        /// </summary>
        public Quaternion orientationUnlocked = Quaternion.identity;
        /// <summary>
        /// Recorded from buildOrientation for rotatable templates that cannot rotate around X. It
        /// is reduced modulo 4 when applied; for example, 6 becomes 2.
        /// </summary>
        public int orientationY = 0;

        // used analyzer
        public string analyzerText = "";
        public string quickActionsText = "";
        public string warningText = "";
    }

    /// <summary>
    /// Order is required: handleAnalyzerData fills the target that handleQuickActions reads, and
    /// the reset afterwards makes a frame whose ray hits nothing start with null targets. With
    /// generateText false, target detection and button handling still run; only the strings and
    /// signal rows are skipped.
    /// </summary>
    public void renderUpdate(Character clientCharacter, bool generateText)
    {
        this.handleAnalyzerData(clientCharacter, generateText);
        this.handleQuickActions(clientCharacter, generateText);

        // reset analyzer info
        this.analyzerTarget.reset();
    }

    /// <summary>
    /// Resolves the aimed-at object into analyzerTarget. Targeting fields are always updated, while
    /// text, signal rows and some helpers depend on generateText. Branches append to analyzerText,
    /// so the name comes first and the detail lines follow.
    /// </summary>
    private void handleAnalyzerData(Character clientCharacter, bool generateText)
    {
        // Clearing happens only when text will be rebuilt. With generateText false, the previous
        // strings, signal rows and hidden flag stay as they were last built.
        if(generateText)
        {
            // reset analyzer info
            this.analyzerTarget.analyzerText = "";
            this.analyzerTarget.quickActionsText = "";
            this.analyzerTarget.warningText = "";

            // reset data folder helpers
            for(int i = 0; i < CharacterTabletUsabilityManager.uiSignalGridData.Length; ++i)
            {
                // reset is called on the array element itself, which changes the stored struct.
                // Copying the element to a local first would clear only the copy.
                CharacterTabletUsabilityManager.uiSignalGridData[i].reset();
            }
            CharacterTabletUsabilityManager.uiSignalGrid_hasHiddenData = false;
            
            // The data-device helpers are cleared here, but the branches further down fill them
            // even when generateText is false. On non-text calls, a helper can therefore keep
            // values from an earlier target.
            CharacterTabletUsabilityManager.dataMemoryHelper.reset();
            CharacterTabletUsabilityManager.dataProcessorHelper.reset();
            CharacterTabletUsabilityManager.dataEvaluatorHelper.reset();
        }

        int hitLayer;
        RaycastHit hitInfo;
        // Casts a ray of up to 16 units. A return of -1 means nothing was hit, which leads to the
        // no-target text in the final else branch.
        hitLayer = clientCharacter.renderCharacter.getDefaultRaycastTarget(16f, out hitInfo, 0, 0);
        if(hitLayer != -1)
        {
            // Terrain hits are resolved again at voxel level so that the block's own data can be
            // read.
            if (hitLayer == GlobalStaticCache.s_Layer_Terrain)
            {
                Vector3Int posWorld;
                int minDuraRemaining;
                // This overwrites hitLayer and hitInfo. Only posWorld is used afterwards: it
                // supplies the terrain byte, the chunk and the block index that the
                // additional-data lookup below needs.
                hitLayer = clientCharacter.renderCharacter.getVoxelInteractionTarget(16f, out posWorld, out minDuraRemaining, out hitInfo, 0, 0);
                byte terrainType = ChunkManager.getTerrainDataForWorldCoord(posWorld[0], posWorld[1], posWorld[2], out Chunk chunk, out uint blockIdx);

                if (terrainType != 0) // 0 == Air
                {
                    // Used or grabbed content
                    if (terrainType >= 128)
                    {
                        if (generateText)
                        {
                            this.analyzerTarget.analyzerText += PoMgr._po("CT_BUILDING_BLOCK", "Building Block");
                        }
                        // Terrain bytes of 128 and above index the building-part lookup table by
                        // their own value; for example, byte 130 reads entry 130. The result
                        // becomes the quick-action target, but no game object is set, so
                        // boGO_target stays null.
                        this.analyzerTarget.bot_target = ItemTemplateManager.getBuildableObjectTemplate(GameRoot.BuildingPartIdxLookupTable.table[(int)terrainType]);
                    }
                    else
                    {
                        // Bytes from 1 to 127 are mapped to a terrain block template by their byte
                        // index. Its name is shown, and its parent template can become the
                        // quick-action target.
                        TerrainBlockType terrainBlockTemplate = ItemTemplateManager.getTerrainBlockTemplateByByteIdx(terrainType);

                        // grabbing target
                        if (terrainBlockTemplate.yieldItemOnDig_template != null && terrainBlockTemplate.yieldItemOnDig_template.buildableObjectTemplate != null && terrainBlockTemplate.parentBOT != null)
                        {
                            // All three checks must pass. If the dug item has no buildable
                            // template or the block has no parent template, bot_target stays null
                            // and every quick action is greyed out for this block.
                            this.analyzerTarget.bot_target = terrainBlockTemplate.parentBOT;
                        }

                        if (generateText)
                        {
                            this.analyzerTarget.analyzerText += PoMgr._po("CT_ELEMENT", "Element: {0}", terrainBlockTemplate.name);
                        }

                        // AdditionalData
                        Chunk.AdditionalBlockData blockData = new Chunk.AdditionalBlockData();
                        // The block data is read without changing it. Ore and ore-vein lines need
                        // both the matching data type and the matching template flag, so a
                        // RawMineable block without the Ore flag adds no line.
                        if (chunk.getAdditionalBlockDataForBlockIdx_readOnly(blockIdx, ref blockData))
                        {
                            if (blockData.type == Chunk.AdditionalBlockDataTypes.RawMineable &&
                                terrainBlockTemplate.flags.HasFlagNonAlloc(TerrainBlockType.TerrainTypeFlags.Ore))
                            {
                                // ore
                                if (generateText)
                                {
                                    this.analyzerTarget.analyzerText += "\n" + PoMgr._po("CT_ORE_LEFT", "Ore left: {0}", blockData.oreYieldLeft);
                                }
                            }
                            else if (blockData.type == Chunk.AdditionalBlockDataTypes.Reservoir)
                            {
                                Chunk.ReservoirData reservoirData = new Chunk.ReservoirData();
                                // The reservoir is looked up by chunk id and the block's
                                // relatedId. On failure, a warning is logged and no content line
                                // is added, but the element name already appended stays.
                                if (ChunkManager.chunks_getReservoirData(chunk.chunkId, blockData.relatedId, ref reservoirData) == IOBool.iotrue)
                                {
                                    ReservoirTemplate reservoirTemplate = ItemTemplateManager.getReservoirTemplate(reservoirData.reservoirTypeId);
                                    if (generateText)
                                    {
                                        // The remaining content is converted with toLiter and
                                        // followed by the name of the reservoir template's
                                        // element.
                                        this.analyzerTarget.analyzerText += "\n" + PoMgr._po("CT_RESERVOIR_CONTENT", "Content: {0} {1}", reservoirData.contentLeft.toLiter(), reservoirTemplate.elementTemplate.name);
                                    }
                                }
                                else
                                {
                                    Debug.LogWarning("ChunkManager.chunks_populateReservoirData: failed to get reservoir data. c: " + chunk.chunkId + ", r:" + blockData.relatedId);
                                }
                            }
                            else if (blockData.type == Chunk.AdditionalBlockDataTypes.OreVein &&
                                terrainBlockTemplate.flags.HasFlagNonAlloc(TerrainBlockType.TerrainTypeFlags.OreVeinMineable))
                            {
                                // ore vein
                                if (generateText)
                                {
                                    this.analyzerTarget.analyzerText += "\n" + PoMgr._po("CT_ORE_LEFT", "Ore left: {0}", blockData.oreYieldLeft);
                                }
                            }
                            else if (blockData.type == Chunk.AdditionalBlockDataTypes.OreVein_requiresFracking &&
                                terrainBlockTemplate.flags.HasFlagNonAlloc(TerrainBlockType.TerrainTypeFlags.OreVeinCore))
                            {
                                // ore vein that needs to be mined
                                if (generateText)
                                {
                                    this.analyzerTarget.analyzerText += "\n" + PoMgr._po("CT_ORE_LEFT_CORE", "Requires fracking.");
                                }
                            }
                        }
                    }
                }
                else if (generateText)
                {
                    // The no-target key is hashed to 64 bits and looked up in POT_texts. The same
                    // lookup appears for air, for unusable game objects and for a ray that hits
                    // nothing.
                    this.analyzerTarget.analyzerText += POT_texts.getString(GameRoot.generateStringHash64(CharacterTabletUsabilityManager.analyzer_noTargetText));
                }
            }
            else
            {
                // For a non-terrain hit, the search walks up from the collider's object to the
                // nearest BuildableObjectGO. A collider outside any building yields null and ends
                // in the no-target text.
                GameObject hitObject = hitInfo.collider.gameObject;
                BuildableObjectGO boGO = hitObject.GetComponentInParent<BuildableObjectGO>();
                ProducerGO producerGO; // used for the recipe
                LoaderGO loaderGO; // used for the loader data
                PipeLoaderGO pipeLoaderGO; // used for the pipe loader data
                ConveyorBalancerGO conveyorBalancerGO;
                DataCableGO dataCableGO;

                // used for copy target
                this.analyzerTarget.boGO_target = boGO;

                if (boGO != null && boGO is WalkwayGO && ((WalkwayGO)boGO).intraWalkwayParent != null)
                {
                    // intra-walkway piece is not to be exposed, use parent walkway instead
                    boGO = ((WalkwayGO)boGO).intraWalkwayParent;
                }

                // Objects tagged for dissolving and those with entity id 0 are treated as no
                // target for text and analysis. boGO_target was still set above, and its template
                // is still copied into bot_target after this block.
                if (boGO != null && hitObject.tag != "BUILDING_PLACEHOLDER_DISSOLVE" && boGO.relatedEntityId != 0U)
                {
                    // The placement grid is fed only in equipment mode 1, and only while the
                    // character is not aiming at a screen panel.
                    if(clientCharacter.clientData.getEquipmentMode() == 1)
                    {
                        if (ScreenPanelRaycaster.isClientCharacterLookingAtScreenPanel() == false)
                        {
                            if(this.helperGrid == null)
                            {
                                this.helperGrid = PlacementHelperGrid.InstantiatePlacementGridForTablet();
                            }
                            this.helperGrid.OnBuildableObjectCollision(boGO, hitInfo.point, hitInfo.normal);
                        }
                    }

                    // Orientation is captured only for rotatable templates. Copy Target and Copy
                    // Target With Settings later apply the matching field to the client's build
                    // orientation.
                    if (boGO.template.rotationAllowed)
                    {
                        // used for copy target
                        if (!boGO.template.canBeRotatedAroundXAxis)
                        {
                            this.analyzerTarget.orientationY = (int)boGO.buildOrientation;
                        }
                        else
                        {
                            this.analyzerTarget.orientationUnlocked = boGO.transform.rotation;
                        }
                    }

                    // used analyzer
                    if (boGO is WorldDecorMineAbleGO)
                    {
                        BuildableEntity.BuildableEntityGeneralData bedData = new BuildableEntity.BuildableEntityGeneralData();
                        if (BuildingManager.buildingManager_getBuildableEntityGeneralData(boGO.relatedEntityId, ref bedData) == IOBool.iotrue)
                        {
                            BuildableObjectTemplate botT = ItemTemplateManager.getBuildableObjectTemplate(bedData.buildableObjectTemplateId);
                            ItemTemplate itemT = botT.parentItemTemplate;
                            if (generateText)
                            {
                                this.analyzerTarget.analyzerText += itemT.name;

                                // Yields are joined with ", ". With the default CT_MINING_YIELD
                                // format, yields of 2 of item A and 5 of item B read "2 A, 5 B",
                                // and the list is then wrapped as "Yields: ..." on its own line.
                                if(botT.worldDecor_miningYield.Length > 0)
                                {
                                    string yieldString = "";
                                    bool first = true;
                                    foreach(BuildableObjectTemplate.WorldDecorMiningYield wdmy in botT.worldDecor_miningYield)
                                    {
                                        yieldString += (first ? "" : ", ");
                                        yieldString += PoMgr._po("CT_MINING_YIELD", "{0} {1}", wdmy.amount, wdmy.itemTemplate.name);
                                        // first only suppresses the separator before the first
                                        // entry. After the first pass it stays false for the rest
                                        // of the loop.
                                        if (first)
                                        {
                                            first = false;
                                        }
                                    }
                                    this.analyzerTarget.analyzerText += "\n" + PoMgr._po("CT_YIELD", "Yields: {0}", yieldString);
                                }
                            }
                        }
                    }
                    else
                    {
                        // For all other buildings, the item name is appended first. The else-if
                        // chain below then picks the first matching entity type, so the pipe check
                        // takes precedence over the later checks and at most one detail branch
                        // runs.
                        ItemTemplate itemT = (boGO.template.parentItemTemplate);
                        if(generateText)
                        {
                            this.analyzerTarget.analyzerText += itemT.name;
                        }

                        // check if it is a pipe
                        if (EntityManager.checkForEntityType(boGO.relatedEntityId, EntityTypes.FluidBox) || EntityManager.checkForEntityType(boGO.relatedEntityId, EntityTypes.DraggableFluidPipeJunction))
                        {
                            // used analyzer: contents and pipe mixing
                            ulong elementTemplateIdOut = 0;
                            // These out values are filled by the native call below and read only
                            // when it returns iotrue. A failed call leaves just the building name
                            // in the text.
                            float amountOut = 0.0f;
                            uint additionalElementCountOut = 0;
                            float additionalElementAmountOut = 0.0f;
                            uint amountDifferentElementsInSegment = 0;
                            ulong elementInSegment01 = 0;
                            ulong elementInSegment02 = 0;
                            if (CharacterTabletUsabilityManager.fluidBoxManager_getHandheldData(boGO.relatedEntityId, ref elementTemplateIdOut, ref amountOut, ref additionalElementCountOut, ref additionalElementAmountOut, ref amountDifferentElementsInSegment, ref elementInSegment01, ref elementInSegment02) == IOBool.iotrue)
                            {
                                // An element id of 0 or an amount of zero or less is shown as
                                // "(Empty)", and the mixing check below is skipped.
                                if (elementTemplateIdOut == 0 || amountOut <= 0.0f)
                                {
                                    if (generateText)
                                    {
                                        this.analyzerTarget.analyzerText += " " + PoMgr._po("CT_PIPE_EMPTY", "(Empty)");
                                    }
                                }
                                else
                                {
                                    ElementTemplate et = ItemTemplateManager.getElementTemplate(elementTemplateIdOut);
                                    if(generateText)
                                    {
                                        // The main element's amount is shown with toLiter and the
                                        // element name in parentheses, directly after the pipe's
                                        // name.
                                        this.analyzerTarget.analyzerText += " " + PoMgr._po("CT_PIPE_CONTENT", "({0} {1})", amountOut.toLiter(2, 1, 0, true), et.name);
                                        if (additionalElementCountOut > 0)
                                        {
                                            // _pop picks the singular or plural form from the
                                            // count cast to long. The count is also passed again
                                            // as a format argument, alongside the additional
                                            // amount in litres.
                                            this.analyzerTarget.analyzerText += " " + PoMgr._pop("CT_PIPE_ADDITIONAL_CONTENT", "Also contains {0} of {1} other element.", "Also contains {0} of {1} other elements.", (long)additionalElementCountOut, additionalElementAmountOut.toLiter(2, 1, 0, true), additionalElementCountOut);
                                        }
                                        // The warning needs more than one distinct element in the
                                        // segment. It is assigned rather than appended, so it
                                        // replaces the empty value set in the text reset.
                                        if(amountDifferentElementsInSegment > 1)
                                        {
                                            ElementTemplate et01 = ItemTemplateManager.getElementTemplate(elementInSegment01);
                                            ElementTemplate et02 = ItemTemplateManager.getElementTemplate(elementInSegment02);

                                            this.analyzerTarget.warningText = PoMgr._po("CT_PIPE_FLUID_MIXING", "This pipe segment contains multiple different elements, this will break fluid flow as a whole and you should fix what caused it and then flush the segment (can be done with the plumber tool).");

                                            // With exactly two elements, both are named. With
                                            // more, two are named and the rest are counted; for
                                            // example, 5 elements read as the two names plus "3
                                            // other element(s)".
                                            if (amountDifferentElementsInSegment == 2)
                                            {
                                                this.analyzerTarget.warningText += " " + PoMgr._po("CT_PIPE_FLUID_MIXING_CONTENT", "Segment contains {0} and {1}.", et01.name, et02.name);
                                            }
                                            else
                                            {
                                                this.analyzerTarget.warningText += " " + PoMgr._po("CT_PIPE_FLUID_MIXING_CONTENTS", "Segment contains {0}, {1} and {2} other element(s).", et01.name, et02.name, (amountDifferentElementsInSegment - 2));
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (EntityManager.checkForEntityType(boGO.relatedEntityId, EntityTypes.AutoProducer))
                        {
                            // used analyzer: recipe
                            producerGO = boGO as ProducerGO;
                            // This branch is chosen by the AutoProducer entity type, but the
                            // object is cast to ProducerGO. If the cast yields null, no recipe
                            // line is added.
                            if (producerGO != null)
                            {
                                ProducerPollingUpdateData ppd = new ProducerPollingUpdateData();
                                // The polling query is made with null buffers and zero sizes, so
                                // only scalar fields such as craftingRecipeId are filled, and only
                                // that id is used here.
                                if (ProducerGO.producerEntity_queryPollingData(producerGO.relatedEntityId, ref ppd, null, 0u, null, 0u) == IOBool.iotrue)
                                {
                                    // A recipe id of 0 is shown as "Recipe: None". A non-zero id
                                    // with no matching recipe adds no line at all.
                                    if (ppd.craftingRecipeId == 0)
                                    {
                                        if (generateText)
                                        {
                                            this.analyzerTarget.analyzerText += "\n" + PoMgr._po("CT_RECIPE_NONE", "Recipe: None");
                                        }
                                    }
                                    else
                                    {
                                        CraftingRecipe craftingRecipe = ItemTemplateManager.getCraftingRecipeById(ppd.craftingRecipeId);
                                        if (craftingRecipe != null)
                                        {
                                            if (generateText)
                                            {
                                                this.analyzerTarget.analyzerText += "\n" + PoMgr._po("CT_RECIPE", "Recipe: {0}", craftingRecipe.name);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (EntityManager.checkForEntityType(boGO.relatedEntityId, EntityTypes.Loader))
                        {
                            // used analyzer: loader stuff
                            loaderGO = boGO as LoaderGO;
                            if (loaderGO != null)
                            {
                                if (generateText)
                                {
                                    string isInput = PoMgr._po("CT_LOADER_INPUT", "Input");
                                    // The label defaults to Input and switches to Output when the
                                    // loader is not an input loader. A null filter is shown with
                                    // the "None" text.
                                    if (!loaderGO.isInputLoader())
                                    {
                                        isInput = PoMgr._po("CT_LOADER_OUTPUT", "Output");
                                    }

                                    string filterName = PoMgr._po("CT_LOADER_NO_FILTER", "None");
                                    ItemTemplate itemTemplateFilter = loaderGO.getLastSetFilterTemplate();
                                    if (itemTemplateFilter != null)
                                    {
                                        filterName = itemTemplateFilter.name;
                                    }
                                    this.analyzerTarget.analyzerText += "\n" + PoMgr._po("CT_LOADER_FILTER", "{0} / Filter: {1}", isInput, filterName);
                                }
                            }
                        }
                        else if (EntityManager.checkForEntityType(boGO.relatedEntityId, EntityTypes.PipeLoader))
                        {
                            // used analyzer: pipe loader stuff
                            pipeLoaderGO = boGO as PipeLoaderGO;
                            if (pipeLoaderGO != null)
                            {
                                if (generateText)
                                {
                                    // The pipe-loader labels follow the item loader's pattern, but
                                    // with their own translation keys and an element filter
                                    // instead of an item filter.
                                    string isInput = PoMgr._po("CT_PIPE_LOADER_INPUT", "Input");
                                    if (!pipeLoaderGO.isInputLoader())
                                    {
                                        isInput = PoMgr._po("CT_PIPE_LOADER_OUTPUT", "Output");
                                    }

                                    string filterName = PoMgr._po("CT_PIPE_LOADER_NO_FILTER", "None");
                                    ElementTemplate elementTemplateFilter = pipeLoaderGO.getLastSetFilterTemplate();
                                    if (elementTemplateFilter != null)
                                    {
                                        filterName = elementTemplateFilter.name;
                                    }
                                    this.analyzerTarget.analyzerText += "\n" + PoMgr._po("CT_PIPE_LOADER_FILTER", "{0} / Filter: {1}", isInput, filterName);
                                }
                            }
                        }
                        else if (EntityManager.checkForEntityType(boGO.relatedEntityId, EntityTypes.ConveyorBalancer))
                        {
                            // used analyzer: conveyor balancer stuff
                            conveyorBalancerGO = boGO as ConveyorBalancerGO;
                            if (conveyorBalancerGO != null)
                            {
                                if (generateText)
                                {
                                    // In the analyzer, priority 0 is Left, 1 is Right and any
                                    // other value is Balanced. getLastCopiedConfigText instead
                                    // shows values other than 0, 1 and 2 as empty.
                                    int input = conveyorBalancerGO.getInputPriority();
                                    int output = conveyorBalancerGO.getOutputPriority();

                                    string inputState = PoMgr._po("CT_BALANCER_BALANCED", "Balanced");
                                    string outputState = inputState;
                                    if(input == 0)
                                    {
                                        inputState = PoMgr._po("CT_BALANCER_INPUT_LEFT", "Left");
                                    }
                                    else if(input == 1)
                                    {
                                        inputState = PoMgr._po("CT_BALANCER_INPUT_RIGHT", "Right");
                                    }
                                    if (output == 0)
                                    {
                                        outputState = PoMgr._po("CT_BALANCER_OUTPUT_LEFT", "Left");
                                    }
                                    else if (output == 1)
                                    {
                                        outputState = PoMgr._po("CT_BALANCER_OUTPUT_RIGHT", "Right");
                                    }
                                    // The priorities are appended with no line break. The format
                                    // begins with ", " so that it continues the building name on
                                    // the same line.
                                    this.analyzerTarget.analyzerText += PoMgr._po("CT_BALANCER_PRIORITIES", ", Priorities:\nInput: {0} / Output: {1}", inputState, outputState);
                                }
                            }
                        }
                        else if (EntityManager.checkForEntityType(boGO.relatedEntityId, EntityTypes.DataCable))
                        {
                            dataCableGO = boGO as DataCableGO;
                            if (dataCableGO != null)
                            {
                                if(generateText)
                                {
                                    // The native query fills the shared 512-int buffer with the
                                    // cable's signals as of the last processed lockstep tick. Each
                                    // signal's value sits at its own index in the buffer.
                                    CharacterTabletUsabilityManager.dataCableEntity_querySignalData(dataCableGO.relatedEntityId, GameRoot.LastProcessedLockstepTickId, CharacterTabletUsabilityManager.signalGridData, (uint)CharacterTabletUsabilityManager.signalGridData.Length);
                                    int c = 0;
                                    // Only non-zero entries are listed, in index order. For
                                    // example, non-zero values at indexes 3 and 40 become rows (3,
                                    // value) and (40, value). A fourteenth non-zero entry sets the
                                    // hidden flag and stops the scan.
                                    for (int i = 0; i < CharacterTabletUsabilityManager.signalGridData.Length; ++i)
                                    {
                                        if(CharacterTabletUsabilityManager.signalGridData[i] != 0)
                                        {
                                            if(c >= CharacterTabletUsabilityManager.uiSignalGridData.Length)
                                            {
                                                CharacterTabletUsabilityManager.uiSignalGrid_hasHiddenData = true;
                                                break;
                                            }
                                            CharacterTabletUsabilityManager.uiSignalGridData[c].signalIdx = i;
                                            CharacterTabletUsabilityManager.uiSignalGridData[c].signal = CharacterTabletUsabilityManager.signalGridData[i];
                                            ++c;
                                        }
                                    }
                                    // When c is 0, every one of the 512 entries was zero, and the
                                    // text says signals with value 0 are hidden. Otherwise only a
                                    // header is appended and the rows carry the values.
                                    if (c == 0)
                                    {
                                        this.analyzerTarget.analyzerText += PoMgr._po("CT_SIGNALS_NONE", ", Signals: None (hidden if 0)");
                                    }
                                    else
                                    {
                                        this.analyzerTarget.analyzerText += PoMgr._po("CT_SIGNALS_HEADER", ", Signals:");
                                    }
                                }
                            }
                        }
                        else if (EntityManager.checkForEntityType(boGO.relatedEntityId, EntityTypes.DataSource))
                        {
                            DataSourceGO dataSourceGO = boGO as DataSourceGO;
                            if (dataSourceGO != null)
                            {
                                if (generateText)
                                {
                                    // Fresh 20-entry arrays are filled on each text-generating
                                    // call by passing iotrue, which reads the source's
                                    // configuration. These arrays are separate from
                                    // copiedConfigurationData's.
                                    int[] siArray = new int[20];
                                    int[] svArray = new int[20];
                                    DSF_DataSource.dataSourceEntity_ioDSC(dataSourceGO.relatedEntityId, siArray, svArray, 20, IOBool.iotrue);
                                    byte broadcastState = 0;
                                    DSF_DataSource.dataSourceEntity_getBroadcastState(dataSourceGO.relatedEntityId, ref broadcastState);

                                    int c = 0;
                                    for (int i = 0; i < 20; ++i)
                                    {
                                        // Entries whose index equals int.MaxValue are skipped. A
                                        // kept row stores the entry's own signal index and value,
                                        // so rows keep the source's order, not index order.
                                        if (siArray[i] != int.MaxValue)
                                        {
                                            if(c >= CharacterTabletUsabilityManager.uiSignalGridData.Length)
                                            {
                                                CharacterTabletUsabilityManager.uiSignalGrid_hasHiddenData = true;
                                                break;
                                            }
                                            CharacterTabletUsabilityManager.uiSignalGridData[c].signalIdx = siArray[i];
                                            CharacterTabletUsabilityManager.uiSignalGridData[c].signal = svArray[i];
                                            ++c;
                                        }
                                    }
                                    if (c == 0)
                                    {
                                        this.analyzerTarget.analyzerText += PoMgr._po("CT_SIGNALS_NONE_DATA_SOURCE", ", Signals: None");
                                    }
                                    else
                                    {
                                        this.analyzerTarget.analyzerText += PoMgr._po("CT_SIGNALS_HEADER", ", Signals:");
                                    }
                                }
                            }
                        }
                        else if (EntityManager.checkForEntityType(boGO.relatedEntityId, EntityTypes.DataMemory))
                        {
                            // Passing iotrue reads the memory's slot configuration into the local
                            // struct, the same read mode the copy branches use. The slots are
                            // copied into the static helper whether or not text is generated.
                            DataMemoryEntityDataSystemControls dataMemoryEntityDataSystemControls = new DataMemoryEntityDataSystemControls();
                            DSF_DataMemory.dataMemoryEntity_modifyDSC(boGO.relatedEntityId, IOBool.iotrue, ref dataMemoryEntityDataSystemControls);
                            CharacterTabletUsabilityManager.dataMemoryHelper.targetIsDataMemory = true;
                            CharacterTabletUsabilityManager.dataMemoryHelper.signalIdx_input = dataMemoryEntityDataSystemControls.inputSlot;
                            CharacterTabletUsabilityManager.dataMemoryHelper.signalIdx_output = dataMemoryEntityDataSystemControls.outputSlot;
                            CharacterTabletUsabilityManager.dataMemoryHelper.signalIdx_reset = dataMemoryEntityDataSystemControls.resetSlot;
                            int value = DSF_DataMemory.dataMemoryEntity_getStoredValue(boGO.relatedEntityId);
                            // A stored value of 0 gets its own "0 (None)" text; any other value is
                            // shown as a number. Without generateText, neither line is added.
                            if (generateText && value == 0)
                            {
                                this.analyzerTarget.analyzerText += PoMgr._po("CT_DCS_MEM_NONE", ", Stored value: 0 (None)");
                            }
                            else if (generateText)
                            {
                                this.analyzerTarget.analyzerText += PoMgr._po("CT_DCS_MEM_VAL", ", Stored value: {0}", value);
                            }
                        }
                        else if (EntityManager.checkForEntityType(boGO.relatedEntityId, EntityTypes.DataProcessor))
                        {
                            DataProcessingEntityDataSystemControls dataProcessorEntityDataSystemControls = new DataProcessingEntityDataSystemControls();
                            DSF_DataProcessor.dataProcessorEntity_modifyDSC(boGO.relatedEntityId, IOBool.iotrue, ref dataProcessorEntityDataSystemControls);
                            // Every processor control is mirrored into the static helper on every
                            // call that aims at a processor. Its sleep flag comes from comparing
                            // the controls' IOBool with iotrue.
                            CharacterTabletUsabilityManager.dataProcessorHelper.targetIsDataProcessor = true;
                            CharacterTabletUsabilityManager.dataProcessorHelper.slotValue_input_left = dataProcessorEntityDataSystemControls.leftSlot;
                            CharacterTabletUsabilityManager.dataProcessorHelper.dsOperator = dataProcessorEntityDataSystemControls.dsOperator;
                            CharacterTabletUsabilityManager.dataProcessorHelper.slotValue_input_right = dataProcessorEntityDataSystemControls.rightSlot;
                            CharacterTabletUsabilityManager.dataProcessorHelper.slotValue_output = dataProcessorEntityDataSystemControls.outputSlot;
                            CharacterTabletUsabilityManager.dataProcessorHelper.hasSleepEnabled = dataProcessorEntityDataSystemControls.sleepStateCondition_isEnabled == IOBool.iotrue;
                            CharacterTabletUsabilityManager.dataProcessorHelper.slotValue_sleep_left = dataProcessorEntityDataSystemControls.sleepStateCondition_leftSlot;
                            CharacterTabletUsabilityManager.dataProcessorHelper.dsSleepOperator = dataProcessorEntityDataSystemControls.sleepStateCondition_dsOperator;
                            CharacterTabletUsabilityManager.dataProcessorHelper.slotValue_sleep_right = dataProcessorEntityDataSystemControls.sleepStateCondition_rightSlot;
                        }
                        else if (EntityManager.checkForEntityType(boGO.relatedEntityId, EntityTypes.DataCompare))
                        {
                            DataCompareEntityDataSystemControls dataCompareEntityDataSystemControls = new DataCompareEntityDataSystemControls();
                            DSF_DataCompare.dataCompareEntity_modifyDSC(boGO.relatedEntityId, IOBool.iotrue, ref dataCompareEntityDataSystemControls);
                            // The DataCompare entity fills the evaluator helper, including the
                            // output type and the fixed output value, which are read from
                            // outputSlot_value.
                            CharacterTabletUsabilityManager.dataEvaluatorHelper.targetIsDataEvaluator = true;
                            CharacterTabletUsabilityManager.dataEvaluatorHelper.slotValue_input_left = dataCompareEntityDataSystemControls.leftSlot;
                            CharacterTabletUsabilityManager.dataEvaluatorHelper.dsOperator = dataCompareEntityDataSystemControls.dsOperator;
                            CharacterTabletUsabilityManager.dataEvaluatorHelper.slotValue_input_right = dataCompareEntityDataSystemControls.rightSlot;
                            CharacterTabletUsabilityManager.dataEvaluatorHelper.slotValue_output = dataCompareEntityDataSystemControls.outputSlot;
                            CharacterTabletUsabilityManager.dataEvaluatorHelper.outputType = dataCompareEntityDataSystemControls.outputType;
                            CharacterTabletUsabilityManager.dataEvaluatorHelper.outputValue = dataCompareEntityDataSystemControls.outputSlot_value;
                        }
                    }
                }
                else
                {
                    if (generateText)
                    {
                        this.analyzerTarget.analyzerText += POT_texts.getString(GameRoot.generateStringHash64(CharacterTabletUsabilityManager.analyzer_noTargetText));
                    }
                }
            }
            // Whenever a game object was found, including dissolving ones and intra-walkway
            // pieces, its template replaces bot_target. Terrain hits leave boGO_target null and
            // keep the template chosen above.
            if (this.analyzerTarget.boGO_target != null)
            {
                this.analyzerTarget.bot_target = this.analyzerTarget.boGO_target.template;
            }
        }
        else
        {
            // The ray hit nothing within 16 units. bot_target stays null from the previous reset,
            // so every quick action is greyed out.
            if (generateText)
            {
                this.analyzerTarget.analyzerText += POT_texts.getString(GameRoot.generateStringHash64(CharacterTabletUsabilityManager.analyzer_noTargetText));
            }
        }
    }

    /// <summary>
    /// Turns the target recorded this call into the colour-coded hotkey list and handles the copy,
    /// paste and data-system buttons. Both grey-out flags are decided first, and each action is
    /// then gated by them or by flags derived from them.
    /// </summary>
    private void handleQuickActions(Character clientCharacter, bool generateText)
    {
        // There are two grey-out levels. greyOut_specificActions blocks Copy Target and, through
        // the validity flags, settings copy and paste. greyOut_nothingAtAll blocks the data-system
        // menu.
        bool greyOut_nothingAtAll = false;
        bool greyOut_specificActions = false;
        
        BuildableObjectTemplate bot = this.analyzerTarget.bot_target;
        BuildableObjectGO botGO = this.analyzerTarget.boGO_target;

        // Without a template, both levels are set. The bot null checks further down rely on this,
        // because later code dereferences bot only when one of these flags is false.
        if (bot == null)
        {
            greyOut_specificActions = true;
            greyOut_nothingAtAll = true;
        }
        else
        {
            // Building parts and terrain blocks may be targeted without a game object. Any other
            // type needs a game object that is not dissolving; otherwise everything is greyed out.
            if(bot.type != BuildableObjectTemplate.BuildableObjectType.BuildingPart &&
                bot.type != BuildableObjectTemplate.BuildableObjectType.TerrainBlock)
            {
                if(botGO == null || botGO.gameObject.CompareTag("BUILDING_PLACEHOLDER_DISSOLVE"))
                {
                    greyOut_specificActions = true;
                    greyOut_nothingAtAll = true;
                }
            }
            // A terrain block with a copyable parent template and a true canBeCopiedByTablet keeps
            // Copy Target available even though boGO_target is null. Mineable decor, or templates
            // with canBeCopiedByTablet false, block only the specific actions.
            if (bot.type == BuildableObjectTemplate.BuildableObjectType.WorldDecorMineAble)
            {
                greyOut_specificActions = true;
            }
            if(bot.canBeCopiedByTablet == false)
            {
                greyOut_specificActions = true;
            }
            // A template without a data-system manager can still be copied, but it can never get
            // the data-system menu entry.
            if(bot.hasDataSystemManager == false)
            {
                greyOut_nothingAtAll = true;
            }
        }

        // Set only by a successful Copy Target With Settings press. It both triggers the settings
        // copy later in this method and makes the final block equip the item in copy-with-settings
        // mode.
        bool openManager = false;
        string col_copyTarget_onlyDS = CharacterTabletUsabilityManager.color_greyOut;
        string col_copyTarget_orDS = CharacterTabletUsabilityManager.color_greyOut;
        string col_pasteTarget_toBot = CharacterTabletUsabilityManager.color_greyOut;
        string col_openManager_onlyDS = CharacterTabletUsabilityManager.color_greyOut;
        string col_openManager_orDS = CharacterTabletUsabilityManager.color_greyOut;
        
        // The Copy Target label is available whenever specific actions are not greyed out. Whether
        // the item is in the inventory is checked only when the button is pressed.
        if(greyOut_specificActions == false)
        {
            col_copyTarget_onlyDS = CharacterTabletUsabilityManager.color_available;
        }
        
        // --------------------
        // COPY TARGET (ONLY BUILDING PART)
        // --------------------
        if(GlobalStateManager.checkIfCursorIsRequired(false) == false && GlobalStateManager.getRewiredPlayer0().GetButtonDown("Copy Target") && GlobalStateManager.IsInputFieldFocused() == false)
        {
            // All three button gates must pass: no cursor required, the button pressed this frame,
            // and no text input focused. A blocked target shows error 1018 without changing
            // anything.
            if(greyOut_specificActions == false)
            {
                // Requires at least one of the target's item in the character's inventory.
                // Otherwise error 1004 is shown with the item name, and the orientation and
                // equipped item are left unchanged.
                if (InventoryManager.inventoryManager_countByItemTemplateByPtr(clientCharacter.inventoryPtr, bot.parentItemTemplate.id, IOBool.iotrue) == 0)
                {
                    ErrorMessageSystem.showCharacterErrorMessage(1004, clientCharacter, bot.parentItemTemplate.name, "", false);
                }
                else
                {
                    // For items that switch between several buildings, the mode whose building
                    // template is this target is selected. If none matches, mode 0 is used.
                    if (bot.parentItemTemplate.toggleableModes != null && bot.parentItemTemplate.toggleableModes.Length > 0 &&
                        bot.parentItemTemplate.toggleableModeType == ItemTemplate.ItemTemplateToggleableModeTypes.MultipleBuildings)
                    {
                        int modeIdx = 0;
                        for(int a = 0; a < bot.parentItemTemplate.toggleableModes.Length; ++a)
                        {
                            if(bot.parentItemTemplate.toggleableModes[a].buildableObjectTemplate == bot)
                            {
                                modeIdx = a;
                                break;
                            }
                        }
                        clientCharacter.toggleItemMode(bot.parentItemTemplate.id, modeIdx);
                    }

                    // The hit object's recorded orientation is applied to the build settings. The
                    // Y index is reduced modulo 4, for example 5 becomes 1, and a free rotation is
                    // snapped to the nearest right angle.
                    if (bot.rotationAllowed)
                    {
                        if (!bot.canBeRotatedAroundXAxis)
                        {
                            clientCharacter.clientData.buildOrientationY = this.analyzerTarget.orientationY % 4;
                        }
                        else
                        {
                            clientCharacter.clientData.buildOrientationUnlocked = GameRoot.snapToNearestRightAngle(this.analyzerTarget.orientationUnlocked);
                        }
                    }

                    // Equips the target's item and confirms with an info message. No settings are
                    // copied on this path; that is Copy Target With Settings.
                    clientCharacter.clientData.setEquippedItemTemplate(bot.parentItemTemplate);
                    InfoMessageSystem.addSingleTextInfoMessage(PoMgr._po("CT_COPIED_TARGET", "Copied target \"{0}\"", bot.parentItemTemplate.name));
                }
            }
            else
            {
                ErrorMessageSystem.showCharacterErrorMessage(1018, clientCharacter, "", "", false);
            }
        }

        // COPY TARGET WITH SETTINGS (BUILDING PART AND DATA MANAGER)
        bool isValidBuildingForSettingCopy = false;
        // Settings copy covers the 21 building types listed. Of these, Producer, Loader,
        // PipeLoader and ConveyorBalancer qualify without a data-system manager, while the other
        // 17 need the template's manager flag.
        if (greyOut_specificActions == false)
        {
            if (bot.type == BuildableObjectTemplate.BuildableObjectType.AutoProducer ||
            bot.type == BuildableObjectTemplate.BuildableObjectType.Battery ||
            bot.type == BuildableObjectTemplate.BuildableObjectType.BurnerGenerator ||
            bot.type == BuildableObjectTemplate.BuildableObjectType.Conveyor ||
            bot.type == BuildableObjectTemplate.BuildableObjectType.DataCompareEntity ||
            bot.type == BuildableObjectTemplate.BuildableObjectType.DataMemoryEntity ||
            bot.type == BuildableObjectTemplate.BuildableObjectType.DataProcessingEntity ||
            bot.type == BuildableObjectTemplate.BuildableObjectType.DataSourceEntity ||
            bot.type == BuildableObjectTemplate.BuildableObjectType.Door ||
            bot.type == BuildableObjectTemplate.BuildableObjectType.DroneMiner ||
            bot.type == BuildableObjectTemplate.BuildableObjectType.Light ||
            bot.type == BuildableObjectTemplate.BuildableObjectType.Loader ||
            bot.type == BuildableObjectTemplate.BuildableObjectType.LvgGenerator ||
            bot.type == BuildableObjectTemplate.BuildableObjectType.OreVeinMiner ||
            bot.type == BuildableObjectTemplate.BuildableObjectType.Producer ||
            bot.type == BuildableObjectTemplate.BuildableObjectType.Pump ||
            bot.type == BuildableObjectTemplate.BuildableObjectType.Pumpjack ||
            bot.type == BuildableObjectTemplate.BuildableObjectType.SolarPanel ||
            bot.type == BuildableObjectTemplate.BuildableObjectType.Transformer ||
            bot.type == BuildableObjectTemplate.BuildableObjectType.PipeLoader ||
            bot.type == BuildableObjectTemplate.BuildableObjectType.ConveyorBalancer)
            {
                bool checkForDS = true;

                // these don't need the data system
                if(bot.type == BuildableObjectTemplate.BuildableObjectType.Producer ||
                    bot.type == BuildableObjectTemplate.BuildableObjectType.Loader ||
                    bot.type == BuildableObjectTemplate.BuildableObjectType.PipeLoader ||
                    bot.type == BuildableObjectTemplate.BuildableObjectType.ConveyorBalancer)
                {
                    checkForDS = false;
                }

                // A qualifying type also enables the "Copy target with settings" label colour. The
                // same flag gates copying settings and, together with a type match, pasting them.
                if (!checkForDS || bot.hasDataSystemManager)
                {
                    isValidBuildingForSettingCopy = true;
                    col_copyTarget_orDS = CharacterTabletUsabilityManager.color_available;
                }
            }
        }
        // end

        // --------------------
        // COPY TARGET WITH SETTINGS (ONLY BUILDING PART)
        // --------------------
        if(GlobalStateManager.checkIfCursorIsRequired(false) == false && GlobalStateManager.getRewiredPlayer0().GetButtonDown("Copy Target With Settings") && GlobalStateManager.IsInputFieldFocused() == false)
        {
            // A valid press with the item in the inventory only sets openManager. The settings are
            // captured further down in this same call, before the build mode is switched. An
            // invalid target shows error 1019.
            if (isValidBuildingForSettingCopy)
            {
                if (InventoryManager.inventoryManager_countByItemTemplateByPtr(clientCharacter.inventoryPtr, bot.parentItemTemplate.id, IOBool.iotrue) == 0)
                {
                    ErrorMessageSystem.showCharacterErrorMessage(1004, clientCharacter, bot.parentItemTemplate.name, "", false);
                }
                else
                {
                    openManager = true;
                }
            }
            else
            {
                ErrorMessageSystem.showCharacterErrorMessage(1019, clientCharacter, "", "", false);
            }
        }

        // txt copy target 
        if (generateText)
        {
            // Both labels are always listed when text is generated, each with its bound hotkey and
            // either the greyed or the available colour.
            this.analyzerTarget.quickActionsText += PoMgr._po("CT_COPY_TARGET", "{0}: <color={1}>Copy target</color>", GameRoot.getHotkeyStringFromAction("Copy Target"), col_copyTarget_onlyDS) + "\n";
            this.analyzerTarget.quickActionsText += PoMgr._po("CT_COPY_TARGET_WITH_SETTINGS", "{0}: <color={1}>Copy target with settings</color>", GameRoot.getHotkeyStringFromAction("Copy Target With Settings"), col_copyTarget_orDS) + "\n";
        }

        // --------------------
        // COPY/PASTE CONFIGURATION (ONLY BUILDING PART))
        // --------------------
        bool validConfigurationActionForEverything = false;
        // col_pasteTarget_toBot colours the "Copy configuration" label, and col_openManager_orDS
        // colours the "Paste configuration" label. Copy needs only a valid target; paste also
        // needs an earlier copy of the same type.
        if (isValidBuildingForSettingCopy)
        {
            col_pasteTarget_toBot = CharacterTabletUsabilityManager.color_available;

            // check if we can actually paste the target
            if (this.copiedConfigurationData.anyConfigSet && this.copiedConfigurationData.configType == bot.type)
            {
                // This repeats the data-system test already required by
                // isValidBuildingForSettingCopy. Given that flag, the paste becomes available
                // exactly when a copy exists and its type matches the target's type.
                bool checkForDS = true;

                // these don't need the data system
                if (bot.type == BuildableObjectTemplate.BuildableObjectType.Producer ||
                    bot.type == BuildableObjectTemplate.BuildableObjectType.Loader ||
                    bot.type == BuildableObjectTemplate.BuildableObjectType.PipeLoader ||
                    bot.type == BuildableObjectTemplate.BuildableObjectType.ConveyorBalancer)
                {
                    checkForDS = false;
                }

                if (!checkForDS || bot.hasDataSystemManager)
                {
                    col_openManager_orDS = CharacterTabletUsabilityManager.color_available;
                    validConfigurationActionForEverything = true;
                }
            }
        }
        // end

        // SECTION COPY/PASTE CONFIGURATIONS
        bool optionModifier_1_customConfigAvailable = false;
        // Both flags are set together in both cases below. The first gates the Modifier 1 copy and
        // paste chords; the second gates opening the data-system menu at the end.
        bool optionModifier_1_customConfig_oldItemByValue = false;

        int equip = clientCharacter.clientData.getEquipmentMode();
        ItemTemplate currentItemTemplate = clientCharacter.clientData.getEquippedItemTemplate();

        // build mode, or empty hands when enabled in the settings
        if (equip == 1)
        {
            // Equipment mode 1 always allows the modifier chords. Mode 0 with nothing equipped
            // allows them only when enableCopyPastSettingsWithoutTablet is 1 in the settings.
            optionModifier_1_customConfigAvailable = true;
            optionModifier_1_customConfig_oldItemByValue = true;
        }
        else if (currentItemTemplate == null && equip == 0 && GlobalStateManager.getSettingsData().enableCopyPastSettingsWithoutTablet == 1)
        {
            optionModifier_1_customConfigAvailable = true;
            optionModifier_1_customConfig_oldItemByValue = true;
        }

        // While a cursor is required, neither copy nor paste can be triggered. openManager is
        // still applied later, because it was set only when this same condition held.
        if(GlobalStateManager.checkIfCursorIsRequired(false) == false)
        {
            // Generic openManager to paste without tablet
            if ((GlobalStateManager.getRewiredPlayer0().GetButton("Modifier 1") && optionModifier_1_customConfigAvailable) || openManager)
            {
                // Copy settings
                if (GlobalStateManager.getRewiredPlayer0().GetButtonUp("Alternate Action") && GlobalStateManager.IsInputFieldFocused() == false || openManager)
                {
                    // The trigger above groups as (Alternate Action released and no text input
                    // focused) or openManager. A Copy Target With Settings press therefore
                    // captures the settings in the same frame, with no further button needed.
                    if(isValidBuildingForSettingCopy)
                    {
                        // Each branch casts the hit game object to the type's class; if the cast
                        // yields null, nothing is copied and no message appears. On success,
                        // anyConfigSet and configType are set and the entity's controls are read
                        // into the matching field.
                        if (bot.type == BuildableObjectTemplate.BuildableObjectType.Battery)
                        {
                            BatteryGO batteryGO = botGO as BatteryGO;
                            if (batteryGO != null)
                            {
                                this.copiedConfigurationData.anyConfigSet = true;
                                this.copiedConfigurationData.configType = BuildableObjectTemplate.BuildableObjectType.Battery;
                                // Passing iotrue reads the entity's controls into the referenced
                                // struct, the same read mode the analyzer branches use. Only
                                // battery_dcs changes; other types' fields keep their old
                                // contents.
                                DSF_Battery.batteryEntity_modifyDSC(batteryGO.relatedEntityId, IOBool.iotrue, ref this.copiedConfigurationData.battery_dcs);
                                InfoMessageSystem.addSingleTextInfoMessage(PoMgr._po("CT_COPIED_DCS_SETTINGS", "Copied data system settings."));
                                AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_recipeCopyTool_copy);
                            }
                        }
                        else if (bot.type == BuildableObjectTemplate.BuildableObjectType.BurnerGenerator)
                        {
                            BurnerGeneratorGO burnerGeneratorGO = botGO as BurnerGeneratorGO;
                            if (burnerGeneratorGO != null)
                            {
                                this.copiedConfigurationData.anyConfigSet = true;
                                this.copiedConfigurationData.configType = BuildableObjectTemplate.BuildableObjectType.BurnerGenerator;
                                DSF_BurnerGenerator.burnerGeneratorEntity_modifyDSC(burnerGeneratorGO.relatedEntityId, IOBool.iotrue, ref this.copiedConfigurationData.burnerGenerator_dcs);
                                InfoMessageSystem.addSingleTextInfoMessage(PoMgr._po("CT_COPIED_DCS_SETTINGS", "Copied data system settings."));
                                AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_recipeCopyTool_copy);
                            }
                        }
                        else if (bot.type == BuildableObjectTemplate.BuildableObjectType.Conveyor)
                        {
                            ConveyorGO conveyorGO = botGO as ConveyorGO;
                            if (conveyorGO != null)
                            {
                                this.copiedConfigurationData.anyConfigSet = true;
                                this.copiedConfigurationData.configType = BuildableObjectTemplate.BuildableObjectType.Conveyor;
                                DSF_Conveyor.conveyorEntity_modifyDSC(conveyorGO.relatedEntityId, IOBool.iotrue, ref this.copiedConfigurationData.conveyor_dcs);
                                InfoMessageSystem.addSingleTextInfoMessage(PoMgr._po("CT_COPIED_DCS_SETTINGS", "Copied data system settings."));
                                AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_recipeCopyTool_copy);
                            }
                        }
                        else if (bot.type == BuildableObjectTemplate.BuildableObjectType.DataCompareEntity)
                        {
                            DataCompareGO dataCompareGO = botGO as DataCompareGO;
                            if (dataCompareGO != null)
                            {
                                this.copiedConfigurationData.anyConfigSet = true;
                                this.copiedConfigurationData.configType = BuildableObjectTemplate.BuildableObjectType.DataCompareEntity;
                                DSF_DataCompare.dataCompareEntity_modifyDSC(dataCompareGO.relatedEntityId, IOBool.iotrue, ref this.copiedConfigurationData.dataCompare_dcs);
                                InfoMessageSystem.addSingleTextInfoMessage(PoMgr._po("CT_COPIED_DCS_SETTINGS", "Copied data system settings."));
                                AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_recipeCopyTool_copy);
                            }
                        }
                        else if (bot.type == BuildableObjectTemplate.BuildableObjectType.DataMemoryEntity)
                        {
                            DataMemoryGO dataMemoryGO = botGO as DataMemoryGO;
                            if (dataMemoryGO != null)
                            {
                                this.copiedConfigurationData.anyConfigSet = true;
                                this.copiedConfigurationData.configType = BuildableObjectTemplate.BuildableObjectType.DataMemoryEntity;
                                DSF_DataMemory.dataMemoryEntity_modifyDSC(dataMemoryGO.relatedEntityId, IOBool.iotrue, ref this.copiedConfigurationData.dataMemory_dcs);
                                InfoMessageSystem.addSingleTextInfoMessage(PoMgr._po("CT_COPIED_DCS_SETTINGS", "Copied data system settings."));
                                AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_recipeCopyTool_copy);
                            }
                        }
                        else if (bot.type == BuildableObjectTemplate.BuildableObjectType.DataProcessingEntity)
                        {
                            DataProcessorGO dataProcessorGO = botGO as DataProcessorGO;
                            if (dataProcessorGO != null)
                            {
                                this.copiedConfigurationData.anyConfigSet = true;
                                this.copiedConfigurationData.configType = BuildableObjectTemplate.BuildableObjectType.DataProcessingEntity;
                                DSF_DataProcessor.dataProcessorEntity_modifyDSC(dataProcessorGO.relatedEntityId, IOBool.iotrue, ref this.copiedConfigurationData.dataProcessor_dcs);
                                InfoMessageSystem.addSingleTextInfoMessage(PoMgr._po("CT_COPIED_DCS_SETTINGS", "Copied data system settings."));
                                AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_recipeCopyTool_copy);
                            }
                        }
                        else if (bot.type == BuildableObjectTemplate.BuildableObjectType.DataSourceEntity)
                        {
                            DataSourceGO dataSourceGO = botGO as DataSourceGO;
                            if (dataSourceGO != null)
                            {
                                this.copiedConfigurationData.anyConfigSet = true;
                                this.copiedConfigurationData.configType = BuildableObjectTemplate.BuildableObjectType.DataSourceEntity;
                                // Reads up to 20 index and value pairs, the smaller of the two
                                // array lengths, into the stored arrays. The analyzer's
                                // data-source branch reads a source the same way.
                                DSF_DataSource.dataSourceEntity_ioDSC(dataSourceGO.relatedEntityId, this.copiedConfigurationData.dataSource_signalIdxArray, this.copiedConfigurationData.dataSource_signalValueArray, System.Math.Min(this.copiedConfigurationData.dataSource_signalIdxArray.Length, this.copiedConfigurationData.dataSource_signalValueArray.Length), IOBool.iotrue);
                                // The broadcast state is captured only in mode 1. It is stored as
                                // a bool by comparing the fetched byte with 1.
                                if(dataSourceGO.template.dataSourceEntity_mode == 1)
                                {
                                    byte broadcastState = 0;
                                    DSF_DataSource.dataSourceEntity_getBroadcastState(dataSourceGO.relatedEntityId, ref broadcastState);
                                    this.copiedConfigurationData.dataSource_broadcastState = (broadcastState == 1);
                                }
                                InfoMessageSystem.addSingleTextInfoMessage(PoMgr._po("CT_COPIED_DCS_SETTINGS", "Copied data system settings."));
                                AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_recipeCopyTool_copy);
                            }
                        }
                        else if (bot.type == BuildableObjectTemplate.BuildableObjectType.Door)
                        {
                            DoorGO doorGO = botGO as DoorGO;
                            if (doorGO != null)
                            {
                                this.copiedConfigurationData.anyConfigSet = true;
                                this.copiedConfigurationData.configType = BuildableObjectTemplate.BuildableObjectType.Door;
                                DSF_Door.doorEntity_modifyDSC(doorGO.relatedEntityId, IOBool.iotrue, ref this.copiedConfigurationData.door_dcs);
                                InfoMessageSystem.addSingleTextInfoMessage(PoMgr._po("CT_COPIED_DCS_SETTINGS", "Copied data system settings."));
                                AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_recipeCopyTool_copy);
                            }
                        }
                        else if (bot.type == BuildableObjectTemplate.BuildableObjectType.DroneMiner)
                        {
                            DroneMinerGO droneMinerGO = botGO as DroneMinerGO;
                            if(droneMinerGO != null)
                            {
                                this.copiedConfigurationData.anyConfigSet = true;
                                this.copiedConfigurationData.configType = BuildableObjectTemplate.BuildableObjectType.DroneMiner;
                                DSF_DroneMiner.droneEntity_modifyDSC(droneMinerGO.relatedEntityId, IOBool.iotrue, ref this.copiedConfigurationData.droneMiner_dcs);
                                InfoMessageSystem.addSingleTextInfoMessage(PoMgr._po("CT_COPIED_DCS_SETTINGS", "Copied data system settings."));
                                AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_recipeCopyTool_copy);
                            }
                        }
                        else if (bot.type == BuildableObjectTemplate.BuildableObjectType.Light)
                        {
                            LightGO lightGO = botGO as LightGO;
                            if (lightGO != null)
                            {
                                this.copiedConfigurationData.anyConfigSet = true;
                                this.copiedConfigurationData.configType = BuildableObjectTemplate.BuildableObjectType.Light;
                                DSF_Light.lightEntity_modifyDSC(lightGO.relatedEntityId, IOBool.iotrue, ref this.copiedConfigurationData.light_dcs);
                                InfoMessageSystem.addSingleTextInfoMessage(PoMgr._po("CT_COPIED_DCS_SETTINGS", "Copied data system settings."));
                                AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_recipeCopyTool_copy);
                            }
                        }
                        else if (bot.type == BuildableObjectTemplate.BuildableObjectType.LvgGenerator)
                        {
                            // The LvgGenerator type is copied through a BiomassBurnerGO cast. A
                            // game object of any other class under this template type copies
                            // nothing and shows no message.
                            BiomassBurnerGO biomassBurnerGO = botGO as BiomassBurnerGO;
                            if (biomassBurnerGO != null)
                            {
                                this.copiedConfigurationData.anyConfigSet = true;
                                this.copiedConfigurationData.configType = BuildableObjectTemplate.BuildableObjectType.LvgGenerator;
                                DSF_LvgGenerator.lvgGeneratorEntity_modifyDSC(biomassBurnerGO.relatedEntityId, IOBool.iotrue, ref this.copiedConfigurationData.lvgGenerator_dcs);
                                InfoMessageSystem.addSingleTextInfoMessage(PoMgr._po("CT_COPIED_DCS_SETTINGS", "Copied data system settings."));
                                AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_recipeCopyTool_copy);
                            }
                        }
                        else if (bot.type == BuildableObjectTemplate.BuildableObjectType.OreVeinMiner)
                        {
                            OreVeinMinerGO oreVeinMinerGO = botGO as OreVeinMinerGO;
                            if (oreVeinMinerGO != null)
                            {
                                this.copiedConfigurationData.anyConfigSet = true;
                                this.copiedConfigurationData.configType = BuildableObjectTemplate.BuildableObjectType.OreVeinMiner;
                                DSF_OreVeinMiner.oreVeinMinerEntity_modifyDSC(oreVeinMinerGO.relatedEntityId, IOBool.iotrue, ref this.copiedConfigurationData.oreVeinMiner_dcs);
                                InfoMessageSystem.addSingleTextInfoMessage(PoMgr._po("CT_COPIED_DCS_SETTINGS", "Copied data system settings."));
                                AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_recipeCopyTool_copy);
                            }
                        }
                        else if (bot.type == BuildableObjectTemplate.BuildableObjectType.Producer)
                        {
                            ProducerGO producerGO = botGO as ProducerGO;
                            if (producerGO != null)
                            {
                                this.copiedConfigurationData.anyConfigSet = true;
                                this.copiedConfigurationData.configType = BuildableObjectTemplate.BuildableObjectType.Producer;

                                // Stays true unless the recipe turns out to be locked. It decides
                                // only whether the copy sound plays; the copy itself has already
                                // been recorded by then.
                                bool g = true;
                                ulong recipe = producerGO.getLastPolledRecipeId();
                                // A producer without a recipe is copied as "unset". A later paste
                                // then sends recipe id 0, which resets the target's recipe,
                                // together with the copied controls.
                                if (recipe == 0)
                                {
                                    this.copiedConfigurationData.producer_craftingRecipe = null;
                                    DSF_Producer.producerEntity_modifyDSC(producerGO.relatedEntityId, IOBool.iotrue, ref this.copiedConfigurationData.producer_dcs);
                                    InfoMessageSystem.addSingleTextInfoMessage(PoMgr._po("CT_COPIED_UNSET_RECIPE", "Copied \"Unset crafting recipe\""));
                                }
                                else
                                {
                                    this.copiedConfigurationData.producer_craftingRecipe = ItemTemplateManager.getCraftingRecipeById(recipe);
                                    DSF_Producer.producerEntity_modifyDSC(producerGO.relatedEntityId, IOBool.iotrue, ref this.copiedConfigurationData.producer_dcs);

                                    // A recipe locked by a missing entitlement is dropped after
                                    // its name is kept for the message. The copy stays set with a
                                    // null recipe, so pasting it resets the target's recipe, and
                                    // no sound plays.
                                    if (this.copiedConfigurationData.producer_craftingRecipe != null && this.copiedConfigurationData.producer_craftingRecipe.isLockedByMissingEntitlement())
                                    {
                                        string lockedRecipeName = this.copiedConfigurationData.producer_craftingRecipe.name;
                                        this.copiedConfigurationData.producer_craftingRecipe = null;
                                        g = false;
                                        InfoMessageSystem.addSingleTextInfoMessage(PoMgr._po("CT_COPIED_RECIPE_LOCKED_ENTITLEMENT", "Crafting recipe \"{0}\" is not unlocked.", lockedRecipeName));
                                    }
                                    else
                                    {
                                        InfoMessageSystem.addSingleTextInfoMessage(PoMgr._po("CT_COPIED_RECIPE", "Copied crafting recipe \"{0}\"", this.copiedConfigurationData.producer_craftingRecipe.name));
                                    }
                                }
                                if(g)
                                {
                                    AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_recipeCopyTool_copy);
                                }
                            }
                        }
                        else if (bot.type == BuildableObjectTemplate.BuildableObjectType.Loader)
                        {
                            LoaderGO loaderGO = botGO as LoaderGO;
                            if(loaderGO != null)
                            {
                                this.copiedConfigurationData.anyConfigSet = true;
                                this.copiedConfigurationData.configType = BuildableObjectTemplate.BuildableObjectType.Loader;
                                // The filter template and the input or output direction are copied
                                // together with the loader's controls. All three go into one
                                // SetLoaderConfig event on paste.
                                this.copiedConfigurationData.loader_filterTemplate = loaderGO.getLastSetFilterTemplate();
                                this.copiedConfigurationData.loader_isInput = loaderGO.isInputLoader();
                                DSF_Loader.loaderEntity_modifyDSC(loaderGO.relatedEntityId, IOBool.iotrue, ref this.copiedConfigurationData.loader_dcs);
                                InfoMessageSystem.addSingleTextInfoMessage(PoMgr._po("CT_COPIED_LOADER_SETTINGS", "Copied loader settings."));
                                AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_recipeCopyTool_copy);
                            }
                        }
                        else if (bot.type == BuildableObjectTemplate.BuildableObjectType.Pump)
                        {
                            PumpGO pumpGO = botGO as PumpGO;
                            if(pumpGO != null)
                            {
                                this.copiedConfigurationData.anyConfigSet = true;
                                this.copiedConfigurationData.configType = BuildableObjectTemplate.BuildableObjectType.Pump;
                                DSF_Pump.pumpEntity_modifyDSC(pumpGO.relatedEntityId, IOBool.iotrue, ref this.copiedConfigurationData.pump_dcs);
                                InfoMessageSystem.addSingleTextInfoMessage(PoMgr._po("CT_COPIED_DCS_SETTINGS", "Copied data system settings."));
                                AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_recipeCopyTool_copy);
                            }
                        }
                        else if (bot.type == BuildableObjectTemplate.BuildableObjectType.Pumpjack)
                        {
                            PumpjackGO pumpjackGO = botGO as PumpjackGO;
                            if(pumpjackGO != null)
                            {
                                this.copiedConfigurationData.anyConfigSet = true;
                                this.copiedConfigurationData.configType = BuildableObjectTemplate.BuildableObjectType.Pumpjack;
                                DSF_Pumpjack.pumpjackEntity_modifyDSC(pumpjackGO.relatedEntityId, IOBool.iotrue, ref this.copiedConfigurationData.pumpjack_dcs);
                                InfoMessageSystem.addSingleTextInfoMessage(PoMgr._po("CT_COPIED_DCS_SETTINGS", "Copied data system settings."));
                                AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_recipeCopyTool_copy);
                            }
                        }
                        else if (bot.type == BuildableObjectTemplate.BuildableObjectType.SolarPanel)
                        {
                            SolarPanelGO solarPanelGO = botGO as SolarPanelGO;
                            if (solarPanelGO != null)
                            {
                                this.copiedConfigurationData.anyConfigSet = true;
                                this.copiedConfigurationData.configType = BuildableObjectTemplate.BuildableObjectType.SolarPanel;
                                DSF_SolarPanel.solarPanelEntity_modifyDSC(solarPanelGO.relatedEntityId, IOBool.iotrue, ref this.copiedConfigurationData.solarPanel_dcs);
                                InfoMessageSystem.addSingleTextInfoMessage(PoMgr._po("CT_COPIED_DCS_SETTINGS", "Copied data system settings."));
                                AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_recipeCopyTool_copy);
                            }
                        }
                        else if (bot.type == BuildableObjectTemplate.BuildableObjectType.Transformer)
                        {
                            TransformerGO transformerGO = botGO as TransformerGO;
                            if (transformerGO != null)
                            {
                                this.copiedConfigurationData.anyConfigSet = true;
                                this.copiedConfigurationData.configType = BuildableObjectTemplate.BuildableObjectType.Transformer;
                                DSF_Transformer.transformerEntity_modifyDSC(transformerGO.relatedEntityId, IOBool.iotrue, ref this.copiedConfigurationData.transformer_dcs);
                                InfoMessageSystem.addSingleTextInfoMessage(PoMgr._po("CT_COPIED_DCS_SETTINGS", "Copied data system settings."));
                                AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_recipeCopyTool_copy);
                            }
                        }
                        else if (bot.type == BuildableObjectTemplate.BuildableObjectType.PipeLoader)
                        {
                            PipeLoaderGO pipeLoaderGO = botGO as PipeLoaderGO;
                            if(pipeLoaderGO != null)
                            {
                                this.copiedConfigurationData.anyConfigSet = true;
                                this.copiedConfigurationData.configType = BuildableObjectTemplate.BuildableObjectType.PipeLoader;
                                // Pipe loaders copy only their filter and direction; no
                                // data-system controls are read for them.
                                this.copiedConfigurationData.pipeLoader_filterTemplate = pipeLoaderGO.getLastSetFilterTemplate();
                                this.copiedConfigurationData.pipeLoader_isInput = pipeLoaderGO.isInputLoader();
                                InfoMessageSystem.addSingleTextInfoMessage(PoMgr._po("CT_COPIED_PL_SETTINGS", "Copied pipe loader settings."));
                                AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_recipeCopyTool_copy);
                            }
                        }
                        else if (bot.type == BuildableObjectTemplate.BuildableObjectType.ConveyorBalancer)
                        {
                            ConveyorBalancerGO conveyorBalancerGO = botGO as ConveyorBalancerGO;
                            if(conveyorBalancerGO != null)
                            {
                                this.copiedConfigurationData.anyConfigSet = true;
                                this.copiedConfigurationData.configType = BuildableObjectTemplate.BuildableObjectType.ConveyorBalancer;
                                // Both priorities are copied as ints, and getLastCopiedConfigText
                                // later turns them into labels.
                                this.copiedConfigurationData.conveyorBalancer_inputPriority = conveyorBalancerGO.getInputPriority();
                                this.copiedConfigurationData.conveyorBalancer_outputPriority = conveyorBalancerGO.getOutputPriority();
                                InfoMessageSystem.addSingleTextInfoMessage(PoMgr._po("CT_COPIED_BALANCER_SETTINGS", "Copied conveyor balancer settings."));
                                AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_recipeCopyTool_copy);
                            }
                        }
                        else if (bot.type == BuildableObjectTemplate.BuildableObjectType.AutoProducer)
                        {
                            AutoProducerGO autoProducerGO = botGO as AutoProducerGO;
                            if (autoProducerGO != null)
                            {
                                this.copiedConfigurationData.anyConfigSet = true;
                                this.copiedConfigurationData.configType = BuildableObjectTemplate.BuildableObjectType.AutoProducer;
                                DSF_AutoProducer.autoProducerEntity_modifyDSC(autoProducerGO.relatedEntityId, IOBool.iotrue, ref this.copiedConfigurationData.autoProducer_dcs);
                                InfoMessageSystem.addSingleTextInfoMessage(PoMgr._po("CT_COPIED_DCS_SETTINGS", "Copied data system settings."));
                                AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_recipeCopyTool_copy);
                            }
                        }
                    }
                    else
                    {
                        // Shown when the copy trigger fires on a target that is not valid for
                        // settings copy, including when nothing is aimed at.
                        ErrorMessageSystem.showCharacterErrorMessage(1020, clientCharacter, "", "", false);
                    }
                }

                // Paste settings
                else if (GlobalStateManager.getRewiredPlayer0().GetButtonUp("Action") && GlobalStateManager.IsInputFieldFocused() == false)
                {
                    // Paste is checked only when the copy trigger did not fire this frame, on
                    // release of Action with no text input focused. Error 1022 means nothing has
                    // been copied yet.
                    if (this.copiedConfigurationData.anyConfigSet)
                    {
                        // Without a valid, type-matched target, error 1021 is shown. Each branch
                        // below compares the types again, so only the branch for the copied type
                        // can run.
                        if(validConfigurationActionForEverything)
                        {
                            if (bot.type == BuildableObjectTemplate.BuildableObjectType.Battery && this.copiedConfigurationData.configType == BuildableObjectTemplate.BuildableObjectType.Battery)
                            {
                                BatteryGO batteryGO = botGO as BatteryGO;
                                if (batteryGO != null)
                                {
                                    // The stored controls are encoded with MessagePack using the
                                    // fast options and queued as a lockstep event carrying the
                                    // entity id, type and template id. The message and sound come
                                    // right away, before the event has been processed.
                                    byte[] encData_battery_dcs = MessagePackSerializer.Serialize<BatteryDataSystemControls>(this.copiedConfigurationData.battery_dcs, GlobalStateManager.msgp_options_fast);
                                    GameRoot.addLockstepEvent(new SetDataSystemControlsEvent(batteryGO.relatedEntityId, BuildableObjectTemplate.BuildableObjectType.Battery, encData_battery_dcs, batteryGO.template.id));
                                    InfoMessageSystem.addSingleTextInfoMessage(PoMgr._po("CT_DCS_SET", "Data system settings set."));
                                    AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_recipeCopyTool_paste);
                                }
                            }
                            else if (bot.type == BuildableObjectTemplate.BuildableObjectType.BurnerGenerator && this.copiedConfigurationData.configType == BuildableObjectTemplate.BuildableObjectType.BurnerGenerator)
                            {
                                BurnerGeneratorGO burnerGeneratorGO = botGO as BurnerGeneratorGO;
                                if (burnerGeneratorGO != null)
                                {
                                    byte[] encData_burnerGenerator_dcs = MessagePackSerializer.Serialize<BurnerGeneratorDataSystemControls>(this.copiedConfigurationData.burnerGenerator_dcs, GlobalStateManager.msgp_options_fast);
                                    GameRoot.addLockstepEvent(new SetDataSystemControlsEvent(burnerGeneratorGO.relatedEntityId, BuildableObjectTemplate.BuildableObjectType.BurnerGenerator, encData_burnerGenerator_dcs, burnerGeneratorGO.template.id));
                                    InfoMessageSystem.addSingleTextInfoMessage(PoMgr._po("CT_DCS_SET", "Data system settings set."));
                                    AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_recipeCopyTool_paste);
                                }
                            }
                            else if (bot.type == BuildableObjectTemplate.BuildableObjectType.Conveyor && this.copiedConfigurationData.configType == BuildableObjectTemplate.BuildableObjectType.Conveyor)
                            {
                                ConveyorGO conveyorGO = botGO as ConveyorGO;
                                if (conveyorGO != null)
                                {
                                    byte[] encData_conveyor_dcs = MessagePackSerializer.Serialize<ConveyorDataSystemControls>(this.copiedConfigurationData.conveyor_dcs, GlobalStateManager.msgp_options_fast);
                                    GameRoot.addLockstepEvent(new SetDataSystemControlsEvent(conveyorGO.relatedEntityId, BuildableObjectTemplate.BuildableObjectType.Conveyor, encData_conveyor_dcs, conveyorGO.template.id));
                                    InfoMessageSystem.addSingleTextInfoMessage(PoMgr._po("CT_DCS_SET", "Data system settings set."));
                                    AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_recipeCopyTool_paste);
                                }
                            }
                            else if (bot.type == BuildableObjectTemplate.BuildableObjectType.DataCompareEntity && this.copiedConfigurationData.configType == BuildableObjectTemplate.BuildableObjectType.DataCompareEntity)
                            {
                                DataCompareGO dataCompareGO = botGO as DataCompareGO;
                                if (dataCompareGO != null)
                                {
                                    byte[] encData_dataCompare_dcs = MessagePackSerializer.Serialize<DataCompareEntityDataSystemControls>(this.copiedConfigurationData.dataCompare_dcs, GlobalStateManager.msgp_options_fast);
                                    GameRoot.addLockstepEvent(new SetDataSystemControlsEvent(dataCompareGO.relatedEntityId, BuildableObjectTemplate.BuildableObjectType.DataCompareEntity, encData_dataCompare_dcs, dataCompareGO.template.id));
                                    InfoMessageSystem.addSingleTextInfoMessage(PoMgr._po("CT_DCS_SET", "Data system settings set."));
                                    AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_recipeCopyTool_paste);
                                }
                            }
                            else if (bot.type == BuildableObjectTemplate.BuildableObjectType.DataMemoryEntity && this.copiedConfigurationData.configType == BuildableObjectTemplate.BuildableObjectType.DataMemoryEntity)
                            {
                                DataMemoryGO dataMemoryGO = botGO as DataMemoryGO;
                                if (dataMemoryGO != null)
                                {
                                    byte[] encData_dataMemory_dcs = MessagePackSerializer.Serialize<DataMemoryEntityDataSystemControls>(this.copiedConfigurationData.dataMemory_dcs, GlobalStateManager.msgp_options_fast);
                                    GameRoot.addLockstepEvent(new SetDataSystemControlsEvent(dataMemoryGO.relatedEntityId, BuildableObjectTemplate.BuildableObjectType.DataMemoryEntity, encData_dataMemory_dcs, dataMemoryGO.template.id));
                                    InfoMessageSystem.addSingleTextInfoMessage(PoMgr._po("CT_DCS_SET", "Data system settings set."));
                                    AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_recipeCopyTool_paste);
                                }
                            }
                            else if (bot.type == BuildableObjectTemplate.BuildableObjectType.DataProcessingEntity && this.copiedConfigurationData.configType == BuildableObjectTemplate.BuildableObjectType.DataProcessingEntity)
                            {
                                DataProcessorGO dataProcessorGO = botGO as DataProcessorGO;
                                if (dataProcessorGO != null)
                                {
                                    byte[] encData_dataProcessor_dcs = MessagePackSerializer.Serialize<DataProcessingEntityDataSystemControls>(this.copiedConfigurationData.dataProcessor_dcs, GlobalStateManager.msgp_options_fast);
                                    GameRoot.addLockstepEvent(new SetDataSystemControlsEvent(dataProcessorGO.relatedEntityId, BuildableObjectTemplate.BuildableObjectType.DataProcessingEntity, encData_dataProcessor_dcs, dataProcessorGO.template.id));
                                    InfoMessageSystem.addSingleTextInfoMessage(PoMgr._po("CT_DCS_SET", "Data system settings set."));
                                    AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_recipeCopyTool_paste);
                                }
                            }
                            else if (bot.type == BuildableObjectTemplate.BuildableObjectType.DataSourceEntity && this.copiedConfigurationData.configType == BuildableObjectTemplate.BuildableObjectType.DataSourceEntity)
                            {
                                DataSourceGO dataSourceGO = botGO as DataSourceGO;
                                if (dataSourceGO != null)
                                {
                                    // Sends both 20-entry arrays as the new configuration. In mode
                                    // 1, a second event sets the copied broadcast state.
                                    GameRoot.addLockstepEvent(new ConfigureDataSourceEvent(dataSourceGO.relatedEntityId, this.copiedConfigurationData.dataSource_signalIdxArray, this.copiedConfigurationData.dataSource_signalValueArray));
                                    if (dataSourceGO.template.dataSourceEntity_mode == 1)
                                    {
                                        GameRoot.addLockstepEvent(new ToggleDataSourceEvent(dataSourceGO.relatedEntityId, this.copiedConfigurationData.dataSource_broadcastState));
                                    }
                                    InfoMessageSystem.addSingleTextInfoMessage(PoMgr._po("CT_DCS_SET", "Data system settings set."));
                                    AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_recipeCopyTool_paste);
                                }
                            }
                            else if (bot.type == BuildableObjectTemplate.BuildableObjectType.Door && this.copiedConfigurationData.configType == BuildableObjectTemplate.BuildableObjectType.Door)
                            {
                                DoorGO doorGO = botGO as DoorGO;
                                if (doorGO != null)
                                {
                                    byte[] encData_door_dcs = MessagePackSerializer.Serialize<DoorDataSystemControls>(this.copiedConfigurationData.door_dcs, GlobalStateManager.msgp_options_fast);
                                    GameRoot.addLockstepEvent(new SetDataSystemControlsEvent(doorGO.relatedEntityId, BuildableObjectTemplate.BuildableObjectType.Door, encData_door_dcs, doorGO.template.id));
                                    InfoMessageSystem.addSingleTextInfoMessage(PoMgr._po("CT_DCS_SET", "Data system settings set."));
                                    AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_recipeCopyTool_paste);
                                }
                            }
                            else if (bot.type == BuildableObjectTemplate.BuildableObjectType.DroneMiner && this.copiedConfigurationData.configType == BuildableObjectTemplate.BuildableObjectType.DroneMiner)
                            {
                                DroneMinerGO droneMinerGO = botGO as DroneMinerGO;
                                if (droneMinerGO != null)
                                {
                                    byte[] encData_droneMiner_dcs = MessagePackSerializer.Serialize<DroneMinerDataSystemControls>(this.copiedConfigurationData.droneMiner_dcs, GlobalStateManager.msgp_options_fast);
                                    GameRoot.addLockstepEvent(new SetDataSystemControlsEvent(droneMinerGO.relatedEntityId, BuildableObjectTemplate.BuildableObjectType.DroneMiner, encData_droneMiner_dcs, droneMinerGO.template.id));
                                    InfoMessageSystem.addSingleTextInfoMessage(PoMgr._po("CT_DCS_SET", "Data system settings set."));
                                    AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_recipeCopyTool_paste);
                                }
                            }
                            else if (bot.type == BuildableObjectTemplate.BuildableObjectType.Light && this.copiedConfigurationData.configType == BuildableObjectTemplate.BuildableObjectType.Light)
                            {
                                LightGO lightGO = botGO as LightGO;
                                if (lightGO != null)
                                {
                                    byte[] encData_light_dcs = MessagePackSerializer.Serialize<LightDataSystemControls>(this.copiedConfigurationData.light_dcs, GlobalStateManager.msgp_options_fast);
                                    GameRoot.addLockstepEvent(new SetDataSystemControlsEvent(lightGO.relatedEntityId, BuildableObjectTemplate.BuildableObjectType.Light, encData_light_dcs, lightGO.template.id));
                                    InfoMessageSystem.addSingleTextInfoMessage(PoMgr._po("CT_DCS_SET", "Data system settings set."));
                                    AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_recipeCopyTool_paste);
                                }
                            }
                            else if (bot.type == BuildableObjectTemplate.BuildableObjectType.LvgGenerator && this.copiedConfigurationData.configType == BuildableObjectTemplate.BuildableObjectType.LvgGenerator)
                            {
                                BiomassBurnerGO biomassBurnerGO = botGO as BiomassBurnerGO;
                                if (biomassBurnerGO != null)
                                {
                                    byte[] encData_lvgGenerator_dcs = MessagePackSerializer.Serialize<LvgGeneratorDataSystemControls>(this.copiedConfigurationData.lvgGenerator_dcs, GlobalStateManager.msgp_options_fast);
                                    GameRoot.addLockstepEvent(new SetDataSystemControlsEvent(biomassBurnerGO.relatedEntityId, BuildableObjectTemplate.BuildableObjectType.LvgGenerator, encData_lvgGenerator_dcs, biomassBurnerGO.template.id));
                                    InfoMessageSystem.addSingleTextInfoMessage(PoMgr._po("CT_DCS_SET", "Data system settings set."));
                                    AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_recipeCopyTool_paste);
                                }
                            }
                            else if (bot.type == BuildableObjectTemplate.BuildableObjectType.OreVeinMiner && this.copiedConfigurationData.configType == BuildableObjectTemplate.BuildableObjectType.OreVeinMiner)
                            {
                                OreVeinMinerGO oreVeinMinerGO = botGO as OreVeinMinerGO;
                                if (oreVeinMinerGO != null)
                                {
                                    byte[] encData_oreVeinMiner_dcs = MessagePackSerializer.Serialize<OreVeinMinerDataSystemControls>(this.copiedConfigurationData.oreVeinMiner_dcs, GlobalStateManager.msgp_options_fast);
                                    GameRoot.addLockstepEvent(new SetDataSystemControlsEvent(oreVeinMinerGO.relatedEntityId, BuildableObjectTemplate.BuildableObjectType.OreVeinMiner, encData_oreVeinMiner_dcs, oreVeinMinerGO.template.id));
                                    InfoMessageSystem.addSingleTextInfoMessage(PoMgr._po("CT_DCS_SET", "Data system settings set."));
                                    AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_recipeCopyTool_paste);
                                }
                            }
                            else if (bot.type == BuildableObjectTemplate.BuildableObjectType.Pump && this.copiedConfigurationData.configType == BuildableObjectTemplate.BuildableObjectType.Pump)
                            {
                                PumpGO pumpGO = botGO as PumpGO;
                                if (pumpGO != null)
                                {
                                    byte[] encData_pump_dcs = MessagePackSerializer.Serialize<PumpDataSystemControls>(this.copiedConfigurationData.pump_dcs, GlobalStateManager.msgp_options_fast);
                                    GameRoot.addLockstepEvent(new SetDataSystemControlsEvent(pumpGO.relatedEntityId, BuildableObjectTemplate.BuildableObjectType.Pump, encData_pump_dcs, pumpGO.template.id));
                                    InfoMessageSystem.addSingleTextInfoMessage(PoMgr._po("CT_DCS_SET", "Data system settings set."));
                                    AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_recipeCopyTool_paste);
                                }
                            }
                            else if (bot.type == BuildableObjectTemplate.BuildableObjectType.Pumpjack && this.copiedConfigurationData.configType == BuildableObjectTemplate.BuildableObjectType.Pumpjack)
                            {
                                PumpjackGO pumpjackGO = botGO as PumpjackGO;
                                if (pumpjackGO != null)
                                {
                                    byte[] encData_pumpjack_dcs = MessagePackSerializer.Serialize<PumpjackDataSystemControls>(this.copiedConfigurationData.pumpjack_dcs, GlobalStateManager.msgp_options_fast);
                                    GameRoot.addLockstepEvent(new SetDataSystemControlsEvent(pumpjackGO.relatedEntityId, BuildableObjectTemplate.BuildableObjectType.Pumpjack, encData_pumpjack_dcs, pumpjackGO.template.id));
                                    InfoMessageSystem.addSingleTextInfoMessage(PoMgr._po("CT_DCS_SET", "Data system settings set."));
                                    AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_recipeCopyTool_paste);
                                }
                            }
                            else if (bot.type == BuildableObjectTemplate.BuildableObjectType.SolarPanel && this.copiedConfigurationData.configType == BuildableObjectTemplate.BuildableObjectType.SolarPanel)
                            {
                                SolarPanelGO solarPanelGO = botGO as SolarPanelGO;
                                if (solarPanelGO != null)
                                {
                                    byte[] encData_solarPanel_dcs = MessagePackSerializer.Serialize<SolarPanelDataSystemControls>(this.copiedConfigurationData.solarPanel_dcs, GlobalStateManager.msgp_options_fast);
                                    GameRoot.addLockstepEvent(new SetDataSystemControlsEvent(solarPanelGO.relatedEntityId, BuildableObjectTemplate.BuildableObjectType.SolarPanel, encData_solarPanel_dcs, solarPanelGO.template.id));
                                    InfoMessageSystem.addSingleTextInfoMessage(PoMgr._po("CT_DCS_SET", "Data system settings set."));
                                    AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_recipeCopyTool_paste);
                                }
                            }
                            else if (bot.type == BuildableObjectTemplate.BuildableObjectType.Transformer && this.copiedConfigurationData.configType == BuildableObjectTemplate.BuildableObjectType.Transformer)
                            {
                                TransformerGO transformerGO = botGO as TransformerGO;
                                if (transformerGO != null)
                                {
                                    byte[] encData_transformer_dcs = MessagePackSerializer.Serialize<TransformerDataSystemControls>(this.copiedConfigurationData.transformer_dcs, GlobalStateManager.msgp_options_fast);
                                    GameRoot.addLockstepEvent(new SetDataSystemControlsEvent(transformerGO.relatedEntityId, BuildableObjectTemplate.BuildableObjectType.Transformer, encData_transformer_dcs, transformerGO.template.id));
                                    InfoMessageSystem.addSingleTextInfoMessage(PoMgr._po("CT_DCS_SET", "Data system settings set."));
                                    AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_recipeCopyTool_paste);
                                }
                            }
                            else if (bot.type == BuildableObjectTemplate.BuildableObjectType.Producer && this.copiedConfigurationData.configType == BuildableObjectTemplate.BuildableObjectType.Producer)
                            {
                                ProducerGO producerGO = botGO as ProducerGO;
                                if (producerGO != null)
                                {
                                    // A producer whose template has a fixed recipe cannot receive
                                    // a pasted recipe. It gets a message, no event is queued, and
                                    // the copied controls are not sent either.
                                    if (producerGO.template.producer_rt_fixed == null)
                                    {
                                        // A null recipe means "unset" and passes unchecked.
                                        // Otherwise at least one of the recipe's tag hashes must
                                        // appear in the producer's tags; for example, recipe tags
                                        // {A, B} against producer tags {B} pass, while {A} against
                                        // {B} fails.
                                        bool checkForTags = true;
                                        if(this.copiedConfigurationData.producer_craftingRecipe != null)
                                        {
                                            checkForTags = false;
                                            foreach(ulong ch in this.copiedConfigurationData.producer_craftingRecipe.tagHashes)
                                            {
                                                if(producerGO.template.producer_rt_tags._Contains(ch))
                                                {
                                                    checkForTags = true;
                                                    break;
                                                }
                                            }
                                        }

                                        if(checkForTags)
                                        {
                                            // One event carries the recipe id, or 0 for unset,
                                            // together with the copied controls and the username
                                            // hash.
                                            GameRoot.addLockstepEvent(new ProducerSetTaskEvent(clientCharacter.usernameHash, producerGO.relatedEntityId, this.copiedConfigurationData.producer_craftingRecipe == null ? 0 : this.copiedConfigurationData.producer_craftingRecipe.id, true, this.copiedConfigurationData.producer_dcs));
                                            if (this.copiedConfigurationData.producer_craftingRecipe == null)
                                            {
                                                InfoMessageSystem.addSingleTextInfoMessage(PoMgr._po("CT_RECIPE_ON_TARGET_RESET", "Crafting recipe on target reset."));
                                            }
                                            else
                                            {
                                                InfoMessageSystem.addSingleTextInfoMessage(PoMgr._po("CT_RECIPE_PASTED_TO_TARGET", "Crafting recipe \"{0}\" pasted to target.", this.copiedConfigurationData.producer_craftingRecipe.name));
                                            }
                                            
                                            AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_recipeCopyTool_paste);
                                        }
                                        else
                                        {
                                            InfoMessageSystem.addSingleTextInfoMessage(PoMgr._po("CT_RECIPE_CANNOT_BE_MADE_BY_TARGET", "Copied crafting recipe cannot be made by the target."));
                                        }
                                    }
                                    else
                                    {
                                        InfoMessageSystem.addSingleTextInfoMessage(PoMgr._po("CT_RECIPE_OF_TARGET_NOT_MODIFIABLE", "Crafting recipe of target cannot be modified."));
                                    }
                                }
                            }
                            else if (bot.type == BuildableObjectTemplate.BuildableObjectType.Loader && this.copiedConfigurationData.configType == BuildableObjectTemplate.BuildableObjectType.Loader)
                            {
                                LoaderGO loaderGO = botGO as LoaderGO;
                                if (loaderGO != null)
                                {
                                    // The filter id is 0 when no filter was copied. The direction
                                    // and controls are sent in the same event.
                                    GameRoot.addLockstepEvent(new SetLoaderConfig(clientCharacter.usernameHash, loaderGO.relatedEntityId, this.copiedConfigurationData.loader_filterTemplate == null ? 0 : this.copiedConfigurationData.loader_filterTemplate.id, this.copiedConfigurationData.loader_isInput, this.copiedConfigurationData.loader_dcs));
                                    InfoMessageSystem.addSingleTextInfoMessage(PoMgr._po("CT_LOADER_CONFIG_PASTED_TO_TARGET", "Loader config pasted to target."));
                                    AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_recipeCopyTool_paste);
                                }
                            }
                            else if (bot.type == BuildableObjectTemplate.BuildableObjectType.PipeLoader && this.copiedConfigurationData.configType == BuildableObjectTemplate.BuildableObjectType.PipeLoader)
                            {
                                PipeLoaderGO pipeLoaderGO = botGO as PipeLoaderGO;
                                if (pipeLoaderGO != null)
                                {
                                    GameRoot.addLockstepEvent(new SetPipeLoaderConfig(clientCharacter.usernameHash, pipeLoaderGO.relatedEntityId, this.copiedConfigurationData.pipeLoader_filterTemplate == null ? 0 : this.copiedConfigurationData.pipeLoader_filterTemplate.id, this.copiedConfigurationData.pipeLoader_isInput));
                                    InfoMessageSystem.addSingleTextInfoMessage(PoMgr._po("CT_PL_CONFIG_PASTED_TO_TARGET", "Pipe loader config pasted to target."));
                                    AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_recipeCopyTool_paste);
                                }
                            }
                            else if (bot.type == BuildableObjectTemplate.BuildableObjectType.ConveyorBalancer && this.copiedConfigurationData.configType == BuildableObjectTemplate.BuildableObjectType.ConveyorBalancer)
                            {
                                ConveyorBalancerGO conveyorBalancerGO = botGO as ConveyorBalancerGO;
                                if (conveyorBalancerGO != null)
                                {
                                    // The copied priorities are sent unchanged, so the default of
                                    // 2 is pasted when the copied balancer reported it.
                                    GameRoot.addLockstepEvent(new SetConveyorBalancerConfig(clientCharacter.usernameHash, conveyorBalancerGO.relatedEntityId, this.copiedConfigurationData.conveyorBalancer_inputPriority, this.copiedConfigurationData.conveyorBalancer_outputPriority));
                                    InfoMessageSystem.addSingleTextInfoMessage(PoMgr._po("CT_BALANCER_CONFIG_PASTED_TO_TARGET", "Conveyor balancer config pasted to target."));
                                    AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_recipeCopyTool_paste);
                                }
                            }
                            else if (bot.type == BuildableObjectTemplate.BuildableObjectType.AutoProducer && this.copiedConfigurationData.configType == BuildableObjectTemplate.BuildableObjectType.AutoProducer)
                            {
                                AutoProducerGO autoProducerGO = botGO as AutoProducerGO;
                                if (autoProducerGO != null)
                                {
                                    byte[] encData_autoProducer_dcs = MessagePackSerializer.Serialize<AutoProducerDataSystemControls>(this.copiedConfigurationData.autoProducer_dcs, GlobalStateManager.msgp_options_fast);
                                    GameRoot.addLockstepEvent(new SetDataSystemControlsEvent(autoProducerGO.relatedEntityId, BuildableObjectTemplate.BuildableObjectType.AutoProducer, encData_autoProducer_dcs, autoProducerGO.template.id));
                                    InfoMessageSystem.addSingleTextInfoMessage(PoMgr._po("CT_DCS_SET", "Data system settings set."));
                                    AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_recipeCopyTool_paste);
                                }
                            }
                        }
                        else
                        {
                            // The copied type does not match the target, or the target is not
                            // valid for settings copy.
                            ErrorMessageSystem.showCharacterErrorMessage(1021, clientCharacter, "", "", false);
                        }
                    }
                    else
                    {
                        ErrorMessageSystem.showCharacterErrorMessage(1022, clientCharacter, "", "", false);
                    }
                }
            }
        }

        if(generateText)
        {
            string s01_k_mod_01 = GameRoot.getHotkeyStringFromAction("Modifier 1");
            string s01_k_action = GameRoot.getHotkeyStringFromAction("Action");
            string s01_k_altAction = GameRoot.getHotkeyStringFromAction("Alternate Action");

            // Both labels are built as one string joined by a line break. Each uses Modifier 1
            // with Alternate Action or Action as its chord, plus its colour.
            this.analyzerTarget.quickActionsText += PoMgr._po("CT_COPY_CONFIGURATION", "{1}+{2}: <color={0}>Copy configuration</color>", col_pasteTarget_toBot, s01_k_mod_01, s01_k_altAction) + "\n" + PoMgr._po("CT_PASTE_CONFIGURATION", "{1}+{2}: <color={0}>Paste configuration</color>", col_openManager_orDS, s01_k_mod_01, s01_k_action);
        }

        // open manager
        if (openManager)
        {
            // Finishes Copy Target With Settings. It applies the same orientation rules as Copy
            // Target, equips the target's item, and puts build mode into copy-with-settings mode
            // for this template, after the settings were captured above.
            if (bot.rotationAllowed)
            {
                if (!bot.canBeRotatedAroundXAxis)
                {
                    clientCharacter.clientData.buildOrientationY = this.analyzerTarget.orientationY % 4;
                }
                else
                {
                    clientCharacter.clientData.buildOrientationUnlocked = GameRoot.snapToNearestRightAngle(this.analyzerTarget.orientationUnlocked);
                }
            }

            clientCharacter.clientData.setEquippedItemTemplate(bot.parentItemTemplate);
            clientCharacter.clientData.setBuildModeIntoCopyWithSettingsMode(bot);
        }
        // end

        // DATA SYSTEM MENU
        bool validForDSMenu = false;
        // menuOpenType 0 hides the data-system line. 1 shows it as usable and enables the menu. 2
        // shows the "missing cable" text in the greyed colour, and the menu cannot open.
        int menuOpenType = 0;
        if (greyOut_nothingAtAll == false)
        {
            // greyOut_nothingAtAll being false guarantees that bot is set and has a data-system
            // manager. botGO is then dereferenced for its template and entity id.
            if (bot.hasDataSystemManager)
            {
                bool hasExeption = false;
                // Data sources, processors, evaluators and memories count as connected without a
                // data cable. Every other type needs at least one cable, according to the native
                // query.
                if(botGO.template.type == BuildableObjectTemplate.BuildableObjectType.DataSourceEntity ||
                    botGO.template.type == BuildableObjectTemplate.BuildableObjectType.DataProcessingEntity ||
                    botGO.template.type == BuildableObjectTemplate.BuildableObjectType.DataCompareEntity ||
                    botGO.template.type == BuildableObjectTemplate.BuildableObjectType.DataMemoryEntity)
                {
                    hasExeption = true;
                }
                else
                {
                    hasExeption = false;
                }

                // If the type is not exempt and no cable is attached, the result is type 2, and
                // validForDSMenu stays false.
                if (hasExeption || BuildableEntity.buildableEntity_hasAnyDataCableConnected(botGO.relatedEntityId) == IOBool.iotrue)
                {
                    menuOpenType = 1;
                    col_openManager_onlyDS = CharacterTabletUsabilityManager.color_available;
                    validForDSMenu = true;
                }
                else
                {
                    menuOpenType = 2;
                }
            }
        }

        // The line is added only for types 1 and 2. It is prefixed with a line break because the
        // previous quick-action text ends without one.
        if(generateText && (menuOpenType != 0))
        {
            string s01_k_mod_02 = GameRoot.getHotkeyStringFromAction("Modifier 2");
            string s01_k_action = GameRoot.getHotkeyStringFromAction("Action");

            if(menuOpenType == 1)
            {
                this.analyzerTarget.quickActionsText += "\n" + PoMgr._po("CT_EDIT_DS", "{1}+{2}: <color={0}>Configure Data System</color>", col_openManager_onlyDS, s01_k_mod_02, s01_k_action);
            }
            else
            {
                this.analyzerTarget.quickActionsText += "\n" + PoMgr._po("CT_EDIT_DS_NO_CABLE", "{1}+{2}: <color={0}>Data System (missing cable)</color>", col_openManager_onlyDS, s01_k_mod_02, s01_k_action);
            }
        }

        // The menu opens only under the same equipment conditions as the modifier chords, with no
        // cursor required and no text input focused, while Modifier 2 is held and Action is
        // released.
        if(optionModifier_1_customConfig_oldItemByValue && GlobalStateManager.checkIfCursorIsRequired(false) == false && GlobalStateManager.IsInputFieldFocused() == false)
        {
            if (validForDSMenu && GlobalStateManager.getRewiredPlayer0().GetButton("Modifier 2") && GlobalStateManager.getRewiredPlayer0().GetButtonUp("Action"))
            {
                DataSystemFrame.showFrame(botGO.relatedEntityId);
            }
        }
        // end

        // END SECTION
    }

    /// <summary>
    /// Builds a one-line localized summary of the last copy, picked by configType. It returns
    /// "None" before the first copy and an empty string, after logging an error, for any type with
    /// no case.
    /// </summary>
    public string getLastCopiedConfigText()
    {
        string s = "";
        // Before any copy, configType still has its default value, so this check has to come first
        // to avoid summarising a type that was never copied.
        if(this.copiedConfigurationData.anyConfigSet == false)
        {
            s += PoMgr._po("CT_QUICK_ACTIONS_NONE", "None");
        }
        else if (this.copiedConfigurationData.configType == BuildableObjectTemplate.BuildableObjectType.Producer)
        {
            // A null recipe reads as "Unset Crafting Recipe". This happens both for producers
            // copied without a recipe and for recipes dropped because they were locked.
            if(this.copiedConfigurationData.producer_craftingRecipe == null)
            {
                s += PoMgr._po("CT_QUICK_ACTIONS_UNSET_RECIPE", "Unset Crafting Recipe");
            }
            else
            {
                s += PoMgr._po("CT_QUICK_ACTIONS_RECIPE", "Set Crafting Recipe: \"{0}\"", this.copiedConfigurationData.producer_craftingRecipe.name);
            }
        }
        else if (this.copiedConfigurationData.configType == BuildableObjectTemplate.BuildableObjectType.Loader)
        {
            string inp = "";
            if(this.copiedConfigurationData.loader_isInput)
            {
                inp = PoMgr._po("CT_QUICK_ACTIONS_LOADER_INPUT", "Input");
            }
            else
            {
                inp = PoMgr._po("CT_QUICK_ACTIONS_LOADER_OUTPUT", "Output");
            }

            string fil = "";
            if(this.copiedConfigurationData.loader_filterTemplate == null)
            {
                fil = PoMgr._po("CT_QUICK_ACTIONS_LOADER_NO_FILTER", "None");
            }
            else
            {
                fil = this.copiedConfigurationData.loader_filterTemplate.name;
            }

            s += PoMgr._po("CT_QUICK_ACTIONS_LOADER_FILTER", "Loader: {0} / Filter: {1}", inp, fil);
        }
        else if (this.copiedConfigurationData.configType == BuildableObjectTemplate.BuildableObjectType.PipeLoader)
        {
            string inp = "";
            if (this.copiedConfigurationData.pipeLoader_isInput)
            {
                inp = PoMgr._po("CT_QUICK_ACTIONS_PL_INPUT", "Input");
            }
            else
            {
                inp = PoMgr._po("CT_QUICK_ACTIONS_PL_OUTPUT", "Output");
            }

            string fil = "";
            if (this.copiedConfigurationData.pipeLoader_filterTemplate == null)
            {
                fil = PoMgr._po("CT_QUICK_ACTIONS_PL_NO_FILTER", "None");
            }
            else
            {
                fil = this.copiedConfigurationData.pipeLoader_filterTemplate.name;
            }

            s += PoMgr._po("CT_QUICK_ACTIONS_PL_FILTER", "Pipe Loader: {0} / Filter: {1}", inp, fil);
        }
        else if (this.copiedConfigurationData.configType == BuildableObjectTemplate.BuildableObjectType.ConveyorBalancer)
        {
            string i = "";
            // Only 0, 1 and 2 have labels here, so any other priority leaves the part empty, which
            // differs from the analyzer, where any other value reads as Balanced. The default 2
            // reads as Balanced.
            if (this.copiedConfigurationData.conveyorBalancer_inputPriority == 0)
            {
                i = PoMgr._po("CT_QUICK_ACTIONS_BALANCER_INPUT_LEFT", "Left");
            }
            else if (this.copiedConfigurationData.conveyorBalancer_inputPriority == 1)
            {
                i = PoMgr._po("CT_QUICK_ACTIONS_BALANCER_INPUT_RIGHT", "Right");
            }
            else if (this.copiedConfigurationData.conveyorBalancer_inputPriority == 2)
            {
                i = PoMgr._po("CT_QUICK_ACTIONS_BALANCER_INPUT_BALANCED", "Balanced");
            }

            string o = "";
            if (this.copiedConfigurationData.conveyorBalancer_outputPriority == 0)
            {
                o = PoMgr._po("CT_QUICK_ACTIONS_BALANCER_OUTPUT_LEFT", "Left");
            }
            else if (this.copiedConfigurationData.conveyorBalancer_outputPriority == 1)
            {
                o = PoMgr._po("CT_QUICK_ACTIONS_BALANCER_OUTPUT_RIGHT", "Right");
            }
            else if (this.copiedConfigurationData.conveyorBalancer_outputPriority == 2)
            {
                o = PoMgr._po("CT_QUICK_ACTIONS_BALANCER_OUTPUT_BALANCED", "Balanced");
            }

            s += PoMgr._po("CT_QUICK_ACTIONS_BALANCER_PRIORITIES", "Conveyor Balancer: Input Priority {0} / Output Priority {1}", i, o);
        }
        else if (this.copiedConfigurationData.configType == BuildableObjectTemplate.BuildableObjectType.Battery)
        {
            s += PoMgr._po("CT_QUICK_ACTIONS_BATTERY", "Battery: Data System Controls");
        }
        else if (this.copiedConfigurationData.configType == BuildableObjectTemplate.BuildableObjectType.BurnerGenerator)
        {
            s += PoMgr._po("CT_QUICK_ACTIONS_BURNER_GENERATOR", "Generator: Data System Controls");
        }
        else if (this.copiedConfigurationData.configType == BuildableObjectTemplate.BuildableObjectType.Conveyor)
        {
            s += PoMgr._po("CT_QUICK_ACTIONS_CONVEYOR", "Conveyor: Data System Controls");
        }
        else if (this.copiedConfigurationData.configType == BuildableObjectTemplate.BuildableObjectType.DataCompareEntity)
        {
            s += PoMgr._po("CT_QUICK_ACTIONS_DATA_COMPARE", "Data Evaluator: Settings");
        }
        else if (this.copiedConfigurationData.configType == BuildableObjectTemplate.BuildableObjectType.DataMemoryEntity)
        {
            s += PoMgr._po("CT_QUICK_ACTIONS_DATA_MEMORY", "Data Memory: Settings");
        }
        else if (this.copiedConfigurationData.configType == BuildableObjectTemplate.BuildableObjectType.DataProcessingEntity)
        {
            s += PoMgr._po("CT_QUICK_ACTIONS_DATA_PROCESSOR", "Data Processor: Settings");
        }
        else if (this.copiedConfigurationData.configType == BuildableObjectTemplate.BuildableObjectType.DataSourceEntity)
        {
            s += PoMgr._po("CT_QUICK_ACTIONS_DATA_SOURCE", "Data Source: Settings");
        }
        else if (this.copiedConfigurationData.configType == BuildableObjectTemplate.BuildableObjectType.Door)
        {
            s += PoMgr._po("CT_QUICK_ACTIONS_DOOR", "Door: Data System Controls");
        }
        else if (this.copiedConfigurationData.configType == BuildableObjectTemplate.BuildableObjectType.DroneMiner)
        {
            s += PoMgr._po("CT_QUICK_ACTIONS_DRONE_MINER", "Drone Miner: Data System Controls");
        }
        else if (this.copiedConfigurationData.configType == BuildableObjectTemplate.BuildableObjectType.Light)
        {
            s += PoMgr._po("CT_QUICK_ACTIONS_LIGHT", "Light: Data System Controls");
        }
        else if (this.copiedConfigurationData.configType == BuildableObjectTemplate.BuildableObjectType.LvgGenerator)
        {
            s += PoMgr._po("CT_QUICK_ACTIONS_LVG_GEN", "Low Voltage Generator: Data System Controls");
        }
        else if (this.copiedConfigurationData.configType == BuildableObjectTemplate.BuildableObjectType.OreVeinMiner)
        {
            s += PoMgr._po("CT_QUICK_ACTIONS_OVM", "Ore Vein Miner: Data System Controls");
        }
        else if (this.copiedConfigurationData.configType == BuildableObjectTemplate.BuildableObjectType.Pump)
        {
            s += PoMgr._po("CT_QUICK_ACTIONS_PUMP", "Pump: Data System Controls");
        }
        else if (this.copiedConfigurationData.configType == BuildableObjectTemplate.BuildableObjectType.Pumpjack)
        {
            s += PoMgr._po("CT_QUICK_ACTIONS_PUMPJACK", "Pumpjack: Data System Controls");
        }
        else if (this.copiedConfigurationData.configType == BuildableObjectTemplate.BuildableObjectType.SolarPanel)
        {
            s += PoMgr._po("CT_QUICK_ACTIONS_SOLAR_PANEL", "Solar Panel: Data System Controls");
        }
        else if (this.copiedConfigurationData.configType == BuildableObjectTemplate.BuildableObjectType.Transformer)
        {
            s += PoMgr._po("CT_QUICK_ACTIONS_TRANSFORMER", "Transformer: Data System Controls");
        }
        else if (this.copiedConfigurationData.configType == BuildableObjectTemplate.BuildableObjectType.AutoProducer)
        {
            s += PoMgr._po("CT_QUICK_ACTIONS_AUTO_PRODUCER", "Auto Producer: Data System Controls");
        }
        else
        {
            // Reached only for a configType with no case above. The error is logged, and the
            // method returns the still-empty string.
            Debug.LogError("getLastCopiedConfigText(): missing implementation for " + this.copiedConfigurationData.configType.ToString());
        }
        return s;
    }

    /// <summary>
    /// Native entry point that reports a fluid entity's main element, its amount, other content,
    /// and up to two element ids in its segment through seven by-reference values. Its IOBool
    /// result tells the caller whether those values were filled.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("FoundryNative", EntryPoint = "fluidBoxManager_getHandheldData")]
    public static extern IOBool fluidBoxManager_getHandheldData(ulong entityId, ref ulong elementTemplateIdOut, ref float amountOut, ref uint additionalElementCountOut, ref float additionalElementAmountOut, ref uint amountDifferentElementsInSegment, ref ulong elementInSegment01, ref ulong elementInSegment02);

    /// <summary>
    /// Native entry point that fills out_signalData, whose length is passed as signalDataSize, with
    /// the cable's signals for the given lockstep tick. handleAnalyzerData passes the shared
    /// 512-entry buffer.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("FoundryNative", EntryPoint = "dataCableEntity_querySignalData")]
    public static extern IOBool dataCableEntity_querySignalData(ulong entityId, ulong lastProcessedTickId, int[] out_signalData, uint signalDataSize);
}
