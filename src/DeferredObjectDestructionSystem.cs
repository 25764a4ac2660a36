/*
 * Destroys queued GameObjects gradually and in queue order, never in the frame they were queued.
 * Each late update destroys up to three, and each load-balancing callback destroys one more.
 * DrawEditor counts the queued objects by name, largest count first.
 */
using RENMETIX;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DeferredObjectDestructionSystem : SystemManager.System
{
    private struct QueuedItem
    {
        public int frameQueued;
        public GameObject objectToDestroy;
    }

    private Dictionary<string, int> objectCounts = new Dictionary<string, int>();
    private Queue<QueuedItem> destructionQueue = new Queue<QueuedItem>();

    private LoadBalancingSystem.Section loadBalancingSection;

    public override void OnAddedToWorld()
    {
        this.loadBalancingSection = this.World.Systems.Get<LoadBalancingSystem>().CreateSection("DeferredObjectDestructionSystem", DoLoadBalancedProcessing);
    }

    public void QueueObjectForDestruction(GameObject objectToDestroy)
    {
        destructionQueue.Enqueue(new QueuedItem
        {
            frameQueued = Time.frameCount,
            objectToDestroy = objectToDestroy
        });
    }

    [EventHandler]
    void handle(OnLateUpdate _)
    {
        using var _1 = this.loadBalancingSection.Auto();

        // Stops at the first item queued this frame; because the queue is first-in first-out,
        // every item behind it was queued this frame too.
        for (int i = 0; i < 3; i++)
        {
            if (!DestroyOne())
                return;
        }
    }

    private void DoLoadBalancedProcessing()
    {
        DestroyOne();
    }

    private bool DestroyOne()
    {
        int frameCount = Time.frameCount;
        if (this.destructionQueue.TryPeek(out QueuedItem item))
        {
            // Items queued this frame wait at least until the next frame.
            if (item.frameQueued == frameCount)
            {
                return false;
            }

            Object.Destroy(item.objectToDestroy);
            this.destructionQueue.Dequeue();
            return true;
        }

        return false;
    }

    public override void DrawEditor(EditorGUI gui)
    {
        gui.Text($"Queue Length: {destructionQueue.Count}");

        int count = destructionQueue.Count;

        objectCounts.Clear();
        // Dequeues and re-enqueues exactly count items, a full rotation that leaves the queue in
        // its original order.
        for (int i = 0; i < count; i++)
        {
            QueuedItem item = destructionQueue.Dequeue();
            string name = item.objectToDestroy.name;
            objectCounts.TryGetValue(name, out int curCount);
            objectCounts[name] = curCount + 1;

            destructionQueue.Enqueue(item);
        }

        foreach(KeyValuePair<string,int> kvp in objectCounts.OrderBy(x => x.Value).Reverse())
        {
            gui.Text($"{kvp.Key}: {kvp.Value}");
        }
    }
}
