/*
 * Shows a construction drone port: whether a take-off path exists, the ship's state and position,
 * the port's assignment status, the assigned site and a progress bar. Each updatePanel call
 * compares the poll with cached values and sets three flags: refreshExtra rebuilds the ship text,
 * persistentRefresh the port text and tempRefresh the site text. A new target sets all three
 * flags. A new drone state sets the ship and site flags, and a changed enabled byte sets only the
 * port flag. A moved ship, or changed recharge energy, sets only the ship flag.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

using System;

public class SPP_ConstructionDronePort : ScreenPanelProfile_Native
{
    public GameObject container_pathAvailable;
    public GameObject container_pathNotAvailable;

    public UIText uiText_dronePort_status;

    public UIText uiText_constructionSite_status;

    public UIText uiText_constructionShip_status;
    public UIText uiText_progressBarText;

    public Image uiImage_progressBar;


    private byte _cache_hasTakeOffPathAvailable = byte.MaxValue;
    /// <summary>
    /// Starting at ulong.MaxValue makes the first poll set all three refresh flags for any other
    /// target id.
    /// </summary>
    private ulong _cache_constructionTargetId = ulong.MaxValue;
    /// <summary>
    /// 200 lies outside the 0 to 1 progress range, so the first poll redraws the bar for any value
    /// in that range.
    /// </summary>
    private float _cache_uiProgress = 200f;

    /// <summary>
    /// Compared only while the drone is in state 2, the recharge state whose text shows this value.
    /// </summary>
    private long _cache_energySpentOnConstruction_kj_fpm = -1000;

    private byte _cache_droneUiState = byte.MaxValue;
    private Vector3Int _cache_shipPos = Vector3Int.zero;

    /// <summary>
    /// A change in this byte triggers only the port status text.
    /// </summary>
    private byte _cache_isEnabledExtraCheck = byte.MaxValue;
    public override void updatePanel()
    {
        ConstructionDronePortPollingUpdateData queryData = new ConstructionDronePortPollingUpdateData();
        if (ConstructionDronePortGO.constructionDronePortEntity_queryPollingData(this.relatedEntityId, ref queryData) == IOBool.iofalse)
            return;

        //generic
        refreshGenericScreenPanelData(queryData.genericData);

        //custom
        byte hasTakeOff = (byte)(queryData.flags.checkFlag((byte)ConstructionDronePort.StateFlags.hasTakeOffPath) ? 1 : 0);
        // The take-off flag is reduced to 0 or 1 so it can be cached as a byte; the two containers
        // swap only when it changes.
        if (this._cache_hasTakeOffPathAvailable != hasTakeOff)
        {
            if (hasTakeOff == IOConstants.FALSE)
            {
                this.container_pathAvailable.gameObject.SetActive(false);
                this.container_pathNotAvailable.gameObject.SetActive(true);
            }
            else
            {
                this.container_pathAvailable.gameObject.SetActive(true);
                this.container_pathNotAvailable.gameObject.SetActive(false);
            }
            this._cache_hasTakeOffPathAvailable = hasTakeOff;
        }


        //ship status
        bool persistentRefresh = false;
        bool tempRefresh = false;
        bool refreshExtra = false;

        // Position is rounded to whole units before comparing. A move from 10.4 to 10.6 rounds
        // from 10 to 11 and rebuilds the ship text; a move from 10.1 to 10.4 does not.
        Vector3Int shipPos2 = new Vector3Int(Mathf.RoundToInt(queryData.droneShipPos.x), Mathf.RoundToInt(queryData.droneShipPos.y), Mathf.RoundToInt(queryData.droneShipPos.z));
        if (this._cache_shipPos != shipPos2)
        {
            refreshExtra = true;
            this._cache_shipPos = shipPos2;
        }

        // The energy value matters only in state 2, so changes in other states are ignored and not
        // cached.
        if (queryData.droneUiState == 2 && queryData.energySpentOnConstruction_kj_fpm != _cache_energySpentOnConstruction_kj_fpm)
        {
            refreshExtra = true;
            this._cache_energySpentOnConstruction_kj_fpm = queryData.energySpentOnConstruction_kj_fpm;
        }


        // A new target changes every text, because the port, ship and site all describe the
        // assignment.
        if (queryData.currentConstructionTargetId != this._cache_constructionTargetId)
        {
            persistentRefresh = true;
            refreshExtra = true;
            tempRefresh = true;
            this._cache_constructionTargetId = queryData.currentConstructionTargetId;
        }

        if (this._cache_droneUiState != queryData.droneUiState)
        {
            refreshExtra = true;
            tempRefresh = true;
            this._cache_droneUiState = queryData.droneUiState;
        }

        if (this._cache_isEnabledExtraCheck != queryData.genericData.isEnabled_b())
        {
            persistentRefresh = true;
            this._cache_isEnabledExtraCheck = queryData.genericData.isEnabled_b();
        }

        if (refreshExtra)
        {
            string shipString = "";
            // States 0, 3 and 4 to 6 show the rounded position. States 4, 5 and 6 share one ship
            // text and are told apart in the site text. Any other value leaves the text empty.
            switch (queryData.droneUiState)
            {
                case 0: //on route to home
                    shipString = PoMgr._po("CDP_SPP_DRONE_STATUS_ON_ROUTE_HOME","Construction ship is on its way home.\n\nCurrent ship position: ({0}/{1}/{2})",
                        Mathf.RoundToInt(queryData.droneShipPos.x), Mathf.RoundToInt(queryData.droneShipPos.y), Mathf.RoundToInt(queryData.droneShipPos.z)
                        );
                    break;
                case 1: //docked at home
                    shipString = PoMgr._po("CDP_SPP_DRONE_STATUS_DOCKED","Construction ship is docked at home and is fully charged.");
                    break;
                case 2: //docked at home + recharge
                    shipString = PoMgr._po("CDP_SPP_DRONE_STATUS_DOCKED_RECHARGE","Construction ship is docked at home and is required to recharge. <color=red>Power requried until fully recharged: {0}</color>",
                        queryData.energySpentOnConstruction_kj_fpm.toKiloWatt(0, 1, 2, true)
                        ); 
                    break;
                case 3: //on route to construction site
                    shipString = PoMgr._po("CDP_SPP_DRONE_STATUS_ON_ROUTE_CONSTRUCTION_SITE","Construction ship is on its way to the construction site.\n\nCurrent ship position: ({0}/{1}/{2})",
                        Mathf.RoundToInt(queryData.droneShipPos.x), Mathf.RoundToInt(queryData.droneShipPos.y), Mathf.RoundToInt(queryData.droneShipPos.z)
                        );
                    break;
                case 4:
                case 5:
                case 6: //at site
                    shipString = PoMgr._po("CDP_SPP_DRONE_STATUS_AT_CONSTRUCTION_SITE","Construction ship is at the construction site.\n\nCurrent ship position: ({0}/{1}/{2})",
                        Mathf.RoundToInt(queryData.droneShipPos.x), Mathf.RoundToInt(queryData.droneShipPos.y), Mathf.RoundToInt(queryData.droneShipPos.z)
                        );
                    break;
                case 7: //at home but disabled
                    shipString = PoMgr._po("CDP_SPP_DRONE_STATUS_AT_HOME_DISABLED","Construction ship is docked at home and building is shut down. It will not recharge and not search for new construction sites until turned on again.");
                    break;
            }
            this.uiText_constructionShip_status.setText(shipString);
        }



        if (persistentRefresh)
        {
            string dpStr = "";
            // Target id 0 means no site is assigned; only in that case is the shut-down note
            // added, and only when the enabled byte is 0.
            if (queryData.currentConstructionTargetId == 0)
            {
                dpStr = PoMgr._po("CDP_SPP_DRONE_PORT_STATUS_NO_CONSTRUCTION","There is currently no construction site assigned. Construction sites get assigned once there is enough construction material present at the construction site.");
                if (queryData.genericData.isEnabled_b() == 0)
                    dpStr += "\n\n" + PoMgr._po("CDP_SPP_DRONE_PORT_STATUS_SHUT_DOWN","<color=red>Building is shut down, construction ship will return home and not assign any new construction sites.</color>");
            }
            else
            {
                dpStr = PoMgr._po("CDP_SPP_DRONE_PORT_STATUS_HAS_CONSTRUCTION","A construction site is assigned.");
            }
            this.uiText_dronePort_status.setText(dpStr);
        }

        //construction site status
        if (tempRefresh)
        {
            string csStatus = "";
            if (queryData.currentConstructionTargetId != 0)
            {
                BuildableEntity.BuildableEntityGeneralData data = new BuildableEntity.BuildableEntityGeneralData();
                // If the lookup fails or no template is found, the name line is skipped, but the
                // state text below is still appended.
                if (BuildingManager.buildingManager_getBuildableEntityGeneralData(queryData.currentConstructionTargetId, ref data) == IOBool.iotrue)
                {

                    BuildableObjectTemplate bot = ItemTemplateManager.getBuildableObjectTemplate(data.buildableObjectTemplateId);

                    // Uses the template's name override when it has one, else the parent item's
                    // name, with the site centre after it.
                    if (bot != null)
                        csStatus += PoMgr._po("CDP_SPP_CS_STATUS_HAS_CS","Assigned construction site:\n{0}\n({1})", bot.hasNameOverride ? bot.nameOverride : bot.parentItemTemplate.name, data.center);
                }

                csStatus += "\n\n";
                // Only states 4 to 6 add a line; other states leave just the blank lines.
                switch (queryData.droneUiState)
                {
                    case 4:
                        csStatus += PoMgr._po("CDP_SPP_CS_STATUS_HAS_CS_STATE_4","Actively working on the construction."); //build
                        break;
                    case 5:
                        csStatus += PoMgr._po("CDP_SPP_CS_STATUS_HAS_CS_STATE_5","Waiting for rubble to be carried away. (Ship will assign other construction site after a few minutes if there is any available.)"); //carried rubble
                        break;
                    case 6:
                        csStatus += PoMgr._po("CDP_SPP_CS_STATUS_HAS_CS_STATE_6","Waiting for more construction material. (Ship will assign other construction site after a few minutes if there is any available.)"); //missing resources
                        break;
                }
            }
            else
            {
                csStatus = PoMgr._po("CDP_SPP_CS_STATUS_NO_CS", "No construction site assigned.");
            }
            this.uiText_constructionSite_status.setText(csStatus);
        }
        

        //ui progress bar
        if (!Mathf.Approximately(this._cache_uiProgress, queryData.uiProgress))
        {
            uiImage_progressBar.fillAmount = Mathf.Clamp01(queryData.uiProgress);
            uiText_progressBarText.setText(Math.Round(Mathf.Clamp01(queryData.uiProgress) * 100,0).ToString()+"%");

            _cache_uiProgress = queryData.uiProgress;
        }
    }
}
