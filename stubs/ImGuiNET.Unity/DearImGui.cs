// Stand-in for dear-imgui-unity's DearImGui component: while enabled it runs a frame of the real Dear ImGui (ImGui.NET) in
// each Update, headless: its own context at the screen's size, the font atlas built but not uploaded, the Layout handlers,
// then Render, whose draw lists nothing draws. What a handler leaves open is closed by ImGui's own recovery and logged as an error.
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using UnityEngine;

namespace ImGuiNET.Unity {
	public class DearImGui : MonoBehaviour {
		public Camera _camera;

		public event Action Layout;

		IntPtr _context;

		void OnEnable() {
			IntPtr previous = ImGui.GetCurrentContext();
			_context = ImGui.CreateContext();
			ImGui.SetCurrentContext(_context);
			ImGui.GetIO().Fonts.AddFontDefault();
			ImGui.GetIO().Fonts.GetTexDataAsRGBA32(out IntPtr _, out int _, out int _);
			ImGui.SetCurrentContext(previous);
		}

		void OnDisable() {
			if (_context == IntPtr.Zero) return;
			ImGui.DestroyContext(_context);
			_context = IntPtr.Zero;
		}

		void Update() {
			ImGui.SetCurrentContext(_context);
			ImGuiIOPtr io = ImGui.GetIO();
			io.DisplaySize = new System.Numerics.Vector2(Screen.width, Screen.height);
			io.DeltaTime = Mathf.Max(Time.unscaledDeltaTime, 0.0001f);
			ImGui.NewFrame();
			try {
				Layout?.Invoke();
			}
			finally {
				unsafe { ErrorCheckEndFrameRecover(&LogError, IntPtr.Zero); }
				ImGui.Render();
			}
		}

		[DllImport("cimgui", EntryPoint = "igErrorCheckEndFrameRecover")]
		static extern unsafe void ErrorCheckEndFrameRecover(delegate* unmanaged[Cdecl]<IntPtr, IntPtr, IntPtr, void> log, IntPtr userData);

		// each of ImGui's recovery messages names, with one %s, the window or item it closed
		[UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
		static void LogError(IntPtr userData, IntPtr format, IntPtr name) => Debug.LogError("ImGui: " + Marshal.PtrToStringUTF8(format).Replace("%s", Marshal.PtrToStringUTF8(name)));
	}
}
