/*
 * Draws a black bar 5 units thick between two UI elements. Start adds an Image to this object.
 * SetObjects stores both targets' RectTransforms. Update then recentres, resizes and rotates this
 * object every frame while both targets are active, so SetObjects must run before the first
 * Update.
 */
using UnityEngine;
using UnityEngine.UI;

public class LineBetweenObjects : MonoBehaviour
{
	private void Start()
	{
		this.image = base.gameObject.AddComponent<Image>();
		this.image.color = Color.black;
		this.rectTransform = base.GetComponent<RectTransform>();
	}

	public void SetObjects(GameObject one, GameObject two)
	{
		this.object1 = one.GetComponent<RectTransform>();
		this.object2 = two.GetComponent<RectTransform>();
		// Ordering the pair left to right keeps vector.x at zero or above. Atan then gives an
		// angle from -90 to 90 degrees, which covers every direction a symmetric bar needs.
		if (this.object1.localPosition.x > this.object2.localPosition.x)
		{
			RectTransform rectTransform = this.object1;
			this.object1 = this.object2;
			this.object2 = rectTransform;
		}
	}

	private void Update()
	{
		if (this.object1.gameObject.activeSelf && this.object2.gameObject.activeSelf)
		{
			this.rectTransform.localPosition = (this.object1.localPosition + this.object2.localPosition) / 2f;
			Vector3 vector = this.object2.localPosition - this.object1.localPosition;
			this.rectTransform.sizeDelta = new Vector3(vector.magnitude, 5f);
			// The slope's arctangent is converted to degrees. For example, a delta of (10, 10)
			// gives 45 degrees.
			this.rectTransform.rotation = Quaternion.Euler(new Vector3(0f, 0f, 180f * Mathf.Atan(vector.y / vector.x) / 3.1415927f));
		}
	}

	private RectTransform object1;

	private RectTransform object2;

	private Image image;

	private RectTransform rectTransform;
}
