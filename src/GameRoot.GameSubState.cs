/*
 * Adds a nested enum of sub-states to the partial GameRoot class, with fixed integer values.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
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
		/// Zero, so an unassigned GameSubState field reads as None.
		/// </summary>
		None = 0,
		CatchUp = 1,
		CreateSavegame = 2,
		ExitGameCleanup = 3
	}
}
