// Stand-in for dear-imgui-unity's DearImGui component: keeps its camera and Layout handlers; with no renderer, no frame is laid out.
using System;
using UnityEngine;

namespace ImGuiNET.Unity {
	public class DearImGui : MonoBehaviour {
		public Camera _camera;

		public event Action Layout;
	}
}
