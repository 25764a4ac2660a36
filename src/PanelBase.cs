using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// PanelBase class used by all screen panel types.
/// </summary>
public class PanelBase : MonoBehaviour
{
	/// <summary>
	/// Shared references for a panel drawn in world space: a canvas, the mesh it sits on,
	/// raycasting for input, and masking.
	/// </summary>
	public Canvas canvas;
	public MeshRenderer meshRenderer;
	public GraphicRaycaster graphicRaycaster;
	public Image maskImage;
	public Mask maskObject;
}
