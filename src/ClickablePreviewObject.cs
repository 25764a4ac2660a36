using UnityEngine;

/// <summary>
/// Base MonoBehaviour for lightweight 3D UI objects.
/// </summary>
public abstract class ClickablePreviewObject : MonoBehaviour
{
	/// <summary>
	/// Subclasses supply click, hover-start and hover-end handlers; callers decide when each fires.
	/// </summary>
	public abstract void onClickablePreviewClicked();
	public abstract void onClickablePreviewHovered();
	public abstract void onClickablePreviewStopHover();
};
