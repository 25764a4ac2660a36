/*
 * Lockstep event that detonates every charge a character has placed, plus any charge caught in a
 * blast. processEvent queues the owner's charges, then takes them in order: each carves a sphere
 * of terrain, demolishes building parts inside it, queues further charges within its radius in the
 * touched chunks, hands the blast to BuildingManager and destroys itself. The start and finalize
 * calls on BuildingManager bracket the whole chain.
 */
using MessagePack;
using System.Collections.Generic;
using UnityEngine;

[MessagePackObject()]
public class DynamiteTriggerExplosionEvent : GameRoot.LockstepEvent
{
	[Key(0)]
	public ulong characterHash;

	public DynamiteTriggerExplosionEvent(ulong characterHash)
	{
		this.characterHash = characterHash;
	}

	public override void processEvent()
	{
		Character byUsernameHash = CharacterManager.getByUsernameHash(characterHash);
		if (byUsernameHash == null)
		{
			Debug.LogWarning("DynamiteTriggerExplosionEvent: missing character, hash: " + characterHash);
			return;
		}
		// The detonator animation plays only on other clients that render this character.
		if (GameRoot.getClientCharacter() != null && characterHash != GameRoot.getClientCharacter().usernameHash && (object)byUsernameHash.renderCharacter != null)
		{
			byUsernameHash.renderCharacter.triggerExplosiveDetonator();
		}
		BuildingManager.buildingManager_startDynamiteExplosion();
		// Copying into a list lets destroy remove entities from the owner's and chunks'
		// dictionaries without changing a collection that is being enumerated.
		List<DynamiteEntity> list = new List<DynamiteEntity>(64);
		foreach (DynamiteEntity value2 in byUsernameHash.dict_dynamiteEntities.Values)
		{
			list.Add(value2);
			value2._addedToIterationList = true;
		}
		HashSet<ulong> hashSet = new HashSet<ulong>();
		while (list.Count > 0)
		{
			DynamiteEntity dynamiteEntity = list[0];
			list.RemoveAt(0);
			Vector3Int center = dynamiteEntity.positionAfterLanding_fpm.toBlockCoordinates();
			int explosionRadius = dynamiteEntity.relatedItemTemplate.explosionRadius;
			int num2 = 0;
			for (int i = -explosionRadius; i <= explosionRadius; i++)
			{
				for (int j = -explosionRadius; j <= explosionRadius; j++)
				{
					for (int k = -explosionRadius; k <= explosionRadius; k++)
					{
						// Keeps offsets strictly inside the radius: with radius 2, squared
						// distances 0 to 3 survive, which is exactly the 3×3×3 cube of 27 blocks.
						if (i * i + j * j + k * k >= explosionRadius * explosionRadius)
						{
							continue;
						}
						Vector3Int worldCoord = new Vector3Int(center.x + i, center.y + j, center.z + k);
						Chunk outChunk;
						uint outFlatIdx;
						byte terrainDataForWorldCoord = ChunkManager.getTerrainDataForWorldCoord(worldCoord, out outChunk, out outFlatIdx);
						if (outChunk != null)
						{
							// Bytes 1 to 127 are handled as terrain blocks; any other nonzero byte
							// is looked up in the chunk's building part array; 0 is skipped.
							if (terrainDataForWorldCoord != 0 && terrainDataForWorldCoord < 128)
							{
								TerrainBlockType terrainBlockTemplateByByteIdx = ItemTemplateManager.getTerrainBlockTemplateByByteIdx(terrainDataForWorldCoord);
								byte tbHpPercentage = 0;
								if (terrainBlockTemplateByByteIdx.destructible && terrainBlockTemplateByByteIdx.requiredMiningHardnessLevel <= ResearchSystem.getUnlockedMiningHardnessLevel() && ChunkManager.chunks_removeTerrainBlock(outChunk.chunkId, outFlatIdx, ref tbHpPercentage) == IOBool.iotrue)
								{
									num2++;
									// The counter runs across the whole sphere; once it reaches 20
									// and the current block's chunk is visible, one shatter cube
									// is queued and the count resets.
									if (num2 >= 20 && ChunkManager.isChunkVisible(outChunk.chunkId))
									{
										ChunkManager.queueDelayedVisualObjectSpawn(new ChunkManager.DelayedVisualObjectSpawn(0, ResourceDB.lowShatterCube, new Vector3((float)worldCoord.x + 0.5f, (float)worldCoord.y + 0.5f, (float)worldCoord.z + 0.5f), Quaternion.identity, Vector3.one, hasExplosionForce: true, 100f, worldCoord, 10f, terrainBlockTemplateByByteIdx, null));
										num2 = 0;
									}
								}
							}
							else if (terrainDataForWorldCoord != 0)
							{
								uint outBuildingPartArray = outChunk.getBuildingPartArrayData(outFlatIdx, out var outUlong);
								if (outBuildingPartArray != 0 && outUlong != 0)
								{
									BuildingManager.buildingManager_demolishBuildingEntityForDynamite(outUlong);
								}
							}
							// Every chunk holding a cell of the sphere is recorded, even when the
							// cell was empty, so its charges can be chained.
							hashSet.Add(outChunk.chunkId);
						}
					}
				}
			}
			foreach (ulong item in hashSet)
			{
				Chunk chunkByIdx = ChunkManager.getChunkByIdx(item);
				foreach (DynamiteEntity value3 in chunkByIdx.dict_dynamiteEntities.Values)
				{
					// Charges from any owner qualify, since chunk dictionaries hold every landed
					// charge; this distance test includes the radius itself, unlike the strict
					// sphere test above.
					if (!value3._addedToIterationList && Vector3Int.Distance(center, value3.positionAfterLanding_fpm.toBlockCoordinates()) <= (float)dynamiteEntity.relatedItemTemplate.explosionRadius)
					{
						list.Add(value3);
						value3._addedToIterationList = true;
					}
				}
			}
			hashSet.Clear();
			int damageOverTimeTicks = 1;
			BuildingManager.buildingManager_processDynamiteExplosion(new v3i(center), explosionRadius, damageOverTimeTicks, new v3(dynamiteEntity.positionAfterLanding_fpm.toV3()));
			if ((object)dynamiteEntity.relatedGameObject != null)
			{
				dynamiteEntity.relatedGameObject.triggerExplosion();
			}
			AudioManager.playSoundEffectAtPosition(ResourceDB.resourceLinker.audioClip_dynamiteExplosion, dynamiteEntity.positionAfterLanding_fpm.toV3(), 1f, 50f);
			dynamiteEntity.destroy();
		}
		BuildingManager.buildingManager_finalizeDynamiteExplosion();
	}
}
