// Stand-in for the engine's UnityEngine.LayerMask: the project's layer table is not shipped, so the built-in layers keep
// their numbers and each other name gets the next free layer the first time it is asked for.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Serializable]
	public struct LayerMask
	{
		static readonly string[] s_Names = new string[32];
		static readonly Dictionary<string, int> s_Layers = new Dictionary<string, int>();

		static LayerMask()
		{
			Define(0, "Default");
			Define(1, "TransparentFX");
			Define(2, "Ignore Raycast");
			Define(4, "Water");
			Define(5, "UI");
		}

		static void Define(int layer, string name)
		{
			s_Names[layer] = name;
			s_Layers[name] = layer;
		}

		int m_Mask;

		public int value { get => m_Mask; set => m_Mask = value; }

		public static implicit operator int(LayerMask mask) => mask.m_Mask;
		public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			if (s_Layers.TryGetValue(layerName, out int layer)) return layer;
			for (int i = 8; i < 32; i++)
				if (s_Names[i] == null) { Define(i, layerName); return i; }
			return -1;
		}

		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string name in layerNames)
			{
				int layer = NameToLayer(name);
				if (layer != -1) mask |= 1 << layer;
			}
			return mask;
		}
	}
}
