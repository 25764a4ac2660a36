/*
 * One elevator station button. set stores the station's name, height and segment id. A click
 * queues a lockstep move event for the local character's username hash, to that height on that
 * segment.
 */
using UnityEngine;
using TMPro;
using RENMETIX;
using MessagePack;
using Newtonsoft.Json;
using UnityEngine.UI;
using System;

public class SP_ElevatorButton : MonoBehaviour {
    public Button uiButton;
    public UIText uiText_stationName;

    [NonSerialized]
    public int height;
    private ulong elevatorSegmentId;

    public void set(string stationName, int height, ulong elevatorSegmentId) {
        uiText_stationName.setText(stationName);
        this.height = height;

        this.elevatorSegmentId = elevatorSegmentId;
    }

    public void onClick_move() {
        Character clientCharacter = GameRoot.getClientCharacter();
        // Without a local character there is no one to move, so the click does nothing.
        if(clientCharacter == null) {
            return;
        }

        GameRoot.addLockstepEvent(new ElevatorTriggerMoveEvent(clientCharacter.usernameHash, elevatorSegmentId, height));
    }
}
