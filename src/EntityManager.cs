/*
 * Builds 64-bit entity ids from three parts: the entity type in the top 8 bits, an optional
 * reserved value in bits 40 to 55, and a per-type counter in the low 40 bits. The counters live in
 * one static instance. Init creates that instance and fills it from the savegame, so Init must run
 * before any id is generated. populateSavegame copies the counters back so that ids keep rising
 * across loads.
 */
using UnityEngine;

public class EntityManager
{
	/// <summary>
	/// Entity types (the top 8 bits of an entity id) that the managed code checks for; see also
	/// EntityTypes. The native library hands out the ids of these entities.
	/// </summary>
	public const ulong ENTITY_TYPE_CONVEYOR = 24;
	public const ulong ENTITY_TYPE_STORAGE = 25;
	public const ulong ENTITY_TYPE_POLE = 26;
	public const ulong ENTITY_TYPE_SIGN = 27;
	public const ulong ENTITY_TYPE_BEACON = 28;
	public const ulong ENTITY_TYPE_ELEVATOR_MAIN = 29;
	public const ulong ENTITY_TYPE_TRAIN_TRACK = 30;
	public const ulong ENTITY_TYPE_TRAIN_VEHICLE = 31;
	public const ulong ENTITY_TYPE_OVERFLOW_PORT = 32;
	public const ulong ENTITY_TYPE_INGO_LOADER_EXPORT = 33;
	public const ulong ENTITY_TYPE_ASSEMBLY_LINE_MULTI = 34;
	public const ulong ENTITY_TYPE_COSMETIC_MOD_STATION = 35;

	/// <summary>
	/// Holds the last counter issued for each type, indexed by the type value. The 256 slots match
	/// the 8-bit type field.
	/// </summary>
	private ulong[] lastUsedId = new ulong[256];

	private static EntityManager singleton;

	public static void Init(CubeSavegame savegame)
	{
		singleton = new EntityManager();
		loadFromSavegame(savegame);
	}

	public static ulong getTypeFromEntityId(ulong entityId)
	{
		return entityId >> 56;
	}

	public static bool checkForEntityType(ulong entityId, ulong entityType)
	{
		// Masks to one byte after the shift, so only the top 8 bits are compared with entityType.
		return (entityId >> 56 & 0xFF) == entityType;
	}

	public static ulong generateNewEntityId(ulong entityType, ulong reserved = 0uL)
	{
		// The counter is incremented before use, so a fresh type's first id has counter 1.
		// Example: type 24 with reserved 0 and a counter going from 4 to 5 gives (24 << 56) | 5.
		ulong num = (entityType << 56) | ((reserved << 40) & 0xFFFFFFFFFFFFFFuL);
		singleton.lastUsedId[entityType]++;
		return num | (singleton.lastUsedId[entityType] & 0xFFFFFFFFFFuL);
	}

	public static void populateSavegame(ref CubeSavegame savegame)
	{
		for (int i = 0; i < singleton.lastUsedId.Length; i++)
		{
			// The counters are stored as signed longs. Values above the signed range would come
			// back negative, but the cast back to ulong in loadFromSavegame restores the same
			// bits.
			savegame.entityIdGen[i] = (long)singleton.lastUsedId[i];
		}
	}

	public static void loadFromSavegame(CubeSavegame savegame)
	{
		for (int i = 0; i < savegame.entityIdGen.Length; i++)
		{
			singleton.lastUsedId[i] = (ulong)savegame.entityIdGen[i];
		}
	}
}
