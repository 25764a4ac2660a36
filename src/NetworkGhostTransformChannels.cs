/*
 * Registers three channels on a ghost's group: world position, world rotation and local scale.
 * Each channel samples its transform into a key frame in Record. During playback it blends two key
 * frames by frameLerp and writes the result back to the same transform. The base
 * NetworkGhostChannel calls both Record and Playback.
 */
using UnityEngine;

/// <summary>
/// Simple channels for recording and playing back a NetworkGhost's transform.
/// </summary>

public static class NetworkGhostTransformChannels
{
    public static void RegisterChannels(NetworkGhost ghost, NetworkGhostChannelGroup channelGroup, bool enableLocalDebugging)
    {
        Transform transform = ghost.transform;
        // The position channel's debug offset is controlled by
        // AppCFG.network_ghosts_enable_local_debugging.
        channelGroup.RegisterChannel(new PositionChannel(ghost.isPlayingBack, transform, AppCFG.network_ghosts_enable_local_debugging));
        channelGroup.RegisterChannel(new RotationChannel(ghost.isPlayingBack, transform));
        channelGroup.RegisterChannel(new ScaleChannel(ghost.isPlayingBack, transform));
    }

    class PositionChannel
  : NetworkGhostChannel<PositionChannel.KeyFrame>
    {
        private Transform transform;
        private bool enableLocalDebugging;
        public PositionChannel(bool isPlayingBack, Transform transform, bool enableLocalDebugging) : base(isPlayingBack)
        {
            this.transform = transform;
            this.enableLocalDebugging = enableLocalDebugging;
        }

        protected override KeyFrame Record()
        {
            return new KeyFrame()
            {
                position = transform.position
            };
        }

        protected override void Playback(KeyFrame f0, KeyFrame f1, float frameLerp)
        {
            // frameLerp 0 gives f0 and 1 gives f1. For example, 0.25 between (0,0,0) and (4,0,0)
            // gives (1,0,0).
            transform.position = Vector3.Lerp(f0.position, f1.position, frameLerp);
            if (enableLocalDebugging)
            {
                // In debug mode the ghost is shifted one unit along its right axis, so a ghost
                // replayed to its own client is drawn beside the original.
                transform.position = transform.position + (transform.right * 1);
            }
        }

        public struct KeyFrame
        {
            public Vector3 position;
        }
    }

    class RotationChannel
    : NetworkGhostChannel<RotationChannel.KeyFrame>
    {
        private Transform transform;
        public RotationChannel(bool isPlayingBack, Transform transform) : base(isPlayingBack)
        {
            this.transform = transform;
        }

        protected override KeyFrame Record()
        {
            return new KeyFrame()
            {
                rotation = transform.rotation,
            };
        }

        protected override void Playback(KeyFrame f0, KeyFrame f1, float frameLerp)
        {
            // Slerp keeps a steady angular speed along the shorter arc between the two rotations.
            transform.rotation = Quaternion.Slerp(f0.rotation, f1.rotation, frameLerp);
        }

        public struct KeyFrame
        {
            public Quaternion rotation;
        }
    }

    class ScaleChannel
: NetworkGhostChannel<ScaleChannel.KeyFrame>
    {
        private Transform transform;
        public ScaleChannel(bool isPlayingBack, Transform transform) : base(isPlayingBack)
        {
            this.transform = transform;
        }

        protected override KeyFrame Record()
        {
            // Local scale is recorded because a transform's world scale can't be assigned
            // directly.
            return new KeyFrame()
            {
                scale = transform.localScale
            };
        }

        protected override void Playback(KeyFrame f0, KeyFrame f1, float frameLerp)
        {
            transform.localScale = Vector3.Lerp(f0.scale, f1.scale, frameLerp);
        }

        public struct KeyFrame
        {
            public Vector3 scale;
        }
    }
}
