/*
 * Drives the screen panel of a solar panel. Each poll refreshes the panel buttons, rebuilds the
 * data text when max output, distributed power or the blocked-sun flag changes, shows the current
 * sun angle in whole degrees, and moves the progress bar when the fill rate changes. The
 * power-grid button opens the grid frame for this entity.
 */
using FixMath.NET;
using UnityEngine;
using UnityEngine.UI;

public class SPP_SolarPanel : ScreenPanelProfile_Native
{
    public Image uiImage_progressBar;
    public UIText uiText_data;
    public UIText uiText_sunAngle;

    //cache
    private long _cache_totalOutputPerSecond_fpm = -100;
    /// <summary>
    /// Caches start at values such as -100 and 200 so the first poll differs from them and fills
    /// every part of the panel.
    /// </summary>
    private long _cache_distributedPowerPerTick = -100;
    private byte _cache_isPathToSunBlocked = 200;
    private float _cache_uiFillRate = -100;
    private int _cache_angle = -100;

    public override void updatePanel()
    {
        ////////////////////////
        ////GET POLLING DATA///
        //////////////////////
        SolarPanelPollingUpdateData t_data = new SolarPanelPollingUpdateData();
        if (SolarPanelGO.solarPanelEntity_queryPollingData(relatedEntityId, ref t_data) == IOBool.iofalse) return;

        ////////////////////////////////////////////////////////////
        ////PANEL BUTTONS: REFRESH DATA WITH GENERIC SCREEN PANEL///
        //////////////////////////////////////////////////////////
        refreshGenericScreenPanelData(t_data.genericData);

        //////////////////////////////////////////////////////////////////////
        ////CHECK: TOTAL OUTPUT PER SEC, DISTRIBUTED POWER, ? SUN BLOCKED? ///
        ////////////////////////////////////////////////////////////////////
        if (_cache_totalOutputPerSecond_fpm != t_data.totalOutputPerSecond_fpm
            || _cache_distributedPowerPerTick != t_data.distributedPowerPerTick
            || _cache_isPathToSunBlocked != t_data.isPathToSunBlocked)
        {
            // The valid angle range is fixed text, 15 to 165 degrees, and is not read from the
            // polled data.
            string t_str = PoMgr._po("SPP_SOLAR_PANELS_VALID_ANGLE", "VALID ANGLE: {0}° - {1}°", 15, 165) + "\n\n";
            t_str += PoMgr._po("SPP_SOLAR_PANELS_MAX_OUTPUT", "MAX OUTPUT: {0}", t_data.totalOutputPerSecond_fpm.toKiloWatt(0, 1, 2, true)) + "\n";
            // Current output is the distributed power per tick multiplied by 60 before formatting,
            // while the max output is formatted as polled.
            t_str += PoMgr._po("SPP_SOLAR_PANELS_CURRENT_OUTPUT", "CURRENT OUTPUT: {0}", (t_data.distributedPowerPerTick * 60).toKiloWatt(0, 1, 2, true));

            if (t_data.isPathToSunBlocked == 1)
            {
                // The blocked warning is appended only when the flag is exactly 1.
                t_str += "\n\n" + PoMgr._po("SPP_SOLAR_PANELS_PATH_TO_SUN_IS_BLOCKED", "<color=red>PATH TO SUN IS BLOCKED</color>");
            }

            uiText_data.setText(t_str);

            //cache data
            _cache_totalOutputPerSecond_fpm = t_data.totalOutputPerSecond_fpm;
            _cache_distributedPowerPerTick = t_data.distributedPowerPerTick;
            _cache_isPathToSunBlocked = t_data.isPathToSunBlocked;
        }

        /////////////////////////////
        ////CHECK: SUN ANGLE/////////
        ///////////////////////////
        Fix64 t_tmp = (Fix64)GameRoot.getSunAngleFPM();
        // The sun angle arrives scaled by 10000; dividing in Fix64 and casting to an integer gives
        // whole degrees, so 452500 becomes 45.25 and then 45.
        t_tmp /= (Fix64)10000L;
        if (_cache_angle != (int)(long)t_tmp)
        {
            uiText_sunAngle.setText(PoMgr._po("SPP_SOLAR_PANELS_SUN_ANGLE", "SUN ANGLE: {0}°", (int)(long)t_tmp));
            _cache_angle = (int)(long)t_tmp;
        }

        //////////////////////////
        ////CHECK: FILL RATE/////
        ////////////////////////
        if (!Mathf.Approximately(_cache_uiFillRate, t_data.fillRateForUI))
        {
            // Mathf.Approximately above skips rewrites for tiny float differences in the fill
            // rate.
            uiImage_progressBar.fillAmount = t_data.fillRateForUI;
            _cache_uiFillRate = t_data.fillRateForUI; //cache
        }
    }

    public override void onClick_togglePowerGridFrame()
    {
        // Opens the grid frame with this entity's own id rather than a cached module id.
        PowerGridFrame.showFrame(relatedEntityId);
    }
}
