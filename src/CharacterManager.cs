using static CubeSavegame;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using UnityEngine;
#if !FINAL
using Debug = UnityEngine.Debug;
#endif
public class CharacterManager
{
	private static CharacterManager 			  				               singleton;

	private Dictionary<ulong, Character> 		  				               dict_characters              = new Dictionary<ulong, Character>();
	private LinkedList<Character> 				  				               list_charactersInWorld       = new LinkedList<Character>();
	private List<Character.ClientData.ColorEntry> 				               list_colorPresets            = new List<Character.ClientData.ColorEntry>();

	private float 								  				               timer_critterSimUpdates      = 10000;

	private long               characterCraftingSpeed_additionalDecrementPercentage_fpm;

	public static void Init(CubeSavegame savegame, bool isServerJoin)
	{
		singleton = new CharacterManager();

		if (savegame.characterManagerData != null)
		{
			singleton.characterCraftingSpeed_additionalDecrementPercentage_fpm = savegame.characterManagerData.characterCraftingSpeed_additionalDecrementPercentage_fpm;
			characterManager_setCharacterCraftingSpeedDecrementPercentage(singleton.characterCraftingSpeed_additionalDecrementPercentage_fpm);
		}

		foreach (CharacterData characterData in savegame.list_characters)
		{
			new Character(characterData, isServerJoin);
		}

		singleton.list_colorPresets.Add(new Character.ClientData.ColorEntry(1, PoMgr._po("COLOR_WHITE", "White"),       Color.white));
		singleton.list_colorPresets.Add(new Character.ClientData.ColorEntry(2, PoMgr._po("COLOR_BLACK", "Black"),       new Color(50 / 255f, 50 / 255f, 50 / 255f)));
		singleton.list_colorPresets.Add(new Character.ClientData.ColorEntry(3, PoMgr._po("COLOR_RED", "Red"),           new Color(245 / 255f, 44 / 255f, 44 / 255f)));
		singleton.list_colorPresets.Add(new Character.ClientData.ColorEntry(4, PoMgr._po("COLOR_ORANGE", "Orange"),     new Color(245 / 255f, 135 / 255f, 12 / 255f)));
		singleton.list_colorPresets.Add(new Character.ClientData.ColorEntry(5, PoMgr._po("COLOR_GREEN", "Green"),       new Color(92 / 255f, 193 / 255f, 32 / 255f)));
		singleton.list_colorPresets.Add(new Character.ClientData.ColorEntry(6, PoMgr._po("COLOR_TEAL", "Teal"),         new Color(0 / 255f, 205 / 255f, 210 / 255f)));
		singleton.list_colorPresets.Add(new Character.ClientData.ColorEntry(7, PoMgr._po("COLOR_BLUE", "Blue"),         new Color(12 / 255f, 97 / 255f, 245 / 255f)));
		singleton.list_colorPresets.Add(new Character.ClientData.ColorEntry(8, PoMgr._po("COLOR_MAGENTA", "Magenta"),   new Color(217 / 255f, 12 / 255f, 217 / 255f)));

		if (isServerJoin)
		{
			foreach (long characterNameHash in savegame.serverJoinData.list_charactersInWorld)
			{
				Character character = singleton.dict_characters[(ulong)characterNameHash];
                singleton.list_charactersInWorld.AddLast(character);
                character.renderCharacter = GameRoot.createRenderCharacter(character, (GameRoot.getClientUsernameHash() == character.usernameHash));
            }
        }
	}

	public static void destroy()
	{
		foreach (var character in singleton.list_charactersInWorld)
		{
			if (character.renderCharacter != null)
			{
				GameObject.Destroy(character.renderCharacter.gameObject);
			}
		}
	}

	public static void lockstepTickUpdate_simulation(ref ulong desyncHash, DesyncDebugData desyncDebugData)
	{
		foreach(Character character in singleton.list_charactersInWorld)
		{
            DesyncDebugData.CharacterData perCharacterData = null;
            if (desyncDebugData != null)
            {
                perCharacterData = new DesyncDebugData.CharacterData();
                desyncDebugData.list_perCharacterData.Add(perCharacterData);
            }

			character.tickUpdate(ref desyncHash, perCharacterData);

            if (desyncDebugData != null)
            {
                perCharacterData.hashAfterTickUpdate_managed = desyncHash;
            }
        }
    }

