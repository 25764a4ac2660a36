/*
 * Keeps the list of followers registered through ActivateTargetFor and DeactivateTargetFor, and
 * exposes its world position for them to track.
 */
using System.Collections.Generic;
using UnityEngine;

public class FollowerTarget : MonoBehaviour
{

    internal Vector3 Position => transform.position;

    private List<Follower> activeFollowers = new List<Follower>();

    public virtual void ActivateTargetFor(Follower follower)
    {
        activeFollowers.Add(follower);
    }

    public virtual void DeactivateTargetFor(Follower follower)
    {
        activeFollowers.Remove(follower);
    }

    public bool HasFollowers()
    {
        return activeFollowers.Count > 0;
    }
}
