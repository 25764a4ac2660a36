/*
 * Builds and keeps current a frame that maps the power network around a clicked building:
 * high-voltage pole grids, transformer groups and low-voltage energy grids in three rows, joined
 * by lines. showFrame validates the entity and calls refreshContent, which walks the network
 * breadth-first from the entity's grid, collects grid ids and transformer pairs into three lists,
 * then recreates one widget per entry. Update refreshes the widgets every frame and rebuilds
 * everything when one reports an invalid grid, or hides the frame once the entity is gone. Lines
 * are drawn one frame after a rebuild.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using TMPro;
using UnityEngine.UI.Extensions;
using UIWidgets;
using System;
using AOT;

public class PowerGridFrame : UIFrame
{
    /// <summary>
    /// Single instance created by Init; the static callbacks, showFrame and hideFrame all go
    /// through it, so Init has to run before any of them.
    /// </summary>
    public static PowerGridFrame singleton;
    public UIText uiText_clickedEntity;

    public GameObject row_hvg;
    public GameObject row_transformers;
    public GameObject row_lvg;
    public UILineRenderer uiLineRenderer;
    public GameObject rowContainer_scrollview;

    private List<PGF_TR_Widget> list_trWidgets = new List<PGF_TR_Widget>();
    private List<PGF_LVG_Widget> list_lvgWidgets = new List<PGF_LVG_Widget>();
    private List<PGF_HVG_Widget> list_hvgWidgets = new List<PGF_HVG_Widget>();

    private BuildableEntity.BuildableEntityGeneralData relatedEntityGeneralData;
    private BuildableObjectTemplate relatedEntityBOT;
    private ulong clickedEntityId;

    /// <summary>
    /// Countdown for _drawLines: -1 means idle and refreshContent sets 1. The next Update lowers it
    /// to 0, and the one after draws and ends at -1, so widget positions are read one frame after
    /// the widgets are created.
    /// </summary>
    private int triggerDrawLines = -1;

    private RectTransform rectTransform_row_hvg;
    private RectTransform rectTransform_row_lvg;
    private RectTransform rectTransform_row_tr;

    private float zoomValue = 1f;

    [DllImport("FoundryNative", EntryPoint = "energySystem_pfgHelper_perIteratedTransformerGroup")]
    public static extern void energySystem_pfgHelper_perIteratedTransformerGroup(_nativeHelper_perIteratedTransformerGroup cb);
    /// <summary>
    /// The native callback gets the low-voltage id first and the high-voltage id second.
    /// </summary>
    public delegate void _nativeHelper_perIteratedTransformerGroup(ulong tg_lvgId, ulong tg_hvgId);

    public static void Init()
        {
            singleton = GameObject.Instantiate(ResourceDB.ui_powerGridFrame, GameRoot.getPowerGridFrameCanvas().transform, false).GetComponent<PowerGridFrame>();
            // The frame starts hidden, and the three row RectTransforms are cached once here.
            singleton.gameObject.SetActive(false);
            singleton.rectTransform_row_hvg = singleton.row_hvg.GetComponent<RectTransform>();
            singleton.rectTransform_row_lvg = singleton.row_lvg.GetComponent<RectTransform>();
            singleton.rectTransform_row_tr = singleton.row_transformers.GetComponent<RectTransform>();
        }

    private void Update()
        {
            if(triggerDrawLines >= 0)
            {
                if(triggerDrawLines == 0)
                {
                    _drawLines();
                }
                triggerDrawLines--;
            }


            // Widgets refresh in HVG, transformer, LVG order, and the first failure stops the
            // rest, since the content is rebuilt anyway.
            bool invalidGrid = false;

            if(invalidGrid == false)
            {
                foreach(PGF_HVG_Widget hvgW in list_hvgWidgets)
                {
                    if(hvgW.refresh() == false)
                    {
                        invalidGrid = true;
                        break;
                    }
                }
            }

            if(invalidGrid == false)
            {
                foreach(PGF_TR_Widget trW in list_trWidgets)
                {
                    if(trW.refresh() == false) 
                    {
                        invalidGrid = true;
                        break;
                    }
                }
            }

            if(invalidGrid == false)
            {
                foreach(PGF_LVG_Widget lvgW in list_lvgWidgets)
                {
                    if(lvgW.refresh() == false) 
                    {
                        invalidGrid = true;
                        break;
                    }
                }
            }

            // The clicked entity is checked again the same way showFrame checks it. If it is gone,
            // its template cannot be found or it connects to no grid, the frame closes; otherwise
            // the network is rebuilt from scratch.
            if(invalidGrid == true)
            {
                if(BuildingManager.buildingManager_getBuildableEntityGeneralData(clickedEntityId, ref relatedEntityGeneralData) == IOBool.iofalse) {hideFrame(); return;}
                // The template is looked up again only when the entity's template id differs from
                // the cached one.
                if(relatedEntityBOT == null || relatedEntityBOT.id != relatedEntityGeneralData.buildableObjectTemplateId)
                    {
                        relatedEntityBOT = ItemTemplateManager.getBuildableObjectTemplate(relatedEntityGeneralData.buildableObjectTemplateId);
                        if(relatedEntityBOT == null) {hideFrame(); return;}
                    }
                if(relatedEntityBOT.hasEnergyGridConnection == false && relatedEntityBOT.hasPoleGridConnection == false) {hideFrame(); return;}
                refreshContent();
                return;
            }
        }



    /// <summary>
    /// Breadth-first queue of pole grids still to visit, and the set of pole grids ever queued;
    /// both are used only during buildFullGridNetwork and cleared at its end.
    /// </summary>
    public List<ulong> _list_poleGridsToCheck = new List<ulong>(64);

    public HashSet<ulong> _hs_checkedPoleGrids = new HashSet<ulong>();

    /// <summary>
    /// Scratch results of one network walk; refreshContent turns them into widgets and then clears
    /// them.
    /// </summary>
    List<ulong> list_hvGrids = new List<ulong>();
    List<KeyValuePair<ulong, ulong>> list_transformerPairs = new List<KeyValuePair<ulong, ulong>>();
    List<ulong> list_lvGrids = new List<ulong>();

    /// <summary>
    /// Records one transformer group and both of its grids, but unlike
    /// nativeHelper_perIteratedTransformerGroup it queues no further pole grids.
    /// </summary>
    public static void _cb_perTransformerGroup(ulong relatedLVGridId, ulong relatedHVGridId)
        {
            singleton._setTransformerData(singleton.list_transformerPairs, relatedLVGridId, relatedHVGridId);
            singleton._setHvgData(singleton.list_hvGrids, relatedHVGridId);
            singleton._setLvgData(singleton.list_lvGrids, relatedLVGridId);
        }

    /// <summary>
    /// Each dequeued pole grid is added as a high-voltage grid and its transformer groups are
    /// iterated. nativeHelper_perIteratedTransformerGroup hands the queue and the checked set to
    /// checkForConnectedHvg, so further pole grids can be added while the loop runs until the queue
    /// is empty. Marking the start grid as checked keeps it from being queued a second time.
    /// </summary>
    private void buildFullGridNetwork(ulong initialPoleGridId)
        {
            _list_poleGridsToCheck.Add(initialPoleGridId);
            _hs_checkedPoleGrids.Add(initialPoleGridId);


            while(_list_poleGridsToCheck.Count > 0)
            {
                ulong poleGridId = _list_poleGridsToCheck[0];
                // RemoveAt(0) takes grids in the order they were queued.
                _list_poleGridsToCheck.RemoveAt(0);

                _setHvgData(list_hvGrids, poleGridId);

                EnergySystemManager._pgfHelper_buildFullGridNetwork_iteratePoleGridTransformerGroups(poleGridId);
            }

            _list_poleGridsToCheck.Clear();
            _hs_checkedPoleGrids.Clear();
        }

    /// <summary>
    /// Static and marked MonoPInvokeCallback so native code can call it; it works on the
    /// singleton's lists.
    /// </summary>
    [MonoPInvokeCallback(typeof(_nativeHelper_perIteratedTransformerGroup))]
    public static void nativeHelper_perIteratedTransformerGroup(ulong tg_lvgId, ulong tg_hvgId)
        {
            singleton._setTransformerData(singleton.list_transformerPairs, tg_lvgId, tg_hvgId);
            // Only a low-voltage grid seen for the first time is searched for connected pole
            // grids, so each one is expanded once even when several transformer groups share it.
            if(singleton._setLvgData(singleton.list_lvGrids, tg_lvgId) == true)
            {
                EnergySystemManager.checkForConnectedHvg(tg_lvgId, singleton._list_poleGridsToCheck, singleton._hs_checkedPoleGrids);
            }
        }

    private void refreshContent()
        {
            string clickedEntityGridTypeText = PoMgr._po("POWER_GRID_ANALYZING_GRID", "Analyzing power grid from <b>{0}</b>, connected to:", new object[]{!relatedEntityBOT.hasNameOverride ? relatedEntityBOT.parentItemTemplate.name : relatedEntityBOT.nameOverride}) + " ";

            list_hvGrids.Clear();
            list_transformerPairs.Clear();
            list_lvGrids.Clear();

            // 1 means the entity connects only to an energy grid, 2 only to a pole grid, 3 both.
            // The callers already rule out neither, so the final else means both.
            int gridConfiguration = 0;
            if(relatedEntityBOT.hasEnergyGridConnection == true && relatedEntityBOT.hasPoleGridConnection == false)
            {
                gridConfiguration = 1;
                ulong lvgId =  EnergySystemManager.energySystem_getEnergySystemIdByEntityId(clickedEntityId);
                clickedEntityGridTypeText += PoMgr._po("POWER_GRID_LVG", "Low Voltage Grid");

                ulong poleGridId = EnergySystemManager._pgfHelper_getAnyPoleGridIdForLvg(lvgId);
                // An energy grid with no pole grid gets no walk, so it is shown alone as the only
                // LVG widget.
                if(poleGridId == 0)
                {
                    _setLvgData(list_lvGrids, lvgId);
                }
                else
                {
                    buildFullGridNetwork(poleGridId);
                }
            }
            else if(relatedEntityBOT.hasEnergyGridConnection == false && relatedEntityBOT.hasPoleGridConnection == true)
            {
                gridConfiguration = 2;
                clickedEntityGridTypeText += PoMgr._po("POWER_GRID_HVG", "High Voltage Grid");

                ulong poleGridId = EnergySystemManager.energySystem_getPoleGridIdByEntityId(clickedEntityId);
                if(poleGridId != 0)
                {
                    buildFullGridNetwork(poleGridId);
                }
            }
            else
            {
                gridConfiguration = 3;
                clickedEntityGridTypeText += PoMgr._po("POWER_GRID_LVG_AND_HVG", "Low Voltage Grid + High Voltage Grid");

                ulong poleGridId = EnergySystemManager.energySystem_getPoleGridIdByEntityId(clickedEntityId);
                if(poleGridId != 0)
                {
                    buildFullGridNetwork(poleGridId);
                }
            }
            singleton.uiText_clickedEntity.setText(clickedEntityGridTypeText);


            // Widgets are destroyed and recreated on every rebuild rather than matched against the
            // new lists.
            foreach(PGF_TR_Widget trW in list_trWidgets){Destroy(trW.gameObject);}
            foreach(PGF_LVG_Widget lvgW in list_lvgWidgets) {Destroy(lvgW.gameObject);}
            foreach(PGF_HVG_Widget hvgW in list_hvgWidgets) {Destroy(hvgW.gameObject);}
            list_trWidgets.Clear();
            list_lvgWidgets.Clear();
            list_hvgWidgets.Clear();

            foreach(ulong lvgId in list_lvGrids)
            {
                PGF_LVG_Widget lvg = GameObject.Instantiate(ResourceDB.ui_pgf_lvg_widget, row_lvg.transform, false).GetComponent<PGF_LVG_Widget>();
                // Highlighting marks the clicked entity's own grid: its LVG in configuration 1,
                // its HVG in configuration 2, and in configuration 3 the transformer group that
                // joins its pole grid and energy grid.
                lvg.init(lvgId, (gridConfiguration == 1 && lvgId == EnergySystemManager.energySystem_getEnergySystemIdByEntityId(clickedEntityId)));
                list_lvgWidgets.Add(lvg);
            }
            foreach(KeyValuePair<ulong, ulong> p in list_transformerPairs)
            {
                PGF_TR_Widget tr = GameObject.Instantiate(ResourceDB.ui_pgf_tr_widget, row_transformers.transform, false).GetComponent<PGF_TR_Widget>();
                tr.init(p.Key, p.Value, (gridConfiguration == 3 && p.Key == EnergySystemManager.energySystem_getPoleGridIdByEntityId(clickedEntityId) && p.Value == EnergySystemManager.energySystem_getEnergySystemIdByEntityId(clickedEntityId)) ? true : false);
                list_trWidgets.Add(tr);
            }
            foreach(ulong hvgId in list_hvGrids)
            {
                PGF_HVG_Widget hvg = GameObject.Instantiate(ResourceDB.ui_pgf_hvg_widget, row_hvg.transform, false).GetComponent<PGF_HVG_Widget>();
                hvg.init(hvgId, (gridConfiguration == 2 && hvgId == EnergySystemManager.energySystem_getPoleGridIdByEntityId(clickedEntityId)));
                list_hvgWidgets.Add(hvg);
            }
            // The scratch lists are cleared because the widgets now hold the ids.
            triggerDrawLines = 1;
            list_hvGrids.Clear();
            list_transformerPairs.Clear();
            list_lvGrids.Clear();
        }

    /// <summary>
    /// Each transformer widget adds up to two point pairs in rowContainer_scrollview's local space.
    /// The first runs from its position, shifted down by its main frame height, to its LVG widget
    /// lowered by 12. The second runs from its HVG widget, shifted down by that widget's frame
    /// height, to its own position lowered by 12. A pair is skipped when the grid widget is not
    /// found.
    /// </summary>
    void _drawLines()
        {
            uiLineRenderer.Points = new Vector2[list_trWidgets.Count*2*6];
            int pointIdx = 0;
            foreach(PGF_TR_Widget trW in list_trWidgets)
            {
                if(trW.relatedLvGridId != 0)
                {
                    PGF_LVG_Widget lvgW = _getLVGWidget(trW.relatedLvGridId);
                    if(lvgW == null){continue;}
                    uiLineRenderer.Points[pointIdx] = rowContainer_scrollview.transform.InverseTransformPoint(trW.transform.position);
                    uiLineRenderer.Points[pointIdx].y -= trW.rectTransform_mainFrame.sizeDelta.y;
                    pointIdx++;

                    uiLineRenderer.Points[pointIdx] = rowContainer_scrollview.transform.InverseTransformPoint(lvgW.transform.position);
                    uiLineRenderer.Points[pointIdx].y -= 12;
                    pointIdx++;
                }
            }
            foreach(PGF_TR_Widget trW in list_trWidgets)
            {
                if(trW.relatedHvGridId != 0)
                {
                    PGF_HVG_Widget hvgW = _getHVGWidget(trW.relatedHvGridId);
                    if(hvgW == null){continue;}
                    uiLineRenderer.Points[pointIdx] = rowContainer_scrollview.transform.InverseTransformPoint(hvgW.transform.position);
                    uiLineRenderer.Points[pointIdx].y -= hvgW.rectTransform_mainFrame.sizeDelta.y;
                    pointIdx++;

                    uiLineRenderer.Points[pointIdx] = rowContainer_scrollview.transform.InverseTransformPoint(trW.transform.position);
                    uiLineRenderer.Points[pointIdx].y -= 12;
                    pointIdx++;
                }
            }
        }

    /// <summary>
    /// Linear search by grid id; a null result makes _drawLines skip that pair.
    /// </summary>
    PGF_LVG_Widget _getLVGWidget(ulong lvgId)
        {
            foreach(PGF_LVG_Widget lvgW in list_lvgWidgets)
            {
                if(lvgW.relatedLvGridId == lvgId){return lvgW;}
            }
            return null;
        }

    PGF_HVG_Widget _getHVGWidget(ulong hvgId)
        {
            foreach(PGF_HVG_Widget hvgW in list_hvgWidgets)
            {
                if(hvgW.relatedHvGridId == hvgId){return hvgW;}
            }
            return null;
        }

    /// <summary>
    /// Adds the id only when it is new and reports whether it did;
    /// nativeHelper_perIteratedTransformerGroup relies on this to expand each LVG once.
    /// </summary>
    bool _setLvgData(List<ulong> list_lvGrids, ulong energyGridId)
        {
            if(list_lvGrids.Contains(energyGridId) == false)
            {
                list_lvGrids.Add(energyGridId);
                return true;
            }
            return false;
        }

    void _setHvgData(List<ulong> list_hvGrids, ulong poleGridId)
        {
            if(list_hvGrids.Contains(poleGridId) == false)
            {
                list_hvGrids.Add(poleGridId);
            }
        }

    /// <summary>
    /// Pairs store the high-voltage id as Key and the low-voltage id as Value, the reverse of the
    /// parameter order, to match PGF_TR_Widget.init(hvgId, lvgId, ...). A pair already in the list
    /// is not added again.
    /// </summary>
    void _setTransformerData(List<KeyValuePair<ulong, ulong>> list_trPairs, ulong lvgId, ulong hvgId)
        {
            foreach(KeyValuePair<ulong, ulong> kvp in list_trPairs)
            {
                if((kvp.Key == hvgId) && (kvp.Value == lvgId))
                {
                    return;
                }
            }
            list_trPairs.Add(new KeyValuePair<ulong, ulong>(hvgId, lvgId));
        }

    /// <summary>
    /// Returns without showing anything if the entity's data or template cannot be read, or if the
    /// entity connects to no grid.
    /// </summary>
    public static void showFrame(ulong entityId)
        {
            if(BuildingManager.buildingManager_getBuildableEntityGeneralData(entityId, ref singleton.relatedEntityGeneralData) == IOBool.iofalse) {return;}
            if(singleton.relatedEntityBOT == null || singleton.relatedEntityBOT.id != singleton.relatedEntityGeneralData.buildableObjectTemplateId)
            {
                singleton.relatedEntityBOT = ItemTemplateManager.getBuildableObjectTemplate(singleton.relatedEntityGeneralData.buildableObjectTemplateId);
                if(singleton.relatedEntityBOT == null) {return;}
            }
            if(singleton.relatedEntityBOT.hasEnergyGridConnection == false && singleton.relatedEntityBOT.hasPoleGridConnection == false) {return;}

            // clickedEntityId must be set before refreshContent, which reads it.
            singleton.clickedEntityId = entityId;
            singleton.refreshContent();

            // Hiding first when the frame is already open removes one cursor requirement, so the
            // add below keeps adds and removes balanced.
            if(singleton.gameObject.activeSelf == true){hideFrame();}
            singleton.gameObject.SetActive(true);
            GlobalStateManager.addCursorRequirement();
        }

    public static void hideFrame()
        {
            // This check keeps a repeated hide from removing a cursor requirement twice.
            if(singleton.gameObject.activeSelf == false){return;}
            singleton.gameObject.SetActive(false);
            GlobalStateManager.removeCursorRequirement();
        }

    public void onClick_zoomIn()
    {
        // Zoom moves in steps of 0.2 within 0.2 to 1: zooming in at 1 stays at 1, and four
        // zoom-outs from 1 reach about 0.2.
        zoomValue += 0.2f;
        zoomValue = Mathf.Clamp(zoomValue, 0.2f, 1f);
        rowContainer_scrollview.transform.localScale = new Vector3(zoomValue, zoomValue, zoomValue);
    }

    public void onClick_zoomOut()
    {
        zoomValue -= 0.2f;
        zoomValue = Mathf.Clamp(zoomValue, 0.2f, 1f);
        rowContainer_scrollview.transform.localScale = new Vector3(zoomValue, zoomValue, zoomValue);
    }
    public void onClick_closeFrame(){hideFrame();}
    public override void iec_triggerFrameClose()
        {
            hideFrame();
        }
}
