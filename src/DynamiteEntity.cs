/*
 * Tracks one landed dynamite charge in fixed-point world space. Each entity, whether built from a
 * landing or from a savegame record, registers itself under its id in both its chunk's and its
 * owner's dictionary, and destroy removes it from both and despawns its GameObject. The visual is
 * optional: spawnDynamiteGO and despawnDynamiteGO add or drop it, while
 * spawnDynamiteGOWithMovement makes a separate flying GameObject for a throw with no entity behind
 * it. toSavegame and initializeFromSavegame round-trip id, owner hash, template id, position,
 * rotation and chunk id.
 */
using static FixedPointMath;
using System.Runtime.CompilerServices;
using UnityEngine;


public class DynamiteEntity
{
	public ulong id;

	public Character relatedCharacter;

	public ItemTemplate relatedItemTemplate;

	public FPM_V3 positionAfterLanding_fpm;

	public Quaternion rotation;

	public ulong chunkId;

	public DynamiteGO relatedGameObject;

	/// <summary>
	/// Marks the entity as already queued in a detonation chain, so the explosion pass never queues
	/// it twice.
	/// </summary>
	public bool _addedToIterationList;

	public DynamiteEntity(Character character, ItemTemplate itemTemplate, Chunk chunk, long positionX_fpm, long positionY_fpm, long positionZ_fpm, Quaternion rotation)
	{
		id = EntityManager.generateNewEntityId(45uL, 0uL);
		relatedCharacter = character;
		relatedItemTemplate = itemTemplate;
		this.rotation = rotation;
		positionAfterLanding_fpm.x = positionX_fpm;
		positionAfterLanding_fpm.y = positionY_fpm;
		positionAfterLanding_fpm.z = positionZ_fpm;
		chunkId = chunk.chunkId;
		// Dictionary.Add throws on a duplicate key, so each new id must be unique within both the
		// chunk and the character.
		chunk.dict_dynamiteEntities.Add(id, this);
		relatedCharacter.dict_dynamiteEntities.Add(id, this);
	}

	public DynamiteEntity(CubeSavegame.DynamiteEntityData data, Chunk parentChunk)
	{
		initializeFromSavegame(data, parentChunk);
	}

	public void spawnDynamiteGO()
	{
		// The object cast compares the plain reference and skips UnityEngine.Object's overloaded
		// equality, so a GameObject destroyed elsewhere but still referenced here blocks a
		// respawn.
		if ((object)relatedGameObject == null)
		{
			Vector3 position = default(Vector3);
			// Fixed-point values are scaled by 10000: x = 125000 becomes 12.5 units.
			position.x = positionAfterLanding_fpm.x / 10000f;
			position.y = positionAfterLanding_fpm.y / 10000f;
			position.z = positionAfterLanding_fpm.z / 10000f;
			GameObject dynamitePrefab = ResourceDB.dynamitePrefab;
			relatedGameObject = Object.Instantiate(dynamitePrefab, position, rotation).GetComponent<DynamiteGO>();
			relatedGameObject.initLanded(this, relatedCharacter, relatedItemTemplate);
		}
	}

	public void despawnDynamiteGO()
	{
		if ((object)relatedGameObject != null)
		{
			Object.Destroy(relatedGameObject.gameObject);
			relatedGameObject = null;
		}
	}

	public void destroy()
	{
		Chunk chunkByIdx = ChunkManager.getChunkByIdx(chunkId);
		chunkByIdx.dict_dynamiteEntities.Remove(id);
		relatedCharacter.dict_dynamiteEntities.Remove(id);
		despawnDynamiteGO();
	}

	public static DynamiteGO spawnDynamiteGOWithMovement(Character character, ItemTemplate itemTemplate, Vector3 startingPosition, Vector3 appliedForce, long fpm_onThrowCharacterCameraEulerAngleX)
	{
		GameObject dynamitePrefab = ResourceDB.dynamitePrefab;
		DynamiteGO dynamiteGO = Object.Instantiate(dynamitePrefab, startingPosition, Quaternion.identity).GetComponent<DynamiteGO>();
		dynamiteGO.initThrow(character, itemTemplate, fpm_onThrowCharacterCameraEulerAngleX);
		dynamiteGO.rb.AddForce(appliedForce, ForceMode.Impulse);
		// Adds a small impulse spin about the vertical axis on top of the throw force.
		dynamiteGO.rb.AddTorque(new Vector3(0f, 0.15f, 0f), ForceMode.Impulse);
		return dynamiteGO;
	}

	public CubeSavegame.DynamiteEntityData toSavegame()
	{
		CubeSavegame.DynamiteEntityData dynamiteEntityData = new CubeSavegame.DynamiteEntityData
		{
			id = id,
			relatedCharacterHash = relatedCharacter.usernameHash,
			relatedItemTemplateId = relatedItemTemplate.id
		};
		dynamiteEntityData.positionAfterLanding_fpm[0] = this.positionAfterLanding_fpm.x;
		dynamiteEntityData.positionAfterLanding_fpm[1] = this.positionAfterLanding_fpm.y;
		dynamiteEntityData.positionAfterLanding_fpm[2] = this.positionAfterLanding_fpm.z;
		dynamiteEntityData.rotation[0] = rotation.x;
		dynamiteEntityData.rotation[1] = rotation.y;
		dynamiteEntityData.rotation[2] = rotation.z;
		dynamiteEntityData.rotation[3] = rotation.w;
		dynamiteEntityData.chunkId = chunkId;
		return dynamiteEntityData;
	}

	private void initializeFromSavegame(CubeSavegame.DynamiteEntityData data, Chunk parentChunk)
	{
		id = data.id;
		// The owner must resolve from its hash here, since the entity registers itself in that
		// character's dictionary below.
		relatedCharacter = CharacterManager.getByUsernameHash(data.relatedCharacterHash);
		relatedItemTemplate = ItemTemplateManager.getItemTemplate(data.relatedItemTemplateId);
		chunkId = data.chunkId;
		positionAfterLanding_fpm = new FPM_V3(data.positionAfterLanding_fpm[0], data.positionAfterLanding_fpm[1], data.positionAfterLanding_fpm[2]);
		rotation = new Quaternion(data.rotation[0], data.rotation[1], data.rotation[2], data.rotation[3]);
		parentChunk.dict_dynamiteEntities.Add(id, this);
		relatedCharacter.dict_dynamiteEntities.Add(id, this);
	}
}
