using UnityEngine;
using TMPro;
using RENMETIX;
using MessagePack;
using Newtonsoft.Json;
using UnityEngine.UI;
using static UnityEngine.UI.Image;

/// <summary>
/// Locomotive control panel; sends speed commands as lockstep events and receives no polling data.
/// </summary>
public class SPP_TrainEngine : ScreenPanelProfile_Generic {
    public UIText uiText_info;

    [HideInInspector]
    public TrainTopGO parentTrainTopGO;

    /// <summary>
    /// Passed with every speed command so the simulation can interpret forward and backward
    /// relative to the end of the vehicle this panel sits on.
    /// </summary>
    private bool isFacingTowardsFrontOfVehicle = true;

    public override void initForTrainVehicle(TrainVehicleTemplate tvt, TrainVehicleGO vehicleGO, ScreenPanelBase parentPanel, ulong relatedEntityId, uint screenPanelIdx) {
        base.initForTrainVehicle(tvt, vehicleGO, parentPanel, relatedEntityId, screenPanelIdx);

        parentTrainTopGO = vehicleGO.topGO;

        //The default locomotive has two control panels, one on each end; our standard wagons only have one. Due to the fact that screenPanelIdx 0 will only be used for the default locomotive that means we can differentiate between both panels that way.
        if(screenPanelIdx == 0) {
            //The panel at screenPanelIdx 0 has the corresponding local fwd/bwd direction flipped.
            isFacingTowardsFrontOfVehicle = true;
            return;
        }
        // Any panel index other than 0 is treated as facing away from the front.
        isFacingTowardsFrontOfVehicle = false;
    }

    public override void updatePanel() {
        //Nothing to do here since we don't receive any data in this panel over polling.
    }

    public void onClick_maxBwd() {
        // Full speed backwards is the template maximum negated; the facing flag decides which
        // physical direction that is.
        GameRoot.addLockstepEvent(new TrainSystem.SetTrainDesiredSpeed(parentTrainTopGO.parentTrainVehicle.id, parentTrainTopGO.parentTrainVehicle.vehicleTemplate.maxSpeedInSlotsPerTick * -1, isFacingTowardsFrontOfVehicle));
    }

    public void onClick_bwd() {
        //This is a stub, we currently do not really support partial acceleration for trains. Doing so would create issues for trains using automated control.
    }

    public void onClick_stop() {
        // Stop sends zero, which is the same regardless of facing, but the flag is still passed
        // for a uniform event.
        GameRoot.addLockstepEvent(new TrainSystem.SetTrainDesiredSpeed(parentTrainTopGO.parentTrainVehicle.id, 0, isFacingTowardsFrontOfVehicle));
    }

    public void onClick_fwd() {
        //This is a stub, we currently do not really support partial acceleration for trains. Doing so would create issues for trains using automated control.
    }

    public void onClick_maxFwd() {
        GameRoot.addLockstepEvent(new TrainSystem.SetTrainDesiredSpeed(parentTrainTopGO.parentTrainVehicle.id, parentTrainTopGO.parentTrainVehicle.vehicleTemplate.maxSpeedInSlotsPerTick, isFacingTowardsFrontOfVehicle));
    }
}
