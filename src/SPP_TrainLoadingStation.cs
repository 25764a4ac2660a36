using UnityEngine;
using UnityEngine.UI;
using RENMETIX;
using MessagePack;
using Newtonsoft.Json;
using static ScreenPanel;

/// <summary>
/// Profile with no polled fields of its own.
/// </summary>
public class SPP_TrainLoadingStation : ScreenPanelProfile_Native {
    public override void updatePanel() {
        //Nothing to do, the loading status display code is handled in the panel GO itself.
    }
}
