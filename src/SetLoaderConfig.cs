/*
 * A lockstep event that carries a loader configuration change, serialized with MessagePack under
 * keys 0 to 4. processEvent first passes the character hash, entity, filter id and direction to
 * the native loader call, converting the bool to IOBool. It then applies the data-system controls
 * through DSF_Loader.loaderEntity_modifyDSC, passing dcs by reference.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using System.Runtime.InteropServices;
using Unity.Mathematics;
using PDX;
using MessagePack;

[MessagePackObject(false)]
public class SetLoaderConfig : GameRoot.LockstepEvent
{
	[Key(0)] public ulong characterHash;
	[Key(1)] public ulong entityId;
	[Key(2)] public ulong filterItemTemplateId;
	[Key(3)] public bool isInput;
	[Key(4)] public LoaderDataSystemControls dcs;

	[DllImport("FoundryNative")] public static extern void loaderEntity_processSetConfigEvent(ulong characterHash, ulong entityId, ulong filterItemTemplateId, IOBool isInput);

	public SetLoaderConfig(ulong characterHash, ulong entityId, ulong filterItemTemplateId, bool isInput, LoaderDataSystemControls dcs)
	{
		this.characterHash = characterHash;
		this.entityId = entityId;
		this.filterItemTemplateId = filterItemTemplateId;
		this.isInput = isInput;
		this.dcs = dcs;
	}

	public override void processEvent()
	{
		loaderEntity_processSetConfigEvent(this.characterHash, this.entityId, this.filterItemTemplateId, this.isInput ? IOBool.iotrue : IOBool.iofalse);
		DSF_Loader.loaderEntity_modifyDSC(this.entityId, IOBool.iofalse, ref this.dcs);
	}
}
