using UnityEngine;

/// <summary>
/// Base class that provides functionality to perform our actions in the editor.
/// </summary>
[ExecuteInEditMode]
public class EditorUpdater : MonoBehaviour
{
	/// <summary>
	/// Static, so one value is shared by every EditorUpdater.
	/// </summary>
	static private bool _IsRegistered = false;
};