    public static void renderUpdate()
    {
        Character clientCharacter = GameRoot.getClientCharacter();

        // clientCharacter can be null when in renderTest mode
        if (clientCharacter == null) 
        { 
            return; 
        }

        // Disable movement on all RenderCharacters that are further away than the max view distance
        // We are simply replicating the same distance culling logic as in LastManFoundry to ensure that CharacterControllers will
        // stay perfectly in sync with what you are seeing client side
        if (GameRoot.IsMultiplayerEnabled)
        {
            Vector3 localPlayerXZPos = clientCharacter.position;
            localPlayerXZPos.y = 0;
            foreach(Character character in singleton.list_charactersInWorld)
            {
                // Ignore clientCharacter, obviously
                if(character.sessionOnly_isClientCharacter || character.renderCharacter == null)
                {
                    continue;
                }

                Vector3 xzPos = character.position;
                xzPos.y = 0;
                character.renderCharacter.movementDisabledBecauseOfDistance = Vector3.Distance(xzPos, localPlayerXZPos) > ChunkManager.getMaxViewDistanceInMeters();
            }
        }

        // Update the critter simulation origin every few seconds to ensure that critters always keep simulating
        if (singleton.timer_critterSimUpdates > 15)
        {
            GameRoot.addLockstepEvent(new Character.EnableCritterSimEvent(clientCharacter.usernameHash, (int)clientCharacter.position.x, (int)clientCharacter.position.z, GameRoot.LastProcessedLockstepTickId));
            singleton.timer_critterSimUpdates = 0;
        }
        singleton.timer_critterSimUpdates += Time.deltaTime;
    }

    // Querying the desync hash data that is owned by the native side
    public static void getDesyncHashDataForCharactersFromNative(DesyncDebugData desyncDebugData)
    {
        foreach (DesyncDebugData.CharacterData perCharacterData in desyncDebugData.list_perCharacterData)
        {
            Character.character_getLastHashData(
                perCharacterData.characterUsernameHash,
                ref perCharacterData.inventoryHash,
                ref perCharacterData.craftingQueueHash
            );
        }
    }

    public static Character createNewCharacter(string name)
	{
		return new Character(name);
	}

	public static Character serverOnly_getByClientId(uint clientId)
	{
		if (!GameRoot.IsHostMode)
		{
			Debug.LogError("serverOnly_getByClientId called on non-hostmode client!");
			return null;
		}
		foreach (Character character in singleton.list_charactersInWorld)
		{
			if (character.ServerOnly_currentClientId == clientId)
			{
				return character;
			}
		}
		return null;
	}

	public static Character getByUsernameHash(ulong usernameHash)
	{
		if (!singleton.dict_characters.ContainsKey(usernameHash))
		{
			return null;
		}
		return singleton.dict_characters[usernameHash];
	}

	public static void joinWorld(Character character, uint clientId, ulong platformId)
	{
		if (singleton.list_charactersInWorld.Contains(character))
		{
			Debug.Log("CharacterManager.joinWorld for character (" + character.username + ") that is already joined (in world)!");
			if (!GameRoot.IsMultiplayerEnabled)
			{
				Debug.LogError("Multiplayer mode is disabled, something went wrong. (See character join warning above!)");
				return;
			}
			if (GameRoot.IsHostMode)
			{
				GameRoot.server_kickClientId(character.ServerOnly_currentClientId);
			}
			leaveWorld(character);
		}
		if (GameRoot.IsHostMode)
		{
			character.ServerOnly_currentClientId = clientId;
		}
		character.lastSetPlatformId = platformId;
		singleton.list_charactersInWorld.AddLast(character);
		bool parameters = false;
		if (GameRoot.getClientUsernameHash() == character.usernameHash)
		{
			GameRoot.setClientCharacter(character);
			if (GameRoot.UseVisualInventory)
			{
				InventoryManager.inventoryManager_enableVisualInventory(character.inventoryId);
			}
			parameters = true;
			GameRoot.getSingleton().queueLoadingScreenDestruction();
		}
		if (character.renderCharacter != null)
		{
			character.renderCharacter.despawn();
		}
		character.renderCharacter = GameRoot.createRenderCharacter(character, parameters);
		uint inLocalHost = RPCSystem.HOST_RPC_ID;
		if (!GameRoot.IsHostMode || !parameters)
		{
			inLocalHost = clientId;
		}
		if (GameRoot.IsHostMode)
		{
			character.ServerOnly_rpcId = inLocalHost;
		}
		GameRoot.World.Events.Trigger<OnCharacterJoinedWorld>(new OnCharacterJoinedWorld
		{
			character = character
		});
	}

	public static void leaveWorld(Character character)
	{
		if (singleton.list_charactersInWorld.Remove(character))
		{
			GameRoot.World.Events.Trigger<OnCharacterLeftWorld>(new OnCharacterLeftWorld
			{
				character = character
			});
		}
		if (GameRoot.IsHostMode)
		{
			character.ServerOnly_currentClientId = uint.MaxValue;
		}
		if (character.renderCharacter != null)
		{
			character.renderCharacter.despawn();
		}
		character.renderCharacter = null;
	}

	public static void registerNewCharacter(Character character)
	{
		singleton.dict_characters.Add(character.usernameHash, character);
	}

	public static bool hasAnyCharactersCreated()
	{
		return singleton.dict_characters.Count > 0;
	}

