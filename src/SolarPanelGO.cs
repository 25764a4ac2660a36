/*
 * Tilts a solar panel's rotating part to follow the sun. On each native polling update, the
 * entity's data is queried into queryData. If the query succeeds, the template has a rotating
 * part, and the machine is enabled and not missing its foundation, setRotationAngle derives angle
 * from the game's sun angle and day percentage, and that angle is applied as an X rotation. angle
 * is kept between calls, so it holds its last value outside the two tracked windows. OnDrawGizmos
 * draws a line toward the sun in play mode.
 */
using System.Runtime.InteropServices;
using FixMath.NET;
using UnityEngine;




public class SolarPanelGO : BuildableObjectGO, IHasScreenPanelManager, IHasNativePollingUpdate {
    /// <summary>
    /// Sun-angle window in degrees; 15 and 165 sit symmetrically inside 0 to 180.
    /// </summary>
    public const int ENERGY_ANGLE_START = 15;
    public const int ENERGY_ANGLE_END = 165; //CALCULATED AS OF 180 - END = 15

    public ScreenPanelManager _screenPanelManager;

    public GameObject rotatingPart;

    private SolarPanelPollingUpdateData queryData;

    private Fix64 angle;

    /// <summary>
    /// Day-fraction bounds for the first in-game hour; in that span the panel is swung back to its
    /// start tilt.
    /// </summary>
    readonly Fix64 midnight = (Fix64)0.0; //minute 0
    readonly Fix64 oneAm = (Fix64)0.041; //minute 60

    readonly Fix64 minValidSunAngle = (Fix64)(long)ENERGY_ANGLE_START; //this is just a cache of the above value
    readonly Fix64 maxValidSunAngle = (Fix64)(long)ENERGY_ANGLE_END; //this is just a cache of the above value



    [System.Runtime.InteropServices.DllImport("FoundryNative", EntryPoint = "solarPanelEntity_queryPollingData")]
    public static extern IOBool solarPanelEntity_queryPollingData(ulong entityId, ref SolarPanelPollingUpdateData data);

    public ScreenPanelManager ScreenPanelManager {
        get => _screenPanelManager;
    }

    public override void init(int renderMode, BuildableObjectTemplate buildableObjectTemplate, ulong relatedEntityId, int itemMode, Chunk anchoredChunk, Color c) {
        base.init(renderMode, buildableObjectTemplate, relatedEntityId, itemMode, anchoredChunk, c);

        if (rotatingPart != null) {
            // Resets the part to identity so a new panel starts level until the first polling
            // update.
            rotatingPart.gameObject.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
        }

        VisualSMHelpers.SetDefaultSMIState(this);
    }

    public override VisualSM setupVisualSM(GameObject prefab) {
        return VisualSMHelpers.CreateDefaultSM(prefab, false);
    }

    public void nativePollingUpdate() {
        var result = solarPanelEntity_queryPollingData(relatedEntityId, ref queryData);

        // A failed query leaves the previous tilt untouched.
        if ((byte)result == 0) return;

        machineUpdates();
    }

    void machineUpdates() {
        // Templates without a rotating part return here, before rotatingPart is dereferenced.
        if (!template.solarPanel_rotatingPart) return;

        if (queryData.genericData.isEnabled_b() == 1 && queryData.genericData.isMissingFoundation == 0) {
            setRotationAngle();

            rotatingPart.gameObject.transform.rotation = Quaternion.Euler((float)angle, 0f, 0f);
        }
    }

    void OnDrawGizmos() {
        if (!Application.isPlaying)
            return;

        Fix64 dir = (Fix64)GameRoot.getSunAngleFPM();
        // The FPM values carry four decimal places, so dividing by 10000 gives degrees.
        dir /= (Fix64)10000L;
        Fix64 pi = (Fix64)1745329L;
        pi /= (Fix64)10000L;
        // 1745329 / 10^8 = 0.01745329, the degrees-to-radians factor.
        pi /= (Fix64)10000L;
        Vector3 vec;

        vec = new Vector3();
        vec.z = (float)Fix64.Cos(((Fix64)360L - dir + (Fix64)180L) * pi);
        vec.y = (float)Fix64.Sin(((Fix64)360L - dir + (Fix64)180L) * pi);

        Gizmos.color = Color.blue;
        Gizmos.DrawLine(transform.position, transform.position + vec);
    }
    void setRotationAngle() {
        var currentPercentage = (Fix64)GameRoot.getDayPercentageFPM() / (Fix64)10000L;
        var currentSunAngle = (Fix64)GameRoot.getSunAngleFPM() / (Fix64)10000L;

        if (currentSunAngle > minValidSunAngle && currentSunAngle < maxValidSunAngle) {
            // Maps the sun angle linearly onto -45 to +45. For example, sun 90 gives 90/150 × 75 −
            // 45 = 0, and sun 15 gives −45.
            angle = (Fix64)90L / (maxValidSunAngle - minValidSunAngle) * (currentSunAngle - minValidSunAngle) - (Fix64)45L;
        }

        if (currentPercentage > midnight && currentPercentage < oneAm) {
            // The negative slope sweeps the tilt from +45 at midnight back to −45 at 0.041 of the
            // day. For example, 0.0205 gives 0.
            angle = (Fix64)90L / (midnight - oneAm) * (currentPercentage - oneAm) - (Fix64)45L;
        }
    }
}
