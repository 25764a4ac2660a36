/*
 * Drives an object's Animation and Animator components from a single run flag. init and cleanUp
 * have empty bodies, so machineUpdates needs no setup before it is called.
 */
using System;
using UnityEngine;

[Serializable]
public class AnimationManager {
  public Animation[] animations = new Animation[0];
  public Animator[] animators = new Animator[0];

  public bool HasAnyAnimationsConfigured(int renderMode) {
    // Only render mode 10 counts, which the other managers mark as gameplay-main. Any other mode
    // reports false even when components are assigned.
    if (renderMode == 10) {
      return (animations != null && animations.Length != 0) || (animators != null && animators.Length != 0);
    } else {
      return false;
    }
  }

  public void init(BuildableObjectGO parentGO, int renderMode, BuildableObjectTemplate buildableObjectTemplate, ulong relatedEntityId, int itemMode, Chunk anchoredChunk) {
  }

  public void machineUpdates(bool runAnimation) {
    if (animations != null) {
      foreach (Animation a in animations) {
        // An Animation is played or stopped only when its state differs from the flag, so calling
        // this on every poll does not restart a clip that is already playing.
        if (a.isPlaying != runAnimation) {
          if (runAnimation) {
            a.Play();
          } else {
            a.Stop();
          }
        }
      }
    }

    if (animators != null) {
      foreach (Animator a in animators) {
        // Animators get no state check: on every call, each one's enabled flag is simply set to
        // the run flag.
        a.enabled = runAnimation;
      }
    }
  }

  public void cleanUp(int renderMode) {
  }
}
