/*
 * Makes eyes blink forever through a coroutine started in Start. After a random wait between the
 * low and high bounds, it squashes each eye's vertical scale to 10%, holds that for blinkTime,
 * then restores it.
 */
using UnityEngine;
using System.Collections;

public class RandomyBlink : MonoBehaviour
{
    public Transform[] eyes;
    public Transform[] arms;
    public float timeBetweenBlinksLow = 1.5f;
    public float timeBetweenBlinksHigh = 5.0f;
    public float blinkTime = 0.15f;

    // Use this for initialization
    public void Start()
    {
      StartCoroutine(Blink());
    }

    IEnumerator Blink()
    {
      // Every eye receives the first eye's scale, so eyes must not be empty.
      Vector3 scale = eyes[0].localScale;

      while (true)
      {
        float eyesTimer = UnityEngine.Random.Range(timeBetweenBlinksLow, timeBetweenBlinksHigh);
        float eyeSize = scale.y;

        yield return new WaitForSeconds(eyesTimer);
        // For example, a height of 1 becomes 0.1. eyeSize is read back from the restored value, so
        // the scale does not shrink over repeated blinks.
        scale.y = eyeSize * 0.1f;
        for (int i = 0; i < eyes.Length; i++)
        {
          eyes[i].localScale = scale;
        }
        yield return new WaitForSeconds(blinkTime);
        scale.y = eyeSize;
        for (int i = 0; i < eyes.Length; i++)
        {
          eyes[i].localScale = scale;
        }
      }
    }
  }
