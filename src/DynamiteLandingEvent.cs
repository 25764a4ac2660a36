/*
 * Lockstep event that turns a thrown charge into a landed DynamiteEntity. processEvent resolves
 * the owner and item template, finds the chunk under the fixed-point position, creates the entity
 * there and shows its GameObject only when that chunk is visible. It then destroys the flying
 * placeholder that DynamiteThrowEvent registered under the same id, and plays a landing sound on
 * every client except the thrower's.
 */
using static FixedPointMath;
using MessagePack;
using UnityEngine;

[MessagePackObject()]
public class DynamiteLandingEvent : GameRoot.LockstepEvent
{
	[Key(0)]
	public ulong characterHash;

	[Key(1)]
	public ulong itemTemplateId;

	[Key(2)]
	public long positionX_fpm;

	[Key(3)]
	public long positionY_fpm;

	[Key(4)]
	public long positionZ_fpm;

	[Key(5)]
	public float rotation_x;

	[Key(6)]
	public float rotation_y;

	[Key(7)]
	public float rotation_z;

	[Key(8)]
	public float rotation_w;

	[Key(9)]
	public ulong originDynamiteGO_placeholderId;

	public DynamiteLandingEvent(ulong characterHash, ulong itemTemplateId, long positionX_fpm, long positionY_fpm, long positionZ_fpm, float rotation_x, float rotation_y, float rotation_z, float rotation_w, ulong originDynamiteGO_placeholderId)
	{
		this.characterHash = characterHash;
		this.itemTemplateId = itemTemplateId;
		this.positionX_fpm = positionX_fpm;
		this.positionY_fpm = positionY_fpm;
		this.positionZ_fpm = positionZ_fpm;
		this.rotation_x = rotation_x;
		this.rotation_y = rotation_y;
		this.rotation_z = rotation_z;
		this.rotation_w = rotation_w;
		this.originDynamiteGO_placeholderId = originDynamiteGO_placeholderId;
	}

	public override void processEvent()
	{
		Character byUsernameHash = CharacterManager.getByUsernameHash(characterHash);
		if (byUsernameHash == null)
		{
			Debug.LogWarning("DynamiteLandingEvent: missing character, hash: " + characterHash);
			return;
		}
		ItemTemplate itemTemplate = ItemTemplateManager.getItemTemplate(itemTemplateId);
		if (itemTemplate == null)
		{
			Debug.LogWarning("DynamiteLandingEvent: invalid itemTemplate id: " + itemTemplateId);
			return;
		}
		// Integer division by 10000 turns fixed-point into whole world units, so 125000 becomes
		// 12; a missing character, template or chunk ends processing with a warning and no entity.
		Chunk chunkByWorldCoords = ChunkManager.getChunkByWorldCoords((int)(positionX_fpm / 10000), (int)(positionZ_fpm / 10000));
		if (chunkByWorldCoords == null)
		{
			Debug.LogWarning("DynamiteLandingEvent: could not get chunk " + (int)(positionX_fpm / 10000) + " " + (int)(positionZ_fpm / 10000));
			return;
		}
		DynamiteEntity dynamiteEntity = new DynamiteEntity(byUsernameHash, itemTemplate, chunkByWorldCoords, positionX_fpm, positionY_fpm, positionZ_fpm, new Quaternion(rotation_x, rotation_y, rotation_z, rotation_w));
		if (ChunkManager.isChunkVisible(chunkByWorldCoords.chunkId))
		{
			dynamiteEntity.spawnDynamiteGO();
		}
		// An id of 0 means no placeholder was registered, so the lookup is skipped.
		if (originDynamiteGO_placeholderId != 0 && BuildingManager.client_tryGetGenericPlaceholder(originDynamiteGO_placeholderId, out DynamiteGO dynamiteGO))
		{
			// The dictionary entry is dropped first; the Destroy call then runs only if Unity
			// still reports the flying GameObject as alive.
			BuildingManager.client_removeGenericPlaceholderFromDictionary(originDynamiteGO_placeholderId);
			if (dynamiteGO != null)
			{
				Object.Destroy(dynamiteGO.gameObject);
			}
		}
		Character clientCharacter = GameRoot.getClientCharacter();
		// The thrower's own client is skipped, and with no client character no sound plays.
		if (clientCharacter != null && clientCharacter.usernameHash != characterHash)
		{
			Vector3 position = default(Vector3);
			position.x = 1f * (float)positionX_fpm / 10000f;
			position.y = 1f * (float)positionY_fpm / 10000f;
			position.z = 1f * (float)positionZ_fpm / 10000f;
			AudioManager.playSoundEffectAtPosition(ResourceDB.resourceLinker.audioClip_dynamiteLand, position, 1f, 8f);
		}
	}
}
