using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads follower assets; its update handler does no work yet.
/// </summary>
public class FollowerSystem : RENMETIX.SystemManager.System
{

    private Follower[] followerTemplates;
    private FollowerTarget testTargetTemplate;

    private List<Follower> activeFollowers = new List<Follower>();

    public override void OnAddedToWorld()
    {
        // pre-load our follower templates on startup.  Yes, this isn't a pool, because ain't nobody got time for that.
        followerTemplates = new Follower[]
        {
            Resources.Load<Follower>("Followers/Follower_Orby"),
        };

        // Returns null if no asset exists at this resource path.
        testTargetTemplate = Resources.Load<FollowerTarget>("Followers/TestTarget");

    }

    [EventHandler]
    private void handle(OnUpdate evt)
    {
        var camera = GameRoot.getActiveCamera();
        if (camera)
        {
        }
    }
}
