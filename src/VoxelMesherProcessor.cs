/*
 * Builds voxel mesh tables in the background when the processor is added. One VoxelMesher is
 * constructed per distinct corner-model GameObject referenced by a TerrainBlockType and then
 * queued. Two worker threads pop meshers from the shared list, run FinishBuilding and store the
 * results by the GameObject's instance id. getVoxelMesherOutput joins the workers first, so its
 * caller blocks until every queued mesher is done.
 */
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

public class VoxelMesherProcessor
    : RENMETIX.AssetProcessor
{
    public override void OnAddedToManager()
    {
	GameObject quadsAsset = Resources.Load<GameObject>(@"Mesh/VoxelQuads");

	HashSet<GameObject> materialsInProgress = new HashSet<GameObject>();
	Dictionary<ulong, TerrainBlockType> terrains = RENMETIX.AssetManager.getAllAssetsOfType<TerrainBlockType>();
	foreach (var terrain in terrains.Values)
	{
		if (!(terrain.voxelMeshCorner == null))
		{
			// The HashSet skips models shared by several terrain types, so each is built once.
			if (materialsInProgress.Add(terrain.voxelMeshCorner))
			{
				VoxelMesherInProgress meshMakerContainer = new VoxelMesherInProgress
				{
					goInstanceId = terrain.voxelMeshCorner.GetInstanceID(),
					voxelMesher = new VoxelMesher(terrain.voxelMeshCorner, quadsAsset, 2),
				};

				voxelMeshersBeingProcessed.Add(meshMakerContainer);
			}
		}
	}

	for (int i = 0; i < 2; i++)
	{
	    Thread thread = new Thread(ThreadProc);
	    thread.Start();
	    threads.Add(thread);
	}
    }

    /// <summary>
    /// Takes work from the end of the list under its lock and exits when the list is empty;
    /// FinishBuilding runs outside the lock so both workers build in parallel.
    /// </summary>
    static void ThreadProc()
    {
	while (true)
	{
		VoxelMesherInProgress container = new VoxelMesherInProgress()
		{
			goInstanceId = 0,
			voxelMesher = null,
		};
		lock(voxelMeshersBeingProcessed)
		{
			if (voxelMeshersBeingProcessed.Count == 0)
			{
				break;
			}
			container = voxelMeshersBeingProcessed[voxelMeshersBeingProcessed.Count - 1];
			voxelMeshersBeingProcessed.RemoveAt(voxelMeshersBeingProcessed.Count - 1);
		}

		container.voxelMesher.FinishBuilding();
		lock(voxelMesherOutput)
		{
			voxelMesherOutput[container.goInstanceId] = new VoxelMesherOutput
			{
				lodCount = container.voxelMesher.getLODCount(),
				terrainToMeshIdx = container.voxelMesher.GetTerrainToMeshIdx(),
				uniqueCombinesMeshes = container.voxelMesher.GetUniqueCombinedMeshes()
			};
		}
	}
    }

    static void WaitForVoxelMeshesToBeProcessed()
    {
	// After the first call threads is null, so later calls return at once.
	if (threads == null) { return; }

	foreach (Thread thread in threads)
	{
	    thread.Join();
	}
	threads = null;
	voxelMeshersBeingProcessed.Clear();
	voxelMeshersBeingProcessed = null;
    }

    private struct VoxelMesherInProgress
    {
	    public VoxelMesher voxelMesher;
	    public int goInstanceId;
    }
    /// <summary>
    /// Static, so all instances share one queue and one output map.
    /// </summary>
    static List<Thread> threads = new List<Thread>();
    static List<VoxelMesherInProgress> voxelMeshersBeingProcessed = new List<VoxelMesherInProgress>();
    static Dictionary<int, VoxelMesherOutput> voxelMesherOutput = new Dictionary<int, VoxelMesherOutput>();

    public Dictionary<int, VoxelMesherOutput> getVoxelMesherOutput()
    {
	WaitForVoxelMeshesToBeProcessed();
	return voxelMesherOutput;
    }

    public class VoxelMesherOutput
    {
	public int lodCount;
	public int[] terrainToMeshIdx;
	public List<VoxelMesher.CombinedMesh> uniqueCombinesMeshes;
    };
};
