/*
 * Renders 3D model previews into a `RawImage` through a camera rig cloned from a template. A
 * render texture sized to `imageContainer` is made on enable and remade in `Update` whenever that
 * size changes. Enabling and disabling this component toggles the rig, and destroying it destroys
 * both the rig and the texture. Content enters through `AddPreview`, `SetPreview` or
 * `MakePreviewObject`. Pointer down saves a reference rotation. A left drag rotates about it and
 * cancels the pending click, while clicks and pointer moves raycast through the rig's camera to
 * notify `ClickablePreviewObject` components.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class UIModelPreview : MonoBehaviour, IDragHandler, IPointerDownHandler, IPointerClickHandler, IPointerMoveHandler {

	public RawImage			imageTarget;
	public RectTransform	imageContainer;

	public ModelPreviewCameraRig modelPreviewCameraRigTemplate;

	private ModelPreviewCameraRig	modelPreviewCameraRig;
	private RenderTexture			renderTextureBuffer;
	private Vector2Int				renderTargetSize;

	private Vector2	cachedDragPointerPosition;

	private bool validOnClickState;

	private ClickablePreviewObject hoveredObject;


	public void Awake() {
		instantiateCameraRig();
	}


	/// <summary>
	/// Creates the rig at most once and leaves it inactive until `OnEnable`. The public content
	/// methods also call this, so content can be added before `Awake` has run.
	/// </summary>
	private void instantiateCameraRig() {
		if ( modelPreviewCameraRig == null ) {
			modelPreviewCameraRig = Instantiate( modelPreviewCameraRigTemplate );
			modelPreviewCameraRig.name = modelPreviewCameraRigTemplate.name;
			modelPreviewCameraRig.gameObject.SetActive( false );
		}
	}


    public void OnEnable() {
		tryCreateRenderTarget();

		// Relies on the rig made in `Awake`, which runs before `OnEnable`.
		this.modelPreviewCameraRig.gameObject.SetActive( true );
	}


    public void OnDisable() {
		if ( modelPreviewCameraRig )
			this.modelPreviewCameraRig.gameObject.SetActive( false );
	}


	public void OnDestroy() {
		if ( modelPreviewCameraRig )
			Destroy( this.modelPreviewCameraRig.gameObject );
		if ( this.renderTextureBuffer )
			Destroy( this.renderTextureBuffer );
	}


	public void ClearContent() {
		if ( modelPreviewCameraRig != null ) {
			modelPreviewCameraRig.ClearContent();
		}
	}


	/// <summary>
	/// If the rig already returns an object for this mesh, only its material is swapped, so
	/// repeated calls with one mesh keep a single preview object.
	/// </summary>
	public void AddPreview( Mesh mesh, Material material ) {
		instantiateCameraRig();
		GameObject preview = modelPreviewCameraRig.getPreviewFromMesh( mesh );
		if ( preview ) {
			preview.GetComponent<MeshRenderer>().sharedMaterial = material;
			return;
		}

		preview = new GameObject( "Model Preview" );
		preview.AddComponent<MeshFilter>().sharedMesh = mesh;
		preview.AddComponent<MeshRenderer>().sharedMaterial = material;
		modelPreviewCameraRig.AddContent( preview.transform );
	}


	/// <summary>
	/// Replaces all rig content with a new clone of `template` and returns that clone.
	/// </summary>
	public GameObject SetPreview( GameObject template ) {
		GameObject preview = GameObject.Instantiate( template );
		instantiateCameraRig();
		modelPreviewCameraRig.ClearContent();
		preview.name = "Model Preview " + template.name;
		modelPreviewCameraRig.AddContent( preview.transform );
		// The camera sits at the rig template's camera position plus the template's local offset.
		modelPreviewCameraRig.camera.transform.localPosition = modelPreviewCameraRigTemplate.camera.transform.localPosition + template.transform.localPosition;
		return preview;
	}

	/// <summary>
	/// Adds to existing content without clearing it. It strips direct children on the named layer
	/// and every tagged object, and disables scripts and audio on the root only. It then refits the
	/// camera, ignoring inactive objects.
	/// </summary>
	public GameObject MakePreviewObject( GameObject template ) {
		GameObject preview = GameObject.Instantiate( template );

		DestroyChildObjectsByLayer (preview.transform, "TerrainTileCollider");
		DestroyChildObjectsByTag ( preview.transform, "IMPOSTOR" );
		DisableAllExceptRendering ( preview );

		preview.gameObject.SetActive ( true );
		instantiateCameraRig();
		preview.name = "Model Preview " + template.name;
		modelPreviewCameraRig.AddContent( preview.transform );
		modelPreviewCameraRig.AdjustCameraToFitContent ( false );
		return preview;
	}


	public void AdjustCameraToFitContent( bool include_inactive = false ) {
		modelPreviewCameraRig.AdjustCameraToFitContent( include_inactive );
	}

    public void Update() {
		tryCreateRenderTarget();
	}


	/// <summary>
	/// Sizes are truncated to whole pixels, and zero or negative sizes are skipped. For example,
	/// 255.7 by 128.2 becomes 255 by 128, and the texture is rebuilt only when that pair changes.
	/// </summary>
	private void tryCreateRenderTarget() {
		Vector2	vec2_size = this.imageContainer.sizeDelta;
		int int_width = ( int )vec2_size.x;
		int int_height = ( int )vec2_size.y;
		if ( int_width > 0 && int_height > 0 ) {
			if ( this.renderTextureBuffer == null || this.renderTargetSize.x != int_width || this.renderTargetSize.y != int_height ) {
				this.createRenderTarget( int_width, int_height );
			}
		}
	}


	/// <summary>
	/// The old texture is destroyed before its replacement, which has a 24-bit depth buffer and is
	/// assigned to both the image and the rig's camera.
	/// </summary>
	private void createRenderTarget( int width, int height ) {
		this.renderTargetSize.x = width;
		this.renderTargetSize.y = height;

		if ( this.renderTextureBuffer ) {
			Destroy( this.renderTextureBuffer );
		}
		this.renderTextureBuffer = new RenderTexture( this.renderTargetSize.x, this.renderTargetSize.y, 24, RenderTextureFormat.ARGB32 );
		this.renderTextureBuffer.Create();
		this.imageTarget.texture = this.renderTextureBuffer;
		this.modelPreviewCameraRig.SetRenderTextureTarget( this.renderTextureBuffer );
	}


	// Start dragging.
	public void OnPointerDown( PointerEventData data ) {
		// Marks this press as a possible click; any left drag clears it in `OnDrag`.
		this.validOnClickState = true;
		this.cachedDragPointerPosition = data.position;
		this.modelPreviewCameraRig.SaveReferenceRotation();
	}


	public void OnPointerClick(PointerEventData data) {
		// Acts only on left clicks that had no drag since the press.
		if ( this.validOnClickState && data.button == PointerEventData.InputButton.Left) {
			ClickablePreviewObject clickableObject = raycastClickable(data);
			if (clickableObject) {
				clickableObject.onClickablePreviewClicked();
			}
		}
	}

	/// <summary>
	/// The hover notification is sent on every move over a clickable object. Stop-hover is sent
	/// when the pointer moves onto empty space.
	/// </summary>
	public void OnPointerMove(PointerEventData data) {
		ClickablePreviewObject clickableObject = raycastClickable(data);
		if ( clickableObject ) {
			clickableObject.onClickablePreviewHovered();
		} else if ( this.hoveredObject != null ) {
			hoveredObject.onClickablePreviewStopHover();
		}
		hoveredObject = clickableObject;
	}

	public Transform getContentRootTransform() {
		return this.modelPreviewCameraRig.contentRoot;
	}


	/// <summary>
	/// Maps the screen point into the rect, normalizes it to 0..1 and casts a viewport ray limited
	/// to the camera's culling mask; a cursor at the rect's centre gives (0.5, 0.5). Returns the
	/// component on the hit collider's object or its nearest parent, or null when nothing is hit.
	/// </summary>
	private ClickablePreviewObject raycastClickable(PointerEventData data) {
		RectTransform parentRectTransform = this.gameObject.GetComponent<RectTransform>();
		// Raycasting test
		Vector2 localCursor;
		RectTransformUtility.ScreenPointToLocalPointInRectangle(parentRectTransform,
			data.position,
			data.pressEventCamera,
			out localCursor);

		// getting normalized postion for camera raycasting
		Vector2 myRect = Rect.PointToNormalized(parentRectTransform.rect, localCursor);

		RaycastHit hit;
		int cullingMask = this.modelPreviewCameraRig.camera.cullingMask;

		if (Physics.Raycast(this.modelPreviewCameraRig.camera.ViewportPointToRay(new Vector3(myRect.x, myRect.y, 0f)),
			out hit,
			float.MaxValue,
			cullingMask)) {
			GameObject obj = hit.collider.gameObject;

			ClickablePreviewObject cpo = obj.GetComponent<ClickablePreviewObject>();
			if(!cpo) {
				cpo = obj.GetComponentInParent< ClickablePreviewObject>();
			}
			return cpo;

		} else {
			return null;
		}

	}

	// Drag imageTarget.
	public void OnDrag( PointerEventData data ) {
		if (data.button == PointerEventData.InputButton.Left) {
			this.validOnClickState = false;

			// Check to make sure that the context menu is not being used instead of dragging the model around.
			if ( !RightClickContextMenu.IsOpen() ) {
				// The delta runs from the press position, not the previous drag event, because
				// rotation is applied relative to the saved reference rotation.
				Vector2 mousePixelDelta = data.position - this.cachedDragPointerPosition;

				// Divide by the smaller axis of the RenderTexture to normalize the rotation speed, compensating for aspect ratio.
				float axis_length = Mathf.Min( this.imageContainer.sizeDelta.x, this.imageContainer.sizeDelta.y );

				Vector2	cursor_rotation_offset = mousePixelDelta;
				cursor_rotation_offset.x /= axis_length;
				cursor_rotation_offset.y /= axis_length;

				// Rotate the model accordingly.
				this.modelPreviewCameraRig.RotateAboutReference( 0.0f, cursor_rotation_offset.x * 90.0f, 0.0f );
			}
		}
	}

	/// <summary>
	/// Affects components on `obj` itself only, not on its children.
	/// </summary>
	public static void DisableAllExceptRendering(GameObject obj)    {
		foreach (MonoBehaviour mb in obj.GetComponents<MonoBehaviour>())        {
			mb.enabled = false;
		}

		foreach (AudioSource audioSrc in obj.GetComponents<AudioSource>())
		{
			audioSrc.enabled = false;
		}
	}

	/// <summary>
	/// Checks direct children only. An unknown layer name gives -1, which matches no object, so
	/// nothing is destroyed.
	/// </summary>
	public static void DestroyChildObjectsByLayer(Transform t, string layerName)
	{
		int layer = LayerMask.NameToLayer(layerName);

		foreach (Transform child in t)
		{
			if (child.gameObject.layer == layer)
			{ 
				Destroy (child.gameObject);
			}

		}
	}

	/// <summary>
	/// Unlike the layer version, this searches every depth and includes `t` itself.
	/// </summary>
	public static void DestroyChildObjectsByTag( Transform t, string tagName ) {
		Transform[] allChildren = t.GetComponentsInChildren<Transform>();

		foreach ( Transform child in allChildren ) {
			if ( child.gameObject.CompareTag( tagName ) ) {
				Destroy( child.gameObject );
			}
		}
	}
}
