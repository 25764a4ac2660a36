/*
 * Shows a highlight box around the object the placement preview touched. The box's shader
 * intensity is the product of a start curve, timed from Awake, and an end curve, timed from the
 * last collision. PlacementHelperGrid creates one of these per bounding box. It sets the
 * buildable, the collision point and the time, and destroys the box once collisionLife has passed
 * since the last collision.
 */
using UnityEngine;

public class PlacementHelperCollision : MonoBehaviour
{
	public MeshRenderer placementHelperVolume;

	public AnimationCurve collisionEndAnimation;

	public AnimationCurve collisionStartAnimation;

	public PlacementHelperGrid parentGrid;

	private float collisionStartTime;

	private Material placementHelperMaterial;

	private float _collisionTime;

	private Vector3 collisionPosition;

	private Vector3 collisionNormal;

	public BuildableObjectGO buildableObject { get; set; }

	public float collisionTime
	{
		get
		{
			return _collisionTime;
		}
		set
		{
			_collisionTime = value;
			updateCollisionAnimation();
		}
	}

	public float collisionLife { get; set; }

	private void updateCollisionAnimation()
	{
		// Example: 0.2 s after the last collision and 1 s after creation, the intensity is
		// end(0.2) × start(1).
		float num = collisionEndAnimation.Evaluate(Time.time - _collisionTime);
		float num2 = collisionStartAnimation.Evaluate(Time.time - collisionStartTime);
		float value = num * num2;
		placementHelperMaterial.SetFloat("_Intensity", value);
	}

	public void Awake()
	{
		// The lifetime is the time of the end curve's last key, so the curve must have at least
		// one key.
		collisionLife = collisionEndAnimation[collisionEndAnimation.length - 1].time;
		// Reading .material gives this renderer its own material instance. Changes to the
		// intensity and collision vectors therefore stay on this box.
		placementHelperMaterial = placementHelperVolume.material;
		collisionStartTime = Time.time;
	}

	public void Update()
	{
		updateCollisionAnimation();
	}

	public void SetCollision(Vector3 position, Vector3 normal)
	{
		collisionNormal = normal;
		collisionPosition = position;
		placementHelperMaterial.SetVector("_CollisionPosition", position);
		placementHelperMaterial.SetVector("_CollisionNormal", normal);
		if (buildableObject == null)
		{
			// With no buildable, the box is snapped from the hit point by integer truncation,
			// which rounds toward zero. For example, x = 3.7 gives 2.5 and x = -3.7 gives -3.5.
			placementHelperVolume.transform.position = new Vector3((int)position.x - 0.5f, (int)position.y - 0.5f, (int)position.z - 0.5f);
		}
	}

	public void SetBuildable(BuildableObjectGO objectReceivingCollision, bool hasSourceObject, AABB3D aabb)
	{
		buildableObject = objectReceivingCollision;
		Vector3Int other = new Vector3Int(aabb.wx, aabb.wy, aabb.wz);
		base.transform.localRotation = Quaternion.identity;
		if (objectReceivingCollision == null || !objectReceivingCollision.template.canBeRotatedAroundXAxis)
		{
			// For a null buildable, or one that cannot rotate around X, the box sits on the bottom
			// of the AABB. It is raised by the volume's local y plus half the height minus 0.5; a
			// height of 2 with local y 0 gives +0.5.
			Vector3 center = aabb.getCenter();
			center.y -= (float)aabb.wy * 0.5f;
			float y = placementHelperVolume.transform.localPosition.y;
			Vector3 vector = new Vector3(0f, y + (float)other.y * 0.5f - 0.5f, 0f);
			placementHelperVolume.transform.position = vector + center;
		}
		else
		{
			Vector3 position = buildableObject.transform.position;
			placementHelperVolume.transform.position = position;
		}
		// The scale is the AABB size plus 0.005 on each axis, so the box is slightly larger than
		// the object.
		placementHelperVolume.transform.localScale = (Vector3)other + new Vector3(0.005f, 0.005f, 0.005f);
		placementHelperVolume.transform.localRotation = Quaternion.identity;
		placementHelperVolume.gameObject.SetActive(value: true);
		if (!hasSourceObject)
		{
			// The keyword is set on the shared material, not on the per-instance copy made in
			// Awake.
			placementHelperVolume.sharedMaterial.EnableKeyword("_FULL_VOLUME");
		}
	}

	public void SetTint(Color tint)
	{
	}
}
