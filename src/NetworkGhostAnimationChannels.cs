using RENMETIX;
using UnityEngine;

public static class NetworkGhostAnimationChannels {
  /// <summary>
  /// Only animator layer 0 is captured and replayed.
  /// </summary>
  private class AnimationChannel : NetworkGhostChannel<AnimationChannel.KeyFrame> {
    public struct KeyFrame {
      public int currentStateHash;
      public Bool1 currentStateIsLooping;
      public float currentStateLength;
      public float currentStateTime;
    }
    
    private Animator animator;

    public AnimationChannel(bool isPlayingBack, Animator animator) : base(isPlayingBack) {
      this.animator = animator;
    }

    protected override KeyFrame Record() {
      var current = animator.GetCurrentAnimatorStateInfo(0);

      var keyFrame = new KeyFrame {
        currentStateHash = current.fullPathHash,
        currentStateLength = current.length,
        currentStateIsLooping = current.loop,
        currentStateTime = current.normalizedTime
      };
      
      return keyFrame;
    }

    protected override void Playback(KeyFrame f0, KeyFrame f1, float frameLerp) {
      // Differing hashes mean a state change between frames: f1's state is cross faded from its
      // start, with frameLerp as the normalized transition time.
      if (f0.currentStateHash == f1.currentStateHash) {

        // all the frames are in the same state, so we lerp the state normalized time.
        float time = Mathf.Lerp(f0.currentStateTime, f1.currentStateTime, frameLerp);
        
        // Wrap or clamp the interpolated time
        if (f0.currentStateIsLooping) {
          // Looping states count whole loops in normalized time, e.g. 2.3 wraps to 0.3.
          time %= 1;
        } else {
          // One-shot states hold at their end, normalized time 1.
          time = Mathf.Min(time, 1);
        }

        // Only cross fade when the animator is not already in the recorded state.
        if (animator.GetCurrentAnimatorStateInfo(0).fullPathHash != f0.currentStateHash) {
          // The + 0.05f is to prevent stuttering at the end of Oneshot animations
          var fixedTime = (time * f0.currentStateLength) + 0.05f;
          
          // fixedTime is in seconds, e.g. normalized 0.5 of a 2 s state gives 1.05 s.
          animator.CrossFadeInFixedTime(f0.currentStateHash, 0.05f, 0, fixedTime);
        }
      } else {
        // There is transitions involved, so we lerp between them.
        animator.CrossFadeInFixedTime(f1.currentStateHash, 0.05f, 0, 0, frameLerp);
      }
    }
  }

  /// <summary>
  /// Without an Animator no channel is added, which shifts the mask position of every channel
  /// registered after it.
  /// </summary>
  public static void RegisterChannels(NetworkGhost ghost, NetworkGhostChannelGroup channelGroup) {
    var animator = ghost.GetComponentInChildren<Animator>();
    if (animator == null) {
      return;
    }

    channelGroup.RegisterChannel(new AnimationChannel(ghost.isPlayingBack, animator));
  }
}
