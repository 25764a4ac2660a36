/*
 * Plays a timed sequence of frames on a projector. Enabling the component scales the effect object
 * in along animateOn, then shows each frame's content and plays its clip for the frame's length in
 * seconds. Update advances the time and calls NextFrame when a frame runs out. Past the last
 * frame, playback stops, the last frame is hidden and the effect object scales out along
 * animateOff, then is deactivated.
 */
using UnityEngine;

public class ProjectorEvent : MonoBehaviour {

	[System.Serializable]
	public class EventFrame {
		public AudioClip frameAudio;
		public float length;
		public GameObject content;
	}
	
	public GameObject projectorEffectParent;
	public AudioSource projectorAudioSource;
	public AudioSource projectorContentAudioSource;
	
	public EventFrame[] eventFrames;  
  
	public AnimationCurve animateOn;
	public AnimationCurve animateOff;
	
	/// <summary>
	/// -1 means no frame has started; NextFrame increments before indexing, so its first call shows
	/// frame 0.
	/// </summary>
	int currentEventIndex = -1;
	
	EventFrame currentEventFrame;
	float currentEventTime;
	bool playbackEvents;
	
	void OnEnable() {
		// Stops a scale animation left running from an earlier enable, so two coroutines don't
		// write the scale at once.
		StopAllCoroutines();
		
		playbackEvents = true;
        currentEventIndex = -1;

		StartCoroutine(AnimateOn(projectorEffectParent));
		NextFrame();
	}

	public void Update() {
		if (currentEventFrame != null && playbackEvents) {
			currentEventTime += Time.deltaTime;
			// A frame of length 2 ends on the first Update whose summed time passes 2, so it shows
			// for up to one extra frame.
			if (currentEventTime > currentEventFrame.length) {
				NextFrame();
			}
		}
	}

	public void NextFrame() {
		currentEventIndex++;

		// Also reached at once when eventFrames is empty; setting playbackEvents to false keeps
		// Update from calling NextFrame again.
		if (currentEventIndex >= eventFrames.Length) {
			playbackEvents = false;            
			StartCoroutine(AnimateOff(projectorEffectParent));
            DisableFrame(currentEventFrame);
            return;
		}

        EnableFrame(eventFrames[currentEventIndex]);
	}


	void EnableFrame(EventFrame frame) {
        DisableFrame(currentEventFrame);

        currentEventFrame = frame;
        if (currentEventFrame != null) {
            currentEventTime = 0.0f;

            if (currentEventFrame.content) {
                currentEventFrame.content.SetActive(true);
            }

            projectorContentAudioSource.clip = currentEventFrame.frameAudio;
            if (currentEventFrame.frameAudio) {
                projectorContentAudioSource.Play();
            }
        }
	}

    void DisableFrame(EventFrame frame) {
        if (frame != null) {
            if (frame.content) {
                frame.content.SetActive(false);
            }

            projectorContentAudioSource.Stop();
        }
    }

    System.Collections.IEnumerator AnimateOff(GameObject go) {
		yield return ScaleAnimation(go.transform, animateOff);

		go.SetActive(false);
	}

	System.Collections.IEnumerator AnimateOn(GameObject go) {
		yield return ScaleAnimation(go.transform, animateOn);
	}

    System.Collections.IEnumerator ScaleAnimation(Transform trans, AnimationCurve curve) {

        // The run lasts until the last key's time, but the curve is sampled at elapsed/length
        // clamped to 0..1: with a last key at 2, after 1 second the scale is curve(0.5).
        float showAnimationLength = curve.keys[curve.length-1].time;
        float elapTime = 0;
				
		float startTime = Time.time;

        trans.localScale = Vector3.one * curve.Evaluate(0);


        // The loop exits on the first frame after elapsed passes the length, so the final write
        // uses curve(1).
        do {
            yield return new WaitForEndOfFrame();

            elapTime = Time.time - startTime;

            float elapPercent = Mathf.Clamp01(elapTime / showAnimationLength);
            float curveValue = curve.Evaluate(elapPercent);

            trans.localScale = Vector3.one * curveValue;
        }
        while (elapTime <= showAnimationLength);
       
    }
}
