/*
 * Carries one entity's data system settings as MessagePack bytes through the lockstep event queue
 * and applies them when processed. Frames build it with the enum constructor after serializing
 * their settings struct. processEvent decodes the bytes according to the stored object type,
 * writes them to the entity through that frame's native modify function with iofalse, then calls
 * DataSystemFrame.onDataWriteCB. The payload must match the type tag: each case deserializes
 * exactly the struct its frame serialized, while data sources use a flat int array instead.
 */
using UnityEngine;
using MessagePack;

/// <summary>
/// false selects integer keys, so the Key numbers below fix each field's position in the serialized
/// event and must stay stable.
/// </summary>
[MessagePackObject(false)]
public class SetDataSystemControlsEvent : GameRoot.LockstepEvent
{
	[Key(0)]
	public ulong entityId;
	[Key(1)]
	public int buildableObjectType;	//int instead of BOT because messagepack is weird
	[Key(2)]
	public byte[] dcsData = new byte[0];	//array of data, subject to parsing depending on bot type
	/// <summary>
	/// Template id of the entity; applyDCS reads it only for data sources, to look up the
	/// template's mode.
	/// </summary>
	[Key(3)]
	public ulong botId;

	/// <summary>
	/// Used by frames when sending; stores the enum as its int value.
	/// </summary>
	public SetDataSystemControlsEvent(ulong entityId, BuildableObjectTemplate.BuildableObjectType type, byte[] dcsData, ulong botId)
	{
		this.entityId = entityId;
		this.buildableObjectType = (int)type;
		this.dcsData = dcsData;
		this.botId = botId;
	}

	/// <summary>
	/// Used by MessagePack when reading the event back; takes the type as the stored int.
	/// </summary>
	[SerializationConstructor] public SetDataSystemControlsEvent(ulong entityId, int buildableObjectType, byte[] dcsData, ulong botId)
	{
		this.entityId = entityId;
		this.buildableObjectType = buildableObjectType;
		this.dcsData = dcsData;
		this.botId = botId;
	}

	public override void processEvent()
	{
		// Applies the settings before notifying DataSystemFrame, so anything read from the entity
		// afterwards already holds the new values.
		applyDCS(entityId, (BuildableObjectTemplate.BuildableObjectType)buildableObjectType, dcsData, botId);

		DataSystemFrame.onDataWriteCB();
	}

