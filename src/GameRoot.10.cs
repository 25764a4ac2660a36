using System;
using UnityEngine;
using I2.Loc;
using UnityEngine.EventSystems;
using PixeleyeStudios.ServerBrowserSystem;
using MessagePack;
using System.Diagnostics;
using Debug = UnityEngine.Debug;
using UnityEngine.Rendering.PostProcessing;
using Sirenix.OdinInspector;
using System.Net.Http;
using HarmonyLib;

public partial class GameRoot : MonoBehaviour
{
	public enum GameSubState
	{
		/// <summary>
		/// Zero means no sub-state is active, which is also the default value of the enum.
		/// </summary>
		None = 0,
		CatchUp = 1,
		CreateSavegame = 2,
		ExitGameCleanup = 3
	}

	/// <summary>
	/// One entry per lockstep event: which type fired and the simulation tick it fired on.
	/// </summary>
	private struct LockstepDebugHistoryEntry
	{
		public Type type;

		public ulong tick;
	}

	public delegate void _nativePlayAudioClipAtPosition(int audioClipIdx, v3 pos);

	public delegate void _pushChunkGenerationForBenchmarkTests(ulong cidx);

	/// <summary>
	/// Values are distinct powers of two so several tools can be combined in one mask with bitwise
	/// OR; the enum lacks [Flags], so ToString shows combined values as plain numbers.
	/// </summary>
	public enum eUsedDebugToolsFlags
	{
		ItemSpawn = 1,
		AdvancedDayNightCycle = 2,
		SpawnedBenchmarkFactory = 4
	}
}