	public static LinkedList<Character> getCharactersInWorld()
	{
		return singleton.list_charactersInWorld;
	}

	public static int getCharactersInWorldCount()
	{
		return singleton.list_charactersInWorld.Count;
	}

	public static bool isCharacterInWorld(ulong usernameHash)
	{
		foreach (Character character in singleton.list_charactersInWorld)
		{
			if (character.usernameHash == usernameHash)
			{
				return true;
			}
		}
		return false;
	}

	public static void increasePlayerInventorySizeByResearch(int additionalSlots)
	{
		if (additionalSlots <= 0)
		{
			return;
		}
		foreach (Character value in singleton.dict_characters.Values)
		{
			InventoryManager.inventoryManager_enlargeInventory(value.inventoryId, (uint)additionalSlots);
		}
	}

	public static void increasePlayerCharacterCraftingSpeedByResearch(long additionalDecrementPercentage_fpm)
	{
		if (additionalDecrementPercentage_fpm <= 0)
		{
			return;
		}

		long newValue = Math.Min(singleton.characterCraftingSpeed_additionalDecrementPercentage_fpm + additionalDecrementPercentage_fpm, 900000L);
        singleton.characterCraftingSpeed_additionalDecrementPercentage_fpm = newValue;
		characterManager_setCharacterCraftingSpeedDecrementPercentage(singleton.characterCraftingSpeed_additionalDecrementPercentage_fpm);
    }

	public static long getCharacterCraftingSpeedDecrementPercentage()
	{
        return singleton.characterCraftingSpeed_additionalDecrementPercentage_fpm;
    }

    public static bool validateItemRequirementTask(ItemTemplate itemTemplate, int amount, ref int amountProgress)
	{
		if (characterManager_validateItemRequirementTask(itemTemplate.id, amount, ref amountProgress) == IOBool.iotrue)
		{
			return true;
		}
		return false;
	}

	public static bool validateItemEquippedTask(ItemTemplate itemTemplate)
	{
		if (singleton == null)
		{
			return false;
		}
		foreach (Character value in singleton.dict_characters.Values)
		{
			if (itemTemplate == value.saveSyncData.getEquippedItemTemplate())
			{
				return true;
			}
		}
		return false;
	}

	public static void toggleCharacterNamePlates(bool newState)
	{
		foreach (Character character in singleton.list_charactersInWorld)
		{
			if (character.renderCharacter != null)
			{
				character.renderCharacter.uiTextMeshPro_username.enabled = newState;
			}
		}
	}

	public static void reloadMaxAmountCraftableFromNative(ulong characterNameHash)
	{
		Character clientCharacter = GameRoot.getClientCharacter();
		Character.character_populateMaxCraftableArray(characterNameHash, clientCharacter.maxAmountCraftable, (uint)clientCharacter.maxAmountCraftable.Length);
		CraftingFrame.refreshMaxAmountCraftingSlots();
	}

	public static List<Character.ClientData.ColorEntry> getListWithColorPresets()
	{
		return singleton.list_colorPresets;
	}

	public static void populateSavegame(ref CubeSavegame savegame, bool isForServerJoin)
	{
		foreach (KeyValuePair<ulong, Character> dict_character in singleton.dict_characters)
		{
			savegame.list_characters.Add(dict_character.Value.toSavegame(isForServerJoin));
		}
		savegame.characterManagerData.characterCraftingSpeed_additionalDecrementPercentage_fpm = singleton.characterCraftingSpeed_additionalDecrementPercentage_fpm;
		if (isForServerJoin)
		{
			foreach (Character item in singleton.list_charactersInWorld)
			{
				savegame.serverJoinData.list_charactersInWorld.Add((long)item.usernameHash);
			}
		}
	}

	[DllImport("FoundryNative", CallingConvention = CallingConvention.Cdecl, EntryPoint = "characterManager_createNew")]
	public static extern void characterManager_createNew(ulong characterNameHash, string characterName, ref ulong inventoryIdOut);

	[DllImport("FoundryNative", EntryPoint = "characterManager_setClientCharacter")]
	public static extern void characterManager_setClientCharacter(ulong characterNameHash);

	[DllImport("FoundryNative", EntryPoint = "characterManager_setLastCharacterPosition")]
	public static extern void characterManager_setLastCharacterPosition(ulong characterId, v3 lastPos);

	[DllImport("FoundryNative", EntryPoint = "characterManager_validateItemRequirementTask")]
	public static extern IOBool characterManager_validateItemRequirementTask(ulong itemTemplateId, int amount, ref int amountProgress);


    [DllImport("FoundryNative", EntryPoint = "characterManager_setCharacterCraftingSpeedDecrementPercentage")]
	public static extern void characterManager_setCharacterCraftingSpeedDecrementPercentage(long newValue);
}
