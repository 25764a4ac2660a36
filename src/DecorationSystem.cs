/*
 * Runs timed despawn animations for decoration objects. OnDestroy and OnCollisionDestroy queue one
 * DecorationDestructionEvent per transform, skipping transforms already queued, and each update
 * ticks every event with the frame time, the despawn curve and its duration, dropping those whose
 * Tick returns false. The curve and duration are read once when the system joins the world, so
 * that must happen before any event is ticked. Collision events defer disabling the collider and
 * take their pooling flag from an enclosing ShatterCube.
 */
using System.Collections.Generic;
using UnityEngine;

public class DecorationSystem : SystemManager.System
{
    private List<DecorationDestructionEvent> activeDestructionEvents = new ();

    private float destroyLife;
    private AnimationCurve destroyCurve;

    public override void OnAddedToWorld()
    {
        this.activeDestructionEvents.Clear();

        this.destroyCurve = ResourceDB.resourceLinker.decorationDespawnAnimationCurve;
        // The duration is the time of the curve's last key; a curve with no keys throws here.
        this.destroyLife = this.destroyCurve.keys[this.destroyCurve.length - 1].time;
    }

    [EventHandler]
    private void handle(OnUpdate _)
    {
        // Without an active camera, queued events are not ticked and keep their progress until one
        // returns.
        if (!GameRoot.getActiveCamera())
        {
            return;
        }

        var deltaTime = Time.deltaTime;
        for (var idx = 0; idx < this.activeDestructionEvents.Count; ++idx)
        {
            var shouldKeep = this.activeDestructionEvents[idx].Tick(deltaTime, this.destroyCurve, this.destroyLife);
            if (!shouldKeep)
            {
                this.activeDestructionEvents.RemoveAt(idx);
                // Stepping back keeps the element that shifted into this slot from being skipped.
                --idx;
            }
        }
    }

    public bool OnCollisionDestroy(Transform transform)
    {
        // Returns true only when a tagged transform was newly queued, so callers can tell whether
        // the collision started a despawn.
        if (transform.CompareTag("DESTROY_ON_COLLISION") &&
            !Contains(this.activeDestructionEvents, transform))
        {
            AddCollisionEvent(this.activeDestructionEvents, transform);

            return true;
        }

        return false;
    }

    public void OnDestroy(Transform transform, bool pooled)
    {
        if (!Contains(this.activeDestructionEvents, transform))
        {
            this.activeDestructionEvents.Add(new DecorationDestructionEvent
            {
                transform = transform,
                pooled = pooled,
            });
        }
    }

    /// <summary>
    /// A linear scan over the queue, so each queue call costs time proportional to the events in
    /// flight.
    /// </summary>
    public static bool Contains(List<DecorationDestructionEvent> list, Transform t)
    {
        foreach (var existing in list)
        {
            if (existing.transform == t)
            {
                return true;
            }
        }

        return false;
    }

    private void AddCollisionEvent(List<DecorationDestructionEvent> list, Transform t)
    {
        list.Add(new DecorationDestructionEvent
        {
            transform = t,
            pooled = ShouldBePooled(t),
            deferDisablingCollider = true,
        });
    }

    private static bool ShouldBePooled(Transform t)
    {
        var cube = t.GetComponentInParent<ShatterCube>();

        // False when neither the transform nor any parent has a ShatterCube.
        return cube && cube.pooled;
    }
}