	/// <summary>
	/// Static, so it depends only on its arguments. Each case deserializes the struct matching the
	/// type and passes it by ref with iofalse to the frame's native modify function, the same entry
	/// point the frames call with iotrue to read settings.
	/// </summary>
	public static void applyDCS(ulong entityId, BuildableObjectTemplate.BuildableObjectType type, byte[] dcsData, ulong botId)
	{
		switch (type)
		{
			case BuildableObjectTemplate.BuildableObjectType.AutoProducer:
				{
					AutoProducerDataSystemControls dsc = MessagePackSerializer.Deserialize<AutoProducerDataSystemControls>(dcsData, GlobalStateManager.msgp_options_fast);

					// iofalse is the write direction; DSF_AutoProducer.init calls this same
					// function with iotrue to read.
					DSF_AutoProducer.autoProducerEntity_modifyDSC(entityId, IOBool.iofalse, ref dsc);
				}
				break;
			case BuildableObjectTemplate.BuildableObjectType.Battery:
                {
                    BatteryDataSystemControls dsc = MessagePackSerializer.Deserialize<BatteryDataSystemControls>(dcsData, GlobalStateManager.msgp_options_fast);

                    DSF_Battery.batteryEntity_modifyDSC(entityId, IOBool.iofalse, ref dsc);
                }
				break;
			case BuildableObjectTemplate.BuildableObjectType.BurnerGenerator:
				{
					BurnerGeneratorDataSystemControls dsc = MessagePackSerializer.Deserialize<BurnerGeneratorDataSystemControls>(dcsData, GlobalStateManager.msgp_options_fast);

					DSF_BurnerGenerator.burnerGeneratorEntity_modifyDSC(entityId, IOBool.iofalse, ref dsc);
				}
				break;
			// The remaining struct cases follow the same deserialize-then-write pattern, each with
			// its own struct type and native function.
			case BuildableObjectTemplate.BuildableObjectType.Conveyor:
                {
                    ConveyorDataSystemControls dsc = MessagePackSerializer.Deserialize<ConveyorDataSystemControls>(dcsData, GlobalStateManager.msgp_options_fast);

                    DSF_Conveyor.conveyorEntity_modifyDSC(entityId, IOBool.iofalse, ref dsc);
                }
				break;
			case BuildableObjectTemplate.BuildableObjectType.DataCompareEntity:
                {
                    DataCompareEntityDataSystemControls dsc = MessagePackSerializer.Deserialize<DataCompareEntityDataSystemControls>(dcsData, GlobalStateManager.msgp_options_fast);

                    DSF_DataCompare.dataCompareEntity_modifyDSC(entityId, IOBool.iofalse, ref dsc);
                }
				break;
			case BuildableObjectTemplate.BuildableObjectType.DataMemoryEntity:
                {
                    DataMemoryEntityDataSystemControls dsc = MessagePackSerializer.Deserialize<DataMemoryEntityDataSystemControls>(dcsData, GlobalStateManager.msgp_options_fast);

                    DSF_DataMemory.dataMemoryEntity_modifyDSC(entityId, IOBool.iofalse, ref dsc);
                }
				break;
			case BuildableObjectTemplate.BuildableObjectType.DataProcessingEntity:
				{
					DataProcessingEntityDataSystemControls dsc = MessagePackSerializer.Deserialize<DataProcessingEntityDataSystemControls>(dcsData, GlobalStateManager.msgp_options_fast);

                    DSF_DataProcessor.dataProcessorEntity_modifyDSC(entityId, IOBool.iofalse, ref dsc);
                }
				break;
			case BuildableObjectTemplate.BuildableObjectType.DataSourceEntity:
				{
					// Data sources send a flat int array: indices 0 to 19 hold signal values, 20
					// to 39 the matching signal ids, and 40 the broadcast flag.
					int[] dcsRaw = MessagePackSerializer.Deserialize<int[]>(dcsData, GlobalStateManager.msgp_options_fast);

					// Null or short data is logged and nothing is written; elements past index 40
					// are ignored.
					if (dcsRaw == null || dcsRaw.Length < 41)
					{
						Debug.LogError("SetDataSystemControlsEvent.applyDCS: data source settings have an unexpected length");
						break;
					}

					int[] signalValueArray = new int[20];
					int[] signalIDArray = new int[20];

					// Only exactly 1 counts as enabled; any other value means off.
					bool broadcastEnabled = (dcsRaw[40] == 1);						

					// Splits the pairs, so for example dcsRaw[3] and dcsRaw[23] become the value
					// and id of entry 3.
					for (int i = 0; i < 20; i++)
					{
						signalValueArray[i] = dcsRaw[i];
						signalIDArray[i] = dcsRaw[20 + i];
					}

					// The count is Mathf.Min(20, 20) = 20, so all entries are written in one call.
					DSF_DataSource.dataSourceEntity_ioDSC(entityId, signalValueArray, signalIDArray, Mathf.Min(signalValueArray.Length, signalIDArray.Length), IOBool.iofalse);

					//if this is a wireless sender, also set whether it was broadcasting or not
					BuildableObjectTemplate pulledBOT = ItemTemplateManager.getBuildableObjectTemplate(botId);

					// A missing template or any other mode leaves the broadcast state untouched,
					// and dcsRaw[40] is then ignored.
					if (pulledBOT != null && pulledBOT.dataSourceEntity_mode == 1)	//1: wireless
					{
						DSF_DataSource.dataSourceEntity_setBroadcastState(entityId, broadcastEnabled ? IOBool.iotrue : IOBool.iofalse);	
                    }
                }
				break;
			case BuildableObjectTemplate.BuildableObjectType.Door:
                {
                    DoorDataSystemControls dsc = MessagePackSerializer.Deserialize<DoorDataSystemControls>(dcsData, GlobalStateManager.msgp_options_fast);

                    DSF_Door.doorEntity_modifyDSC(entityId, IOBool.iofalse, ref dsc);
                }
				break;
			case BuildableObjectTemplate.BuildableObjectType.DroneMiner:
                {
                    DroneMinerDataSystemControls dsc = MessagePackSerializer.Deserialize<DroneMinerDataSystemControls>(dcsData, GlobalStateManager.msgp_options_fast);

                    DSF_DroneMiner.droneEntity_modifyDSC(entityId, IOBool.iofalse, ref dsc);
                }
				break;
			case BuildableObjectTemplate.BuildableObjectType.Light:
                {
                    LightDataSystemControls dsc = MessagePackSerializer.Deserialize<LightDataSystemControls>(dcsData, GlobalStateManager.msgp_options_fast);

                    DSF_Light.lightEntity_modifyDSC(entityId, IOBool.iofalse, ref dsc);
                }
				break;
			case BuildableObjectTemplate.BuildableObjectType.Loader:
                {
                    LoaderDataSystemControls dsc = MessagePackSerializer.Deserialize<LoaderDataSystemControls>(dcsData, GlobalStateManager.msgp_options_fast);

                    DSF_Loader.loaderEntity_modifyDSC(entityId, IOBool.iofalse, ref dsc);
                }
				break;
			case BuildableObjectTemplate.BuildableObjectType.LvgGenerator:
                {
                    LvgGeneratorDataSystemControls dsc = MessagePackSerializer.Deserialize<LvgGeneratorDataSystemControls>(dcsData, GlobalStateManager.msgp_options_fast);

                    DSF_LvgGenerator.lvgGeneratorEntity_modifyDSC(entityId, IOBool.iofalse, ref dsc);
                }
				break;
			case BuildableObjectTemplate.BuildableObjectType.OreVeinMiner:
                {
                    OreVeinMinerDataSystemControls dsc = MessagePackSerializer.Deserialize<OreVeinMinerDataSystemControls>(dcsData, GlobalStateManager.msgp_options_fast);

                    DSF_OreVeinMiner.oreVeinMinerEntity_modifyDSC(entityId, IOBool.iofalse, ref dsc);
                }
				break;
			case BuildableObjectTemplate.BuildableObjectType.Producer:
                {
                    ProducerDataSystemControls dsc = MessagePackSerializer.Deserialize<ProducerDataSystemControls>(dcsData, GlobalStateManager.msgp_options_fast);

                    DSF_Producer.producerEntity_modifyDSC(entityId, IOBool.iofalse, ref dsc);
                }
				break;
			case BuildableObjectTemplate.BuildableObjectType.Pump:
                {
                    PumpDataSystemControls dsc = MessagePackSerializer.Deserialize<PumpDataSystemControls>(dcsData, GlobalStateManager.msgp_options_fast);

                    DSF_Pump.pumpEntity_modifyDSC(entityId, IOBool.iofalse, ref dsc);
                }
				break;
			case BuildableObjectTemplate.BuildableObjectType.Pumpjack:
                {
                    PumpjackDataSystemControls dsc = MessagePackSerializer.Deserialize<PumpjackDataSystemControls>(dcsData, GlobalStateManager.msgp_options_fast);

                    DSF_Pumpjack.pumpjackEntity_modifyDSC(entityId, IOBool.iofalse, ref dsc);
                }
				break;
			case BuildableObjectTemplate.BuildableObjectType.SolarPanel:
                {
                    SolarPanelDataSystemControls dsc = MessagePackSerializer.Deserialize<SolarPanelDataSystemControls>(dcsData, GlobalStateManager.msgp_options_fast);

                    DSF_SolarPanel.solarPanelEntity_modifyDSC(entityId, IOBool.iofalse, ref dsc);
                }
				break;
			case BuildableObjectTemplate.BuildableObjectType.Transformer:
                {
                    TransformerDataSystemControls dsc = MessagePackSerializer.Deserialize<TransformerDataSystemControls>(dcsData, GlobalStateManager.msgp_options_fast);

                    DSF_Transformer.transformerEntity_modifyDSC(entityId, IOBool.iofalse, ref dsc);
                }
				break;
			// Unlisted types only log an error; the entity keeps its settings, and processEvent
			// still calls onDataWriteCB afterwards.
			default:
				Debug.LogError("SetDataSystemControlsEvent.applyDCS: missing implementation for data system settings apply");
				break;
        }
	}
}
