/*
 * Drives the sky platform window, a single UI frame that shows upgrade details, sales stock and
 * charts, and a 3D preview, all read through FoundryNative calls. Awake builds one category widget
 * per upgrade category and one graph container per sales currency and sales item, then hides the
 * frame. The static show, hide and toggle methods and the callbacks reach it through the
 * singleton, so Init must have run first. Each Update polls the native platform info, compares it
 * with cached values and redraws only the widgets whose input changed. Starting or stopping an
 * upgrade only queues a lockstep event; the new state reaches the UI through later polls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using RENMETIX.ModKit;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Rewired;
using Game;

/// <summary>
/// Created once by Init and kept alive. Hiding only deactivates its GameObject, so the caches and
/// graph containers survive between openings.
/// </summary>
public class SkyPlatformFrame : UIFrame
{

	//
	// NET
	//


	[DllImport("FoundryNative")]
	public static extern IOBool skyPlatformManager_isUpgradeCompleted(ulong upgradeTemplateId, ref int out_amountCompleted);


	[DllImport("FoundryNative")]
	public static extern IOBool skyPlatformManager_areUpgradeRequirementsMet(ulong upgradeTemplateId);


	[DllImport("FoundryNative")]
	public static extern IOBool skyPlatformManager_startUpgrade(ulong upgradeTemplateId);


	/// <summary>
	/// Fills six values in one native call. Update and setSelectedUpgradeTemplate each call it with
	/// their own locals, so neither depends on the other's copy. A current upgrade of 0 means
	/// nothing is under construction.
	/// </summary>
	[DllImport("FoundryNative")]
	public static extern void skyPlatformManager_getSkyPlatformInfoData(
		ref ulong out_currentUpgrade,
		ref uint out_finishedUpgradeCounter,
		ref int out_availablePower,
		ref int out_amountConstructionDrones,
		ref int out_storageLevel,
		ref float out_constructionProgress);


	/// <summary>
	/// Returns how many of one cost item have been delivered toward the given upgrade.
	/// refreshDeliveredUpgradeItems shows this next to the required amount.
	/// </summary>
	[DllImport("FoundryNative")]
	public static extern uint skyPlatformManager_getDeliveredItemsForUpgrade(ulong upgradeId, ulong itemTemplateId);


	/// <summary>
	/// Returns the count of an item held in storage, used for the stored currency and stored item
	/// lists on the Sales page.
	/// </summary>
	[DllImport("FoundryNative")]
	public static extern long skyPlatformManager_getStoredItemCount(ulong itemTemplateId);


	/// <summary>
	/// The caller owns the array and passes its length. refreshSalesGraphs passes 30 entries for
	/// profit and 15 for sales, matching the day spans set up in Awake. Native code writes per-day
	/// values into the array and a total into out_total.
	/// </summary>
	[DllImport("FoundryNative")]
	public static extern void statManager_getPerDayData(ulong uniqueId, ref long out_total, long[] out_array, uint arraySize);



	[DllImport("FoundryNative")]
	public static extern void registerOnSkyPlatformUpgradeCompleteCBCallback(
		_nativeOnSkyPlatformUpgradeCompleteCallback cb_onSkyPlatformUpgradeCompleteCallback);


	/// <summary>
	/// Signature native code uses to report a finished upgrade: the upgrade template id and how
	/// many times it has been completed.
	/// </summary>
	public delegate void _nativeOnSkyPlatformUpgradeCompleteCallback(
		ulong sputId,
		int amountCompletedUpgrades);


	/// <summary>
	/// Marked for AOT so native code can invoke this static method. It uses only static managers,
	/// since it runs without a frame instance. An id with no template still plays the sound but
	/// queues no notification.
	/// </summary>
	[AOT.MonoPInvokeCallbackAttribute(typeof(_nativeOnSkyPlatformUpgradeCompleteCallback))]
	public static void nativeOnSkyPlatformUpgradeCompleteCallback(
		ulong sputId,
		int amountCompletedUpgrades)
	{
		SkyPlatformUpgradeTemplate sput = ItemTemplateManager.getSkyPlatformUpgradeTemplate(sputId);

		if (sput != null)
			NotificationManager_ResearchComplete.queueSkyPlatformUpgradeCompleteNotification(sput, amountCompletedUpgrades);

		AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_researchComplete);
	}


	//
	// CONST
	//

	private const long CONSTRUCTION_WORK_REQUIRED_PER_ITEM_FPM = 60_000_000L;
	private const long CONSTRUCTION_DRONE_WORK_PER_TICK_FPM = 16_666L; // = 16 666

	//
	// UNITY EDITOR REFS
	//

	// pages
	public GameObject container_radioTowerAvailable;
	/// <summary>
	/// Shown instead of the pages when no radio tower is operational. Update switches this pair
	/// every frame.
	/// </summary>
	public GameObject container_radioTowerNotAvailable;
	/// <summary>
	/// These three pages are switched by setFrameMode. hideAllContainers turns all three off before
	/// the chosen one is enabled.
	/// </summary>
	public GameObject container_upgrades;
	public GameObject container_sales;
	public GameObject container_viz;

	// upgrades
	public GameObject container_upgradeCategories;
	/// <summary>
	/// setSelectedUpgradeTemplate toggles this pair: the detail panel is shown when an upgrade is
	/// chosen, the placeholder otherwise.
	/// </summary>
	public GameObject container_upgradeSelected;
	public GameObject container_noUpgradeSelected;
	public UIModelPreview uiModelPreview_ModelPreview;
	public UIText uiText_selectedUpgrade_header;
	public UIText uiText_selectedUpgrade_description;
	public UIButton uiButton_selectedUpgrade_startUpgrade;
	public UIText uiText_currentUpgrade_header;
	public UIText uiText_currentUpgrade_description;
	public UIButton uiButton_stopCurrentUpgrade;

	// sales
	public UIText uiText_salesInfo_storedSalesCurrencies;
	public UIText uiText_salesInfo_storedSalesItems;
	public UIText uiText_salesInfo_stats;
	/// <summary>
	/// Header buttons and their spacer are shown only once salesHasBeenUnlocked is true.
	/// </summary>
	public GameObject container_headerButtons;
	public GameObject spacer_headerButtons;
	public UIText uiText_power;
	public UIText uiText_constructionDrones;
	public UIText uiText_storageLevel;
	public UIText uiText_btn_selectedUpgrade_startUpgrade;
	public UIText uiText_constructionPercentage;
	public Image uiImage_constructionPercentage;
	public GameObject constructionProgressBar;
	public GameObject container_profitCharts;
	public GameObject container_salesCharts;
	public UIText uiText_nextSalesShip_info;
	public Image uiImage_nextSalesShip_fillRate;
	/// <summary>
	/// Prefab copied into the model preview in Awake; the copy is kept in sky_platform_viz_preview.
	/// </summary>
	public SkyPlatformViz skyPlatformVizTemplate;

	//
	// DATA
	//

	private Dictionary<ulong, SkyPlatformFrame_Category> dict_categoryContainers =
		new Dictionary<ulong, SkyPlatformFrame_Category>();

	/// <summary>
	/// Holds one graph container per sales currency template, filled in Awake. refreshSalesGraphs
	/// and refreshGraphVisibilityBasedOnResearchUnlocks index it by template, so it must hold every
	/// template that existed at Awake.
	/// </summary>
	private Dictionary<ItemTemplate, SkyPlatformGraphContainer> dict_profitGraphContainersByCurrencyTemplate =
		new Dictionary<ItemTemplate, SkyPlatformGraphContainer>();

	/// <summary>
	/// Same as the profit map, but holds one container per sales item template with a 15-day span.
	/// </summary>
	private Dictionary<ItemTemplate, SkyPlatformGraphContainer> dict_salesGraphContainersBySalesTemplate =
		new Dictionary<ItemTemplate, SkyPlatformGraphContainer>();

	/// <summary>
	/// Starts far above the one-second threshold checked in Update, so the sales text is written on
	/// the first Sales-page frame instead of after a wait.
	/// </summary>
	private float timer_salesPageRefresh = 1000_000f;

	// caches
	private int _cache_lastFrameMode = -1;
	/// <summary>
	/// These caches start at MaxValue so that the first Update, reading any other value, writes
	/// each widget once.
	/// </summary>
	private ulong _cache_currentUpgradeId = ulong.MaxValue;
	private uint _cache_finishedUpgradeCounter = uint.MaxValue;
	private int _cache_availablePower_mw = int.MaxValue;
	private int _cache_amountConstructionDrones = int.MaxValue;
	private int _cache_storageLevel = int.MaxValue;
	private int _cache_constructionProgressPercentageInt = int.MaxValue;
	/// <summary>
	/// Holds the last total seen per item id. A changed total triggers a replot, and the stats text
	/// reads its totals from here.
	/// </summary>
	private Dictionary<ulong, long> dict_cache_totalProfit = new Dictionary<ulong, long>();
	private Dictionary<ulong, long> dict_cache_totalSales = new Dictionary<ulong, long>();

	// internal logic
	private static ulong SALES_UNLOCK_UPGRADE_TEMPLATE_ID = SkyPlatformUpgradeTemplate.generateStringHash("_base_sales_platform_i");
	/// <summary>
	/// Once true it is no longer polled in Update. showFrame re-reads it each time the frame opens.
	/// </summary>
	private bool salesHasBeenUnlocked = false;

	/// <summary>
	/// Starts on Upgrades; Awake also calls setFrameMode(Upgrades) so the containers match.
	/// </summary>
	private FrameMode currentFrameMode = FrameMode.Upgrades;
	/// <summary>
	/// Set in Awake and used by the static entry points. Some of them check it for null, but
	/// toggleFrame, showFrame and hideFrame do not.
	/// </summary>
	private static SkyPlatformFrame singleton = null;

	/// <summary>
	/// Remembered so that Update, onResearchComplete and power or drone changes can rebuild the
	/// detail panel for the same upgrade. Null means nothing is selected.
	/// </summary>
	private SkyPlatformUpgradeTemplate lastSelectedUpgradeTemplate = null;

	/// <summary>
	/// The instance that lives inside the model preview; refreshViz rebuilds it.
	/// </summary>
	private SkyPlatformViz sky_platform_viz_preview;

	/// <summary>
	/// Counts Sales-page Update frames on which charts are not drawn after a switch to that page;
	/// the trace is given in Update.
	/// </summary>
	private int skipChartUpdatesForFrameCount = 0;
	/// <summary>
	/// Set when the skip ends, so the first chart pass after it replots every graph even if the
	/// totals match the cache.
	/// </summary>
	private bool forceRefreshSalesGraphs = false;


	//
	// INITIALIZATION
	//


	public static void Init()
	{
		// The prefab is placed under the sky platform canvas. Instantiating it runs Awake, which
		// assigns singleton and hides the frame.
		Transform parent = GameRoot.getSkyPlatformCanvas().transform;
		GameObject g = (GameObject)
			GameObject.Instantiate(ResourceDB.ui_skyPlatformFrame, parent, false);
		g.GetComponent<SkyPlatformFrame>();
	}


	public override void Awake()
	{
		base.Awake();
		singleton = this;

		// create upgrade categories
		List<SkyPlatformCategoryTemplate> list_sptCategories = ItemTemplateManager.getAllSkyPlatformCategories().Values
			.OrderBy(cat => cat.sortOrder_ASC)
			.ToList();

		// Categories are instantiated in ascending sortOrder_ASC, which sets their child order
		// under container_upgradeCategories. Each is also indexed by category id.
		foreach (SkyPlatformCategoryTemplate sptCategory in list_sptCategories)
		{
			GameObject uiCategoryGo =
				(GameObject)GameObject.Instantiate(ResourceDB.ui_skyPlatformFrame_category,
				container_upgradeCategories.transform, false);

			SkyPlatformFrame_Category uiScript = uiCategoryGo.GetComponent<SkyPlatformFrame_Category>();
			uiScript.init(sptCategory);

			this.dict_categoryContainers.Add(sptCategory.id, uiScript);
		}



		// create sales chart panels
		List<ItemTemplate> list_salesCurrencies_sorted = ItemTemplateManager.getAllSalesCurrencyTemplates().Values
			.OrderBy(it => it.salesCurrency_sortOrderASC)
			.ToList();

		// Creates one profit graph per sales currency, spanning 30 days to match the 30-entry
		// array read in refreshSalesGraphs.
		foreach (ItemTemplate salesCurrencyTemplate in list_salesCurrencies_sorted)
		{
			GameObject uiGraphGo =
				(GameObject)GameObject.Instantiate(ResourceDB.ui_skyPlatformFrame_graphContainer,
				container_profitCharts.transform, false);

			SkyPlatformGraphContainer uiScript = uiGraphGo.GetComponent<SkyPlatformGraphContainer>();
			uiScript.init(salesCurrencyTemplate.name, PoMgr._po("SPF_CHART_AXIS_DESCR_PROFIT", "Profit"), new Color(0.152941f, 0.8f, 0.117647f));
			uiScript.setupCategoriesForDaysBackwards(30);

			this.dict_profitGraphContainersByCurrencyTemplate.Add(salesCurrencyTemplate, uiScript);
		}

		List<ItemTemplate> list_salesItems_sorted = ItemTemplateManager.getAllSalesItemTemplates().Values
						.OrderBy(it => it.salesItem_sortOrderASC)
						.ToList();

		// Creates one sales graph per sales item, spanning 15 days to match the 15-entry array
		// read in refreshSalesGraphs.
		foreach (ItemTemplate salesItemTemplate in list_salesItems_sorted)
		{
			GameObject uiGraphGo =
				(GameObject)GameObject.Instantiate(ResourceDB.ui_skyPlatformFrame_graphContainer,
				container_salesCharts.transform, false);

			SkyPlatformGraphContainer uiScript = uiGraphGo.GetComponent<SkyPlatformGraphContainer>();
			uiScript.init(salesItemTemplate.name, PoMgr._po("SPF_CHART_AXIS_DESCR_Sales", "Sales"), new Color(0.490196f, 0.705882f, 0.941176f));
			uiScript.setupCategoriesForDaysBackwards(15);

			this.dict_salesGraphContainersBySalesTemplate.Add(salesItemTemplate, uiScript);
		}



		// Starts with nothing selected; showFrame also clears the selection on every opening.
		container_upgradeSelected.gameObject.SetActive(false);
		container_noUpgradeSelected.gameObject.SetActive(true);

		// Deactivated right after setup, so the frame only becomes visible through showFrame. The
		// remaining Awake steps still run.
		gameObject.SetActive(false);


		setFrameMode(FrameMode.Upgrades);


		// The preview copy and all its children are put on GlobalStaticCache's alternate camera
		// layer, and the copy's script is enabled.
		GameObject instanceGo = uiModelPreview_ModelPreview.MakePreviewObject(skyPlatformVizTemplate.gameObject);
		sky_platform_viz_preview = instanceGo.GetComponent<SkyPlatformViz>();
		sky_platform_viz_preview.enabled = true;

		GlobalStaticCache.SetLayerRecursively<Transform>(instanceGo, GlobalStaticCache.s_Layer_AlternateCameraMask);
	}


	void refreshViz()
	{
		sky_platform_viz_preview.rebuildSkyPlatform();
		// The layer is set again after the rebuild so that any objects the rebuild produced carry
		// the same layer as the preview root.
		GlobalStaticCache.SetLayerRecursively<Transform>(sky_platform_viz_preview.gameObject, GlobalStaticCache.s_Layer_AlternateCameraMask);

		// because the platform's height can change, we have to adapt
		uiModelPreview_ModelPreview.AdjustCameraToFitContent(true);
	}


	//
	// TOGGLE
	//


	public static void toggleFrame()
	{
		// Requires Init to have run, since singleton is used without a null check.
		if (singleton.gameObject.activeSelf)
			hideFrame();
		else
			showFrame();
	}


	public static void showFrame()
	{
		// Opening an already open frame does nothing, so the sound and cursor requirement are not
		// added twice. hideFrame mirrors this, so each addCursorRequirement is paired with one
		// removeCursorRequirement.
		if (singleton.gameObject.activeSelf)
			return;

		int output = 0;
		// Only the completed flag matters here; the completion count written to output is ignored.
		singleton.salesHasBeenUnlocked = skyPlatformManager_isUpgradeCompleted(SALES_UNLOCK_UPGRADE_TEMPLATE_ID, ref output) == IOBool.iotrue;
		singleton.refreshSalesPlatformUnlock();

		singleton.refreshContainerBasedOnRadioTowerConnection();
		singleton.setSelectedUpgradeTemplate(null);
		singleton.refreshAllUpgradeCompletionStates();
		// Passes true because the frame is still inactive at this point, and the method would
		// otherwise return early.
		refreshGraphVisibilityBasedOnResearchUnlocks(true);
		singleton.refreshViz();

		// Activated only after all refreshes, so the first visible frame already shows current
		// data.
		singleton.gameObject.SetActive(true);
		GlobalStateManager.addCursorRequirement();
		AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_UIOpen);
	}


	public static void hideFrame()
	{
		if (!singleton.gameObject.activeSelf)
			return;

		singleton.gameObject.SetActive(false);
		GlobalStateManager.removeCursorRequirement();
		AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_UIClose);
	}


	//
	// CONTAINERS
	//


	private void hideAllContainers()
	{
		container_upgrades.SetActive(false);
		container_sales.SetActive(false);
		container_viz.SetActive(false);
	}


	private void setFrameMode(FrameMode newMode)
	{
		hideAllContainers();

		switch (newMode)
		{
			case FrameMode.Upgrades:
				container_upgrades.SetActive(true);
				break;

			case FrameMode.Sales:
				container_sales.SetActive(true);
				break;

			case FrameMode.Viz:
				container_viz.SetActive(true);
				break;

			// An unknown mode logs an error. All containers are already hidden, so no page shows,
			// and currentFrameMode is still updated.
			default:
				UnityEngine.Debug.LogError("MISSING IMPLEMENTATION!");
				break;
		}

		this.currentFrameMode = newMode;
	}


	//
	// UPDATE
	//

	void Update()
	{
		// Runs every frame, so gaining or losing an operational radio tower switches the two views
		// while the frame is open.
		refreshContainerBasedOnRadioTowerConnection();

		// sales page detection
		if (!salesHasBeenUnlocked)
		{
			// Polled each frame only until the sales unlock upgrade is found complete.
			int output = 0;
			salesHasBeenUnlocked = skyPlatformManager_isUpgradeCompleted(SALES_UNLOCK_UPGRADE_TEMPLATE_ID, ref output) == IOBool.iotrue;

			if (salesHasBeenUnlocked)
				refreshSalesPlatformUnlock();
		}
		// _cache_lastFrameMode starts at -1, which no FrameMode casts to, so the first Update
		// counts as a mode change. Trace after switching to Sales: this frame sets the skip count
		// to 1, and the chart block below lowers it to 0 and sets forceRefreshSalesGraphs. The
		// next frame then calls refreshSalesGraphs(true).
		if (this._cache_lastFrameMode != (int)currentFrameMode)
		{
			// skip one frame of chart updates after switching to the sales page
			if (currentFrameMode == FrameMode.Sales)
			{
				this.skipChartUpdatesForFrameCount = 1;
			}
			this._cache_lastFrameMode = (int)currentFrameMode;
		}




		ulong currentUpgrade = 0;
		uint finishedUpgradeCounter = uint.MaxValue;
		int availablePower = 0;
		int amountConstructionDrones = 0;
		int storageLevel = 0;
		float fConstructionProgress = 0;
		skyPlatformManager_getSkyPlatformInfoData(
			ref currentUpgrade, ref finishedUpgradeCounter, ref availablePower,
			ref amountConstructionDrones, ref storageLevel, ref fConstructionProgress);


		// Floors the clamped fraction: 0.456 gives 45, and any value above 1 gives 100.
		int constructionProgressPercentageInt = Mathf.FloorToInt(Mathf.Clamp01(fConstructionProgress) * 100.0f);

		SkyPlatformUpgradeTemplate currentUpgradeTemplate = null;
		// A value of 0 means no upgrade, so no template lookup is made.
		if (currentUpgrade != 0)
			currentUpgradeTemplate = ItemTemplateManager.getSkyPlatformUpgradeTemplate(currentUpgrade);



		// Each power unit is multiplied by 10,000,000 to get watts, so 3 becomes 30,000,000 W. The
		// first long factor widens the int, so the product cannot overflow int. The selection is
		// rebuilt because the start button's power check depends on this value.
		if (_cache_availablePower_mw != availablePower)
		{
			long powerInWatt = availablePower * 10000L * 1000L;
			uiText_power.setText(PoMgr._po("SPF_POWER_WIDGET_TXT", "Available Power: {0}", powerInWatt.toKiloWatt()));
			this._cache_availablePower_mw = availablePower;

			// dependency to power
			if (lastSelectedUpgradeTemplate != null)
				setSelectedUpgradeTemplate(lastSelectedUpgradeTemplate);
		}

		if (_cache_amountConstructionDrones != amountConstructionDrones)
		{
			uiText_constructionDrones.setText(PoMgr._po("SPF_CD_WIDGET_TXT", "Construction Drones: {0}", amountConstructionDrones));
			this._cache_amountConstructionDrones = amountConstructionDrones;

			// The selection is rebuilt because the expected build time in the detail panel depends
			// on the drone count.
			if (lastSelectedUpgradeTemplate != null)
				setSelectedUpgradeTemplate(lastSelectedUpgradeTemplate);
		}

		if (_cache_storageLevel != storageLevel)
		{
			uiText_storageLevel.setText(PoMgr._po("SPF_SL_WIDGET_TXT", "Cargo Bay Level: {0}", storageLevel));
			this._cache_storageLevel = storageLevel;
		}


		// When the active upgrade changes, the header, stop button and progress bar follow it.
		// With no upgrade, the delivery text is cleared. The selection is rebuilt because the
		// start label and the AlreadyActive state depend on the current upgrade.
		if (_cache_currentUpgradeId != currentUpgrade)
		{
			string headerText = "";
			if (currentUpgradeTemplate != null)
				headerText += PoMgr._po("SPF_UPGRADE_HEADER", "Current Upgrade: {0}", currentUpgradeTemplate.name);
			else
				headerText += PoMgr._po("SPF_UPGRADE_HEADER_NONE", "Current Upgrade: None");

			uiText_currentUpgrade_header.setText(headerText);

			uiButton_stopCurrentUpgrade.gameObject.SetActive(currentUpgradeTemplate != null);

			if (currentUpgradeTemplate == null)
			{
				refreshDeliveredUpgradeItems(currentUpgradeTemplate);
				constructionProgressBar.SetActive(false);
			}
			else
				constructionProgressBar.SetActive(true);

			// lastSelectedUpgradeTemplate may be null; setSelectedUpgradeTemplate then keeps the
			// detail panel hidden.
			setSelectedUpgradeTemplate(lastSelectedUpgradeTemplate);

			this._cache_currentUpgradeId = currentUpgrade;
		}

		// While an upgrade is active, its delivery list is rebuilt every frame, with one native
		// call per cost item.
		if (currentUpgrade != 0)
		{
			refreshDeliveredUpgradeItems(currentUpgradeTemplate);


			if (_cache_constructionProgressPercentageInt != constructionProgressPercentageInt)
				uiText_constructionPercentage.setText(PoMgr._po("SPF_CONSTRUCTION_PERCENTAGE", "{0}%", constructionProgressPercentageInt));

			uiImage_constructionPercentage.fillAmount = Mathf.Clamp01(fConstructionProgress);
		}

		// When the native finished-upgrade counter changes, every upgrade widget re-reads its
		// completed mark and the preview model is rebuilt.
		if (_cache_finishedUpgradeCounter != finishedUpgradeCounter)
		{
			foreach (var uiCategoryScript in this.dict_categoryContainers.Values)
			{
				foreach (var uiUpgradeScript in uiCategoryScript.dict_upgrades.Values)
				{
					uiUpgradeScript.refreshCompletedState();
				}
			}

			// just to update the platformViz in the preview menu!
			singleton.refreshViz();

			this._cache_finishedUpgradeCounter = finishedUpgradeCounter;
		}




		if (currentFrameMode == FrameMode.Sales)
		{
			if (this.timer_salesPageRefresh > 1.0f)
			{
				// refresh sales info
				string str_salesInfo_storedSalesCurrencies = "";
				// Builds one row per visible sales currency in sort order; templates whose
				// visibility check fails are skipped.
				foreach (var salesItemTemplate in ItemTemplateManager.getAllSalesCurrencyTemplates().Values
						.OrderBy(it => it.salesCurrency_sortOrderASC))
				{
					if (!salesItemTemplate.salesCurrency_shouldBeVisible())
						continue;

					long amount = skyPlatformManager_getStoredItemCount(salesItemTemplate.id);
					str_salesInfo_storedSalesCurrencies += PoMgr._po("SPF_ITEM_AMOUNT_ROW", "{0}: {1}",
						salesItemTemplate.name, amount) + "\n";
				}


				string str_salesInfo_storedSalesItems = "";
				// Builds the same kind of list for visible sales items, in their own sort order.
				foreach (var salesItemTemplate in ItemTemplateManager.getAllSalesItemTemplates().Values
									.OrderBy(it => it.salesItem_sortOrderASC))
				{
					if (!salesItemTemplate.salesItem_shouldBeVisible())
						continue;

					long amount = skyPlatformManager_getStoredItemCount(salesItemTemplate.id);
					str_salesInfo_storedSalesItems += PoMgr._po("SPF_ITEM_AMOUNT_ROW", "{0}: {1}",
						salesItemTemplate.name, amount) + "\n";
				}

				// The ship countdown is derived from the lockstep tick alone: ticksLeft runs from
				// 4500 down to 1, then wraps. Example: at tick 10,000, 10,000 % 4500 = 1000,
				// leaving 3500 ticks. That shows as 3500 / 60 = 58 seconds ("58s") with the bar
				// filled to about 0.78.
				ulong TICKS_PER_SHIP_CYCLE = 4500;

				ulong ticksLeft = TICKS_PER_SHIP_CYCLE - (GameRoot.LastProcessedLockstepTickId % TICKS_PER_SHIP_CYCLE);

				uiText_nextSalesShip_info.setText(PoMgr._po("SPF_TIME_UNTIL_SHIP",
					"Time left: {0}", FormatDuration((int)(ticksLeft / 60UL))));

				uiImage_nextSalesShip_fillRate.fillAmount = (float)ticksLeft / (float)TICKS_PER_SHIP_CYCLE;

				uiText_salesInfo_storedSalesCurrencies.setText(str_salesInfo_storedSalesCurrencies);
				uiText_salesInfo_storedSalesItems.setText(str_salesInfo_storedSalesItems);
			}

			// refresh sales charts
			if (this.skipChartUpdatesForFrameCount > 0)
			{
				// we skip the chart update if we just set the frame to Sales (because we need a layoutRebuild before the graph can throw the events to add the numbers)

				skipChartUpdatesForFrameCount--;

				if (skipChartUpdatesForFrameCount == 0)
				{
					// first time after the initial skipping: create the graphs
					this.forceRefreshSalesGraphs = true;
				}
			}
			else
			{
				// After the skip, charts are checked on every Sales-page frame. Without the force
				// flag, only items whose total changed are replotted.
				refreshSalesGraphs(this.forceRefreshSalesGraphs);
				this.forceRefreshSalesGraphs = false;
			}
		}


		// The timer advances every frame, whatever page is shown.
		timer_salesPageRefresh += Time.deltaTime;
	}


	/// <summary>
	/// Reads per-day stats for every sales currency and sales item, hidden ones included, so the
	/// cache stays current; hidden ones are cached but not plotted. Change detection compares only
	/// the total, so per-day values that change while the total stays equal are not replotted.
	/// </summary>
	private void refreshSalesGraphs(bool forceRefresh)
	{
		bool changesWereMade = false;

		foreach (var item in ItemTemplateManager.getAllSalesCurrencyTemplates().Values)
		{
			long total = 0;
			// Uses 30 days for currencies, matching setupCategoriesForDaysBackwards(30) in Awake.
			long[] array = new long[30];
			statManager_getPerDayData((ulong)item.id, ref total, array, (uint)array.Length);

			// A forced pass, an id not yet cached, or a changed total all lead to a replot. The
			// indexer relies on Awake having created a container for each template.
			if (forceRefresh || !this.dict_cache_totalProfit.TryGetValue(item.id, out long currentCacheValue) || currentCacheValue != total)
			{
				if (item.salesCurrency_shouldBeVisible())
					this.dict_profitGraphContainersByCurrencyTemplate[item].replotChart(array);

				dict_cache_totalProfit[item.id] = total;
				changesWereMade = true;
			}




		}


		foreach (var item in ItemTemplateManager.getAllSalesItemTemplates().Values)
		{
			long total = 0;
			// Uses 15 days for sales items, matching setupCategoriesForDaysBackwards(15) in Awake.
			long[] array = new long[15];
			statManager_getPerDayData((ulong)item.id, ref total, array, (uint)array.Length);

			if (forceRefresh || !this.dict_cache_totalSales.TryGetValue(item.id, out long currentCacheValue) || currentCacheValue != total)
			{
				if (item.salesItem_shouldBeVisible())
					this.dict_salesGraphContainersBySalesTemplate[item].replotChart(array);

				dict_cache_totalSales[item.id] = total;
				changesWereMade = true;
			}
		}



		// The stats text is rebuilt only when some total changed. By then every template id has a
		// cache entry, because each loop writes one for any uncached id, so the lookups below find
		// them.
		if (changesWereMade)
		{
			// stats
			string str_stats = "";
			bool isFirst = true;
			foreach (var item in ItemTemplateManager.getAllSalesCurrencyTemplates().Values
						.OrderBy(it => it.salesCurrency_sortOrderASC))
			{
				if (item.salesCurrency_shouldBeVisible())
					str_stats = ExtensionMethods.appendLine(str_stats, PoMgr._po("SPF_STATS_TOTAL_PROFIT", "Total Profit ({0}): {1}",
						item.name, dict_cache_totalProfit[item.id]), ref isFirst);
			}

			foreach (var item in ItemTemplateManager.getAllSalesItemTemplates().Values
					.OrderBy(it => it.salesItem_sortOrderASC))
			{
				if (item.salesItem_shouldBeVisible())
					str_stats = ExtensionMethods.appendLine(str_stats, PoMgr._po("SPF_STATS_TOTAL_SALES", "Total Sales ({0}): {1}",
						item.name, dict_cache_totalSales[item.id]), ref isFirst);
			}

			uiText_salesInfo_stats.setText(str_stats);
		}
	}


	/// <summary>
	/// Lists each cost item as delivered/required, for example 40 delivered of 100 gives "40/100"
	/// followed by the item name. A null template clears the text.
	/// </summary>
	private void refreshDeliveredUpgradeItems(SkyPlatformUpgradeTemplate upgradeTemplate)
	{
		if (upgradeTemplate == null)
		{
			uiText_currentUpgrade_description.setText("");
			return;
		}

		bool isFirst = true;
		string str_description =
			("<font-weight=600>" + PoMgr._po("SPF_DELIVERY_PROGRESS", "Delivery Progress:") + "</font-weight>\n");


		foreach (var costData in upgradeTemplate.cost_array)
		{
			uint amountDelivered = skyPlatformManager_getDeliveredItemsForUpgrade(upgradeTemplate.id, costData.itemTemplate.id);

			// Adds a newline before every row except the first, since the header already ends with
			// one.
			if (isFirst)
				isFirst = false;
			else
				str_description += "\n";

			str_description += PoMgr._po("SPF_DELIVERY_ROW", 
				"{0}/{1} {2}", amountDelivered, costData.amount, costData.itemTemplate.name);
		}

		uiText_currentUpgrade_description.setText(str_description);
	}


	//
	// REFRESH
	//


	private void refreshContainerBasedOnRadioTowerConnection()
	{
		// Only an operational radio tower shows the frame's content; otherwise the not-available
		// view replaces it.
		if (BuildingManager.buildingManager_hasAnyOperationalRadioTower() == IOBool.iotrue)
		{
			container_radioTowerAvailable.SetActive(true);
			container_radioTowerNotAvailable.SetActive(false);
		}
		else
		{
			container_radioTowerAvailable.SetActive(false);
			container_radioTowerNotAvailable.SetActive(true);
		}
	}


	private void refreshSalesPlatformUnlock()
	{
		// Header buttons and spacer follow the flag together.
		container_headerButtons.SetActive(salesHasBeenUnlocked);
		spacer_headerButtons.SetActive(salesHasBeenUnlocked);
	}



	//
	// UI EVENT CALLBACKS
	//


	public static void onUpgradeClickCB(SkyPlatformUpgradeTemplate sput)
	{
		// Ignored while the frame is closed or not yet created.
		if (singleton == null || !singleton.gameObject.activeSelf)
			return;

		singleton.setSelectedUpgradeTemplate(sput);
	}


	/// <summary>
	/// Reasons a selected upgrade cannot be started. setSelectedUpgradeTemplate keeps only the last
	/// reason set, so later checks override earlier ones.
	/// </summary>
	private enum UpgradeStartErrorCode
	{
		CanBeStarted,
		UpgradeRequirementsNotMet,
		MissingPower,
		AlreadyActive,
		AlreadyComplete
	}


	/// <summary>
	/// Rebuilds the detail panel for sput from fresh native info, and is where the start button's
	/// state and label are decided. It is re-run when power, drones, the current upgrade or
	/// research change.
	/// </summary>
	private void setSelectedUpgradeTemplate(SkyPlatformUpgradeTemplate sput)
	{
		lastSelectedUpgradeTemplate = sput;

		ulong currentUpgrade = 0;
		uint finishedUpgradeCounter = 0;
		int availablePower = 0;
		int amountConstructionDrones = 0;
		int storageLevel = 0;
		float constructionProgress = 0;
		
		skyPlatformManager_getSkyPlatformInfoData(
			ref currentUpgrade, ref finishedUpgradeCounter, ref availablePower,
			ref amountConstructionDrones, ref storageLevel, ref constructionProgress);


		//
		// something is selected
		//

		UpgradeStartErrorCode canBeStarted = UpgradeStartErrorCode.CanBeStarted;

		// With no selection, all detail text is cleared, the button and highlights are removed,
		// and the placeholder is shown.
		if (sput == null)
		{
			uiText_selectedUpgrade_header.setText("");
			uiText_selectedUpgrade_description.setText("");
			uiButton_selectedUpgrade_startUpgrade.gameObject.SetActive(false);
			_highlightSelectedUpgrade(null);

			//hide
			singleton.container_upgradeSelected.gameObject.SetActive(false);
			singleton.container_noUpgradeSelected.gameObject.SetActive(true);

			return;
		}

		int outputIrrelevant = 0;
		// For endless upgrades the header shows the next build number: two completions give "(3)".
		bool isCompleted = SkyPlatformFrame.skyPlatformManager_isUpgradeCompleted(sput.id, ref outputIrrelevant) == IOBool.iotrue;

		if (sput.isEndless)
			uiText_selectedUpgrade_header.setText(PoMgr._po("SPF_SPUT_HEADER_ENDLESS", "{0} ({1})", sput.name, (outputIrrelevant + 1)));
		else
			uiText_selectedUpgrade_header.setText(sput.name);

		// DESCRIPTION
		string str_description = sput.description;
		if (sput.isEndless)
		{
			str_description += " <i>" + PoMgr._po("SPF_ENDLESS_INFO", "This upgrade can be built indefinitely.") + "</i>";
		}


		// The extra power line appears only when the flag is set and the increase is positive; it
		// uses the same 10,000,000 watt conversion as Update.
		if (sput.flags.HasFlagNonAlloc(SkyPlatformUpgradeTemplate.SkyPlatformUpgradeTemplateFlags.POWER_INCREASE) &&
			sput.powerIncrease_mw > 0)
		{
			long powerInWatt = sput.powerIncrease_mw * 10000L * 1000L;
			str_description += "\n\n<b>" + PoMgr._po("SPF_UPGRADE_INFO_PWR_ADD", "Additional Power: <color=green>{0}</color>", powerInWatt.toKiloWatt()) + "</b>";
		}

		if (sput.flags.HasFlagNonAlloc(SkyPlatformUpgradeTemplate.SkyPlatformUpgradeTemplateFlags.CONSTRUCTION_DRONE_INCREASE) &&
			sput.constructionDroneIncrease > 0)
		{
			str_description += "\n\n<b>" + PoMgr._po("SPF_UPGRADE_INFO_CDRONES_ADD", "Additional Construction Drones: <color=green>{0}</color>", sput.constructionDroneIncrease) + "</b>";
		}

		str_description += "\n\n<b>" + PoMgr._po("SPF_UPGRADE_COSTS", "Costs:") + "</b>";

		foreach (SkyPlatformUpgradeTemplate.UpgradeCostData costData in sput.cost_array)
		{
			str_description += "\n" + PoMgr._po("SPF_UPGRADE_COSTS_ROW", "{0} x {1}", costData.amount, costData.itemTemplate.name);
		}



		// Compares raw units before conversion: available 2 against a requirement of 3 turns the
		// line red and sets MissingPower.
		if (sput.powerRequirement_mw > 0)
		{
			string powerTextColor = "green";
			if (availablePower < sput.powerRequirement_mw)
			{
				canBeStarted = UpgradeStartErrorCode.MissingPower;
				powerTextColor = "red";
			}

			long powerInWatt = sput.powerRequirement_mw * 10000L * 1000L;
			str_description += "\n\n<b>" + PoMgr._po("SPF_UPGRADE_INFO_PWR_COST", "Power Requirements: <color={1}>{0}</color>", powerInWatt.toKiloWatt(), powerTextColor) + "</b>";
		}

		// platform requirements
		{
			bool anyExist = false;
			string str_platformRequirements = "\n\n<b>" + PoMgr._po("SPF_UPGRADE_INFO_REQ", "Station Requirements:") + "</b>";

			// Any unfinished station prerequisite turns its row red and sets
			// UpgradeRequirementsNotMet, replacing a MissingPower result set above.
			foreach (SkyPlatformUpgradeTemplate req in sput.requirements)
			{
				anyExist = true;

				int outputIrrelevant2 = 0;
				bool isCompleted2 = SkyPlatformFrame.skyPlatformManager_isUpgradeCompleted(req.id, ref outputIrrelevant2) == IOBool.iotrue;

				string textColor = "green";
				if (!isCompleted2)
				{
					canBeStarted = UpgradeStartErrorCode.UpgradeRequirementsNotMet;
					textColor = "red";
				}

				// color -> red and green
				str_platformRequirements += "\n<color=" + textColor + ">" + req.name + "</color>";
			}

			if (anyExist)
				str_description += str_platformRequirements;
		}


		// research requirements
		{
			bool anyExist = false;
			string str_researchRequirements = "\n\n<b>" + PoMgr._po("SPF_UPGRADE_INFO_RES_REQ", "Research Requirements:") + "</b>";

			// Research prerequisites follow the same red/green rule and error code; the section is
			// only added when at least one exists.
			foreach (ResearchTemplate req in sput.research_requirements)
			{
				anyExist = true;

				bool isCompleted2 = req.isResearched(-1);

				string textColor = "green";
				if (!isCompleted2)
				{
					canBeStarted = UpgradeStartErrorCode.UpgradeRequirementsNotMet;
					textColor = "red";
				}

				// color -> red and green
				str_researchRequirements += "\n<color=" + textColor + ">" + req.name + "</color>";
			}

			if (anyExist)
				str_description += str_researchRequirements;
		}


		// Example: costs totalling 10 items with 2 drones give 300 seconds, shown as "5m 0s".
		if (amountConstructionDrones > 0)
		{
			int seconds = getConstructionTimeInSeconds(sput, amountConstructionDrones);
			str_description += "\n\n" + PoMgr._po("SPF_UPGRADE_INFO_TIME", "<b>Expected time: {0}</b> (based on construction drones, doesn't include delivery times)", FormatDuration(seconds));
		}

		uiText_selectedUpgrade_description.setText(str_description);





		//
		// START BUTTON
		//
		if (currentUpgrade == sput.id)
			canBeStarted = UpgradeStartErrorCode.AlreadyActive;

		// These two checks run last, so they win: an active upgrade shows "Already active" and a
		// completed non-endless one shows "Completed", whatever power or prerequisites say. An
		// endless upgrade stays startable after completion.
		if (isCompleted && !sput.isEndless)
			canBeStarted = UpgradeStartErrorCode.AlreadyComplete;





		bool b_interactable = canBeStarted == UpgradeStartErrorCode.CanBeStarted;
		string str_buttonText = "";
		switch (canBeStarted)
		{
			case UpgradeStartErrorCode.CanBeStarted:
				// When another upgrade is active, starting is labelled as pausing it.
				if (currentUpgrade == 0)
					str_buttonText = PoMgr._po("SPF_BTN_UPGRADE_START_OK", "Start");
				else
					str_buttonText = PoMgr._po("SPF_BTN_UPGRADE_START_OK_PAUSE_CURRENT", "Start (Pause current)");

				break;

			case UpgradeStartErrorCode.MissingPower:
				str_buttonText = PoMgr._po("SPF_BTN_UPGRADE_START_MISSING_PWR", "Not enough power");
				break;

			case UpgradeStartErrorCode.UpgradeRequirementsNotMet:
				str_buttonText = PoMgr._po("SPF_BTN_UPGRADE_START_MISSING_UPG", "Missing prerequisites");
				break;

			case UpgradeStartErrorCode.AlreadyActive:
				str_buttonText = PoMgr._po("SPF_BTN_UPGRADE_START_ACTIVE", "Already active");
				break;

			case UpgradeStartErrorCode.AlreadyComplete:
				str_buttonText = PoMgr._po("SPF_BTN_UPGRADE_START_COMPLETE", "Completed");
				break;
		}

		uiButton_selectedUpgrade_startUpgrade.gameObject.SetActive(true);
		uiButton_selectedUpgrade_startUpgrade.button.interactable = b_interactable;
		uiText_btn_selectedUpgrade_startUpgrade.setText(str_buttonText);

		//show
		singleton.container_upgradeSelected.gameObject.SetActive(true);
		singleton.container_noUpgradeSelected.gameObject.SetActive(false);

		_highlightSelectedUpgrade(sput);
	}


	/// <summary>
	/// Trace: costs of 4 and 6 items sum to 10 × 60,000,000 = 600,000,000. With 2 drones that is
	/// 300,000,000 by integer division. Then 300,000,000 / 999,960 ≈ 300.01, which rounds to 300
	/// seconds.
	/// </summary>
	private int getConstructionTimeInSeconds(SkyPlatformUpgradeTemplate sput, int amountConstructionDrones)
	{
		// CONSTRUCTION_WORK_REQUIRED_PER_ITEM_FPM == 60_000_000L

		long amountItemsAccumulated = 0;

		foreach (SkyPlatformUpgradeTemplate.UpgradeCostData costData in sput.cost_array)
		{
			amountItemsAccumulated += costData.amount * CONSTRUCTION_WORK_REQUIRED_PER_ITEM_FPM;
		}

		// amountConstructionDrones must be above zero; the caller leaves the expected time out
		// while the platform has no construction drones.
		long amountTicks = amountItemsAccumulated / (long)amountConstructionDrones;


		// slightly less than one second of work, so that small rounding leftovers don't add a whole second to the display
		long oneTick = 999_960L;

		return Mathf.RoundToInt((float)amountTicks / (float)oneTick);
	}



	/// <summary>
	/// Marks only the widget whose upgrade id equals sput's; null clears every mark.
	/// </summary>
	private void _highlightSelectedUpgrade(SkyPlatformUpgradeTemplate sput)
	{
		foreach (var uiCategoryScript in this.dict_categoryContainers.Values)
		{
			foreach (var uiUpgradeScript in uiCategoryScript.dict_upgrades.Values)
			{
				uiUpgradeScript.setSelectedState(
					(sput != null) &&
					(uiUpgradeScript.relatedSput.id == sput.id));
			}
		}
	}


	/// <summary>
	/// Research affects the red/green research rows and the start button, so the current selection
	/// is rebuilt. Nothing happens while the frame is closed.
	/// </summary>
	public static void onResearchComplete()
	{
		if (singleton == null || !singleton.gameObject.activeSelf)
			return;

		if (singleton.lastSelectedUpgradeTemplate != null)
			singleton.setSelectedUpgradeTemplate(singleton.lastSelectedUpgradeTemplate);
	}


	/// <summary>
	/// Shows each graph container only while its template's visibility check passes. The flag lets
	/// showFrame run this while the frame is still inactive; calls from elsewhere are ignored while
	/// it is closed.
	/// </summary>
	public static void refreshGraphVisibilityBasedOnResearchUnlocks(bool calledFromShowFrame)
	{
		if (singleton == null || (!singleton.gameObject.activeSelf && !calledFromShowFrame))
			return;

		foreach (var kvp in singleton.dict_profitGraphContainersByCurrencyTemplate)
		{
			kvp.Value.gameObject.SetActive(kvp.Key.salesCurrency_shouldBeVisible());
		}
		
		foreach (var kvp in singleton.dict_salesGraphContainersBySalesTemplate)
		{
			kvp.Value.gameObject.SetActive(kvp.Key.salesItem_shouldBeVisible());
		}

	}


	/// <summary>
	/// Asks every upgrade widget to re-read its completed state. showFrame uses this on opening,
	/// while Update does the same when the counter changes.
	/// </summary>
	private void refreshAllUpgradeCompletionStates()
	{
		foreach (var uiCategoryScript in this.dict_categoryContainers.Values)
		{
			foreach (var uiUpgradeScript in uiCategoryScript.dict_upgrades.Values)
			{
				uiUpgradeScript.refreshCompletedState();
			}
		}
	}


	/// <summary>
	/// Tab buttons only switch the visible page. Switching to Sales starts the chart skip handled
	/// in Update.
	/// </summary>
	public void onClick_frameMode_upgrades()
	{
		setFrameMode(FrameMode.Upgrades);
	}


	public void onClick_frameMode_sales()
	{
		setFrameMode(FrameMode.Sales);
	}


	public void onClick_frameMode_viz()
	{
		setFrameMode(FrameMode.Viz);
	}


	/// <summary>
	/// Queues a lockstep event with the selected upgrade's id. Nothing changes locally; the result
	/// shows up through later Update polls.
	/// </summary>
	public void onClick_startSelectedUpgrade()
	{
		if (lastSelectedUpgradeTemplate == null)
			return;

		GameRoot.addLockstepEvent(new SkyPlatformStartUpgradeEvent(GameRoot.getClientUsernameHash(), lastSelectedUpgradeTemplate.id));
	}


	public void onClick_stopUpgrade()
	{
		// Stopping sends the same event type with id 0, the value Update treats as no current
		// upgrade.
		GameRoot.addLockstepEvent(new SkyPlatformStartUpgradeEvent(GameRoot.getClientUsernameHash(), 0));
	}


	public void onClick_closeFrame()
	{
		hideFrame();
	}


	/// <summary>
	/// Overrides the base frame's close hook, closing the frame exactly as the close button does.
	/// </summary>
	public override void iec_triggerFrameClose()
	{
		hideFrame();
	}


	//
	// STATICS
	//


	public static string FormatDuration(int totalSeconds)
	{
		// Uses the Hours, Minutes and Seconds components of the TimeSpan; Hours is the part within
		// a day, so a whole-day part is not shown. Minutes appear when non-zero or when hours are
		// shown; seconds always appear. Examples: 3725 gives "1h 2m 5s", 3600 gives "1h 0m 0s", 65
		// gives "1m 5s", and 5 gives "5s".
		TimeSpan timeSpan = TimeSpan.FromSeconds(totalSeconds);

		string result = "";
		bool isAnyBigger = false;

		if (timeSpan.Hours > 0)
		{
			result += PoMgr._po("SPF_TIME_FORMAT_H", "{0}h", timeSpan.Hours) + " ";
			isAnyBigger = true;
		}

		if ((timeSpan.Minutes > 0) || isAnyBigger)
			result += PoMgr._po("SPF_TIME_FORMAT_M", "{0}m", timeSpan.Minutes) + " ";

		result += PoMgr._po("SPF_TIME_FORMAT_S", "{0}s", timeSpan.Seconds);

		return result;
	}


	/// <summary>
	/// Pages of the frame. The value is cast to int for _cache_lastFrameMode, whose starting value
	/// of -1 matches none of them.
	/// </summary>
	private enum FrameMode
	{
		Upgrades,
		Sales,
		Viz
	}
}
