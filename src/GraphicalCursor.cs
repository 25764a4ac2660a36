/*
 * Hides the operating-system cursor every frame and holds a coroutine that scales the object from
 * its starting scale along an animation curve.
 */
using System.Collections;
using UnityEngine;

public class GraphicalCursor : MonoBehaviour
{
	private Vector3 localScale;

	private float showAnimationLength;

	private Coroutine scaleAnimation;

	public void Awake()
	{
		localScale = this.transform.localScale;
		AnimationCurve scaleInCurveUI = ResourceDB.resourceLinker.scaleInCurveUI;
		// Duration is the last key's time, so the curve needs at least one key or this throws.
		showAnimationLength = scaleInCurveUI.keys[scaleInCurveUI.length - 1].time;
	}

	public void Update()
	{
		Cursor.visible = false;
	}

	private IEnumerator ScaleAnimation(AnimationCurve curve)
	{
		float showAnimationLength = curve.keys[curve.length - 1].time;
		float timeSinceStart = 0f;
		float startTime = Time.time;
		this.transform.localScale = localScale * ResourceDB.resourceLinker.scaleInCurvePreview.Evaluate(0f);
		do
		{
			yield return new WaitForEndOfFrame();
			timeSinceStart = Time.time - startTime;
			// Elapsed time over the duration, clamped to 0..1; the loop exits once elapsed exceeds
			// the duration.
			float time = Mathf.Clamp01(timeSinceStart / showAnimationLength);
			float scale = curve.Evaluate(time);
			this.transform.localScale = localScale * scale;
		}
		while (!(timeSinceStart > showAnimationLength));
	}
}
