/*
 * Swaps every mesh material under an object for a pooled dissolve material, lets the caller step
 * the effect, and then restores the originals. Two maps filled by init from the root object drive
 * both directions: one maps material slot index to instance id, the other maps instance id to
 * material. setDissolveMaterials is followed by repeated advanceDissolveEffect calls, then by
 * resetDissolveEffect or cleanUp.
 */
using System.Collections.Generic;
using UnityEngine;

public class DissolveAnimationHelper : MonoBehaviour
{
	/// <summary>
	/// Maps each material slot, counted across renderers in order, to the instance id of its
	/// original material.
	/// </summary>
	protected Dictionary<int, int> dict_materialIdByIdx = new Dictionary<int, int>();

	protected Dictionary<int, Material> dict_materialsByInstanceId = new Dictionary<int, Material>();

	protected Dictionary<int, ResourceDB.DissolveMaterialInstance> dict_dissolveMaterialsByInstanceId_dmi = new Dictionary<int, ResourceDB.DissolveMaterialInstance>();

	protected Dictionary<int, Material> dict_dissolveMaterialsByInstanceId = new Dictionary<int, Material>();

	private GameObject rootGameObject;

	private bool dissolveEffectActive;

	private void init()
	{
		BuildableObjectGO.initMaterials(rootGameObject, dict_materialIdByIdx, dict_materialsByInstanceId);
	}

	public void cleanUp()
	{
		// Guarded so that an inactive helper does not log the warning.
		if (dissolveEffectActive)
		{
			resetDissolveEffect();
		}
	}

	public void setDissolveMaterials(bool isSpawn)
	{
		// Resetting first empties the dissolve dictionaries, so the Add calls below cannot throw
		// on duplicate keys.
		if (dissolveEffectActive)
		{
			resetDissolveEffect();
		}
		foreach (KeyValuePair<int, Material> dict_materialsByInstanceId in this.dict_materialsByInstanceId)
		{
			// Spawning runs the dissolve from one to zero, and removal runs it from zero to one.
			ResourceDB.DissolveMaterialInstance manualDissolveMaterial = ResourceDB.getManualDissolveMaterial(dict_materialsByInstanceId.Value, isSpawn ? ResourceDB.DissolveMaterialInstance.DissolveDirection.OneToZero : ResourceDB.DissolveMaterialInstance.DissolveDirection.ZeroToOne, ResourceDB.DissolveMaterialInstance.DissolveType.DefaultManual, Color.magenta);
			dict_dissolveMaterialsByInstanceId_dmi.Add(dict_materialsByInstanceId.Key, manualDissolveMaterial);
			dict_dissolveMaterialsByInstanceId.Add(dict_materialsByInstanceId.Key, manualDissolveMaterial.material);
		}
		// num counts material slots across all mesh and skinned mesh renderers not tagged
		// IMPOSTOR, so renderer order and slot counts must match those recorded in
		// dict_materialIdByIdx. For example, if the first renderer has two slots, the second
		// renderer's first slot is index 2.
		int num = 0;
		Renderer[] componentsInChildren = base.gameObject.GetComponentsInChildren<Renderer>();
		foreach (Renderer renderer in componentsInChildren)
		{
			if ((renderer is MeshRenderer || renderer is SkinnedMeshRenderer) && !renderer.CompareTag("IMPOSTOR"))
			{
				Material[] array = new Material[renderer.sharedMaterials.Length];
				for (int j = 0; j < renderer.sharedMaterials.Length; j++)
				{
					array[j] = dict_dissolveMaterialsByInstanceId[dict_materialIdByIdx[num]];
					num++;
				}
				renderer.sharedMaterials = array;
			}
		}
		dissolveEffectActive = true;
	}

	public bool advanceDissolveEffect()
	{
		bool result = true;
		// Every instance is advanced on each call. The result is true only once all of them report
		// true, and it is also true when there are none.
		foreach (ResourceDB.DissolveMaterialInstance value in dict_dissolveMaterialsByInstanceId_dmi.Values)
		{
			if (!value.advanceDissolveEffect())
			{
				result = false;
			}
		}
		return result;
	}

	public void resetDissolveEffect()
	{
		if (!dissolveEffectActive)
		{
			Debug.LogWarning("RailMinerGo.resetDissolveEffect called but is not active.");
			return;
		}
		BuildableObjectGO.resetDefaultMaterial(base.gameObject, dict_materialIdByIdx, dict_materialsByInstanceId);
		foreach (KeyValuePair<int, ResourceDB.DissolveMaterialInstance> dict_dissolveMaterialsByInstanceId_dmi in this.dict_dissolveMaterialsByInstanceId_dmi)
		{
			ResourceDB.returnDissolveMaterial(dict_dissolveMaterialsByInstanceId_dmi.Value.material, dict_dissolveMaterialsByInstanceId_dmi.Value.dissolveType);
		}
		dict_dissolveMaterialsByInstanceId_dmi.Clear();
		dict_dissolveMaterialsByInstanceId.Clear();
		dissolveEffectActive = false;
	}
}
