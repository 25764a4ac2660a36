/*
 * Holds a spline computer together with the entity id, template, anchor position and Y orientation
 * that init stores. It has no other behaviour.
 */
using Dreamteck.Splines;
using UnityEngine;

public class TrainTracksGO : MonoBehaviour {
    public SplineComputer splineComputer;

    public ulong entityId;
    public TrainTrackTemplate template;
    public v3i anchoredPos;
    public uint orientationY;


    public void init(ulong entityId, TrainTrackTemplate template, v3i anchoredPos, uint orientationY) {
        this.entityId = entityId;
        this.template = template;
        this.anchoredPos = anchoredPos;
        this.orientationY = orientationY;
    }
}
