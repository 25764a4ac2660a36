/*
 * Shows a zoomable, scrollable map made of a grid of pooled tile objects centred on a focus point,
 * plus markers for waypoints and other characters, and a right-click menu to create, edit or
 * remove waypoints. Init builds the single instance: it sizes the frame from the UI preset,
 * uploads colour lookup buffers that every tile shares, creates the tile pool and adds a toggle
 * widget for each map layer. Each Update resolves the pointer to a chunk and block, applies the
 * zoom, lays out the tiles and markers around the focus, and refreshes one tile through every
 * layer. Most static members reach the instance through the singleton field, so Init must run
 * before they are called.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Unity.Collections.LowLevel.Unsafe;
using RENMETIX;
using C3.Profiling;

public class MapFrame : UIFrame
{
    /// <summary>
    /// Tile layout, chunk offsets and the shader parameter all step by this constant, so
    /// MAP_TILE_SIZE_PX has to change with it to keep 32 pixels per chunk at zoom 1.
    /// </summary>
    public const int CHUNKS_PER_MAP_TILE = 11; // 352/32 = 11 chunks
    public const int MAP_TILE_SIZE_PX = 352; // 32*11

    /// <summary>
    /// Set by Init and cleared in OnDestroy; the static methods below dereference it without a null
    /// check.
    /// </summary>
    private static MapFrame singleton;

    #region unity inspector connections
    public RectTransform container_map_rectTransform;
    public GameObject container_mapTiles;
    public RectTransform rectTransform_playerIcon;
    public MapScrollManager mapScrollManager;
    public GameObject mapMarkerContainer;
    public GameObject container_oreTypes;
    public UIText uiText_noScannerUnlocked;
    public UIToggle uiToggle_displayWaypoints;
    public WaypointFrameManager waypointFrameManager;
    public Image waypointsFrameButtonFrame;
    public GameObject showPlayersOnHudContainer;
    public GameObject button_whereOre;
    #endregion

    // shader param IDs
    private int MAP_TILE_UNSCANNED_TILE_COLOR_ID = Shader.PropertyToID("_MapTile_UnscannedTileColor");
    /// <summary>
    /// Property IDs are resolved once per instance, and Update pushes the tuning values to these
    /// global shader properties on every frame.
    /// </summary>
    private int MAP_TILE_UKNOWN_RESOURCES_TILE_COLOR_ID = Shader.PropertyToID("_MapTile_UnknownResourcesTileColor");
    private int MAP_TILE_GRID_COLOR_ID = Shader.PropertyToID("_MapTile_GridColor");
    private int MAP_TILE_GRID_COLOR_IN_FOG_OF_WAR_ID = Shader.PropertyToID("_MapTile_GridColor_InFogOfWar");
    private int MAP_TILE_GRID_COLOR_SCAN_OUTLINE_ID = Shader.PropertyToID("_MapTile_GridColor_ScanOutline");
    private int MAP_TILE_GRID_COLOR_UNKNOWN_RESOURCES_ID = Shader.PropertyToID("_MapTile_GridColor_UnknownResources");
    private int MAP_TILE_GRID_WIDTH_ID = Shader.PropertyToID("_MapTile_GridWidth");
    private int MAP_TILE_LARGE_GRID_WIDTH_ID = Shader.PropertyToID("_MapTile_LargeGridWidth");
    private int MAP_TILE_CHUNKS_PER_MAP_TILE_ID = Shader.PropertyToID("_MapTile_ChunksPerMapTile");

    // local fields
    private GraphicRaycaster graphicRaycaster;
    private CanvasScaler canvasScaler;
    private MapTileTuning mapTileTuning;

    /// <summary>
    /// Row-major grid of pooled tiles: the tile at column x and row y sits at index x + y *
    /// currentArraySizeX.
    /// </summary>
    private MapTile[] mapTileArray;
    private int currentArraySizeX;
    private int currentArraySizeY;

    /// <summary>
    /// Round-robin cursor, so that Update redraws only one tile per frame.
    /// </summary>
    private int nextTileToRefresh;

    /// <summary>
    /// These defaults are replaced in Init by the UI preset's map size before the tile grid is
    /// sized.
    /// </summary>
    private int frameSize_x = 800;
    private int frameSize_y = 600;

    // settable focus points
    private enum eFocusMode { PLAYER, POINT, DRAG }
    /// <summary>
    /// PLAYER follows the client character, POINT uses externalMapFocus, and DRAG keeps whatever
    /// dragFocusSetDelta left in mapFocus; hideFrame resets the mode to PLAYER.
    /// </summary>
    private eFocusMode focusMode;
    /// <summary>
    /// Holds world x in .x and world z in .y, in world units where one chunk is 32 units.
    /// </summary>
    private Vector2 mapFocus = new Vector2(0, 0);
    private Vector2 externalMapFocus = new Vector2(0, 0);

    /// <summary>
    /// Kept in 1..4 by Update; one chunk spans 32 * zoom canvas pixels, and tile positions and
    /// marker offsets are multiplied by this value.
    /// </summary>
    private int currentZoomMultiplier = 1;

    // lookup tables
    private ComputeBuffer buildingColorLookupTableBuffer;
    private ComputeBuffer terrainColorLookupTableBuffer;
    private ComputeBuffer liquidColorLookupTableBuffer;

    // map widget markers
    private List<MapMarker> list_mapMarkers = new List<MapMarker>();

    // map layer add ons
    private Dictionary<HashId, MapLayer> mapLayers;
    /// <summary>
    /// One toggle widget per layer id, used by toggleLayer to sync the checkbox state.
    /// </summary>
    private Dictionary<HashId, MapLayerWidget> mapLayerWidgets = new Dictionary<HashId, MapLayerWidget>();

    private class Markers
    {
        public static readonly ProfilerMarker onRefreshTile = new ProfilerMarker("onRefreshTile");
        public static readonly ProfilerMarker setZoomMultiplier = new ProfilerMarker("setZoomMultiplier");
    }

    #region init
    public static MapFrame getInstance()
    {
        return singleton;
    }

    [SerializeField] private MapLayerWidget mapLayerWidgetPrefab;

    public static void Init(Dictionary<HashId, MapLayer> mapLayers)
    {
        Canvas mapCanvas = GameRoot.getMapCanvas();
        singleton = UnityEngine.Object.Instantiate(ResourceDB.ui_mapFrame, mapCanvas.transform).GetComponent<MapFrame>();

        singleton.graphicRaycaster = mapCanvas.GetComponent<GraphicRaycaster>();
        singleton.canvasScaler = mapCanvas.GetComponent<CanvasScaler>();
        singleton.mapLayers = mapLayers;

        // As the first sibling under the map canvas, the frame is drawn before, and so beneath,
        // the canvas's other children.
        singleton.transform.SetAsFirstSibling();

        // Activating and then deactivating the manager lets its object go through Unity's first
        // activation while leaving it hidden.
        singleton.waypointFrameManager.gameObject.SetActive(true);
        singleton.waypointFrameManager.gameObject.SetActive(false);

        UIPresetTemplate uiPreset = GlobalStateManager.getUIPreset();
        singleton.frameSize_x = uiPreset.mapSizePx_x;
        singleton.frameSize_y = uiPreset.mapSizePx_y;
        singleton.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(singleton.frameSize_x, singleton.frameSize_y);

        singleton.showPlayersOnHudContainer.SetActive(GameRoot.IsMultiplayerEnabled);

        // Must come before validateTileArraySize, because newly created tiles receive these
        // buffers and the mapLayers set just above in their init call.
        singleton.createLookupTables();

        singleton.validateTileArraySize();

        // While the object is inactive Update does not run, so layout and raycasting start only
        // after showFrame.
        singleton.gameObject.SetActive(false);

        // Update reads this asset every frame for the shader colours and grid widths.
        singleton.mapTileTuning = Resources.Load<MapTileTuning>("MapTileTuning");

        MapLayerSystem system = GameRoot.World.Systems.Get<MapLayerSystem>();
        foreach (KeyValuePair<HashId, MapLayer> keyVal in mapLayers)
        {
            MapLayer mapLayer = keyVal.Value;

            // Each widget is cloned from the prefab into the prefab's own parent; the prefab
            // itself is hidden after the loop so only the clones show.
            MapLayerWidget mapLayerWidget = GameObject.Instantiate(singleton.mapLayerWidgetPrefab, singleton.mapLayerWidgetPrefab.transform.parent);
            mapLayerWidget.text.text = mapLayer.name;

            singleton.mapLayerWidgets[mapLayer.id] = mapLayerWidget;

            // The foreach variables are fresh per iteration, so each listener toggles its own
            // layer and writes the change through MapLayerSystem.
            mapLayerWidget.toggle.onValueChanged.AddListener(delegate (bool evt)
            {
                toggleLayer(mapLayer.id, mapLayerWidget.toggle.isOn, true);
            });
        }

        singleton.mapLayerWidgetPrefab.gameObject.SetActive(false);

        singleton.button_whereOre.SetActive(false);
    }

    /// <summary>
    /// The dictionary indexers throw KeyNotFoundException for an id that Init did not register;
    /// pass serializeLayerToggle false to skip persisting the change.
    /// </summary>
    public static void toggleLayer(HashId layerId, bool isEnabled, bool serializeLayerToggle)
    {
        MapLayer layer = singleton.mapLayers[layerId];
        if (isEnabled)
        {
            layer.OnEnable();
        }
        else
        {
            layer.OnDisable();
        }

        // Setting the checkbox without notification keeps the listener added in Init from calling
        // back into this method.
        singleton.mapLayerWidgets[layerId].toggle.SetIsOnWithoutNotify(isEnabled);

        if (serializeLayerToggle)
        {
            MapLayerSystem mapLayerSystem = GameRoot.World.Systems.Get<MapLayerSystem>();
            mapLayerSystem.serializeLayerToggle(layerId, isEnabled);
        }
    }
    #endregion
    
    /// <summary>
    /// Sizes the grid to cover the frame plus margin. For an 800x600 frame: 800/352 + 3 = 5 and
    /// 600/352 + 3 = 4, raised to 5, giving 25 tiles. Odd sizes give a centre tile, which Update
    /// aligns on the focus chunk. Nothing happens when the size has not changed.
    /// </summary>
    private void validateTileArraySize()
    {
        int size_x = frameSize_x / MAP_TILE_SIZE_PX + 3;
        int size_y = frameSize_y / MAP_TILE_SIZE_PX + 3;
        // keep the array sizes as odd numbers
        if (size_x % 2 == 0) size_x++;
        if (size_y % 2 == 0) size_y++;

        // Acts as a pool: every existing tile goes in, missing tiles are added, the grid takes
        // from the end, and whatever remains is destroyed.
        List<MapTile> stillNeededTiles = new List<MapTile>();
        if (size_x != currentArraySizeX || size_y != currentArraySizeY)
        {
            if (mapTileArray != null)
            {
                // reassemble array
                foreach (MapTile mtile in mapTileArray)
                {
                    stillNeededTiles.Add(mtile);
                }
            }

            mapTileArray = new MapTile[size_x * size_y];
            currentArraySizeX = size_x;
            currentArraySizeY = size_y;

            // Growing from 5x5 to 7x5 creates 35 - 25 = 10 new tiles; shrinking creates none.
            if (stillNeededTiles.Count < size_x * size_y)
            {
                int x = size_x * size_y - stillNeededTiles.Count;
                for (int i = 0; i < x; i++)
                {
                    MapTile newMapTile = UnityEngine.Object.Instantiate(ResourceDB.ui_mapTile, container_mapTiles.transform).GetComponent<MapTile>();
                    newMapTile.init(MAP_TILE_SIZE_PX, CHUNKS_PER_MAP_TILE, buildingColorLookupTableBuffer, terrainColorLookupTableBuffer, liquidColorLookupTableBuffer, mapLayers);
                    stillNeededTiles.Add(newMapTile);
                }
            }

            // Tiles are taken from the end in whatever order the pool holds them; Update reassigns
            // positions and chunks to every slot anyway.
            for (int i = 0; i < mapTileArray.Length; i++)
            {
                mapTileArray[i] = stillNeededTiles[stillNeededTiles.Count - 1];
                stillNeededTiles.RemoveAt(stillNeededTiles.Count - 1);
                mapTileArray[i].gameObject.SetActive(true);
            }

            // destroy any unneeded tiles
            foreach (MapTile mtile in stillNeededTiles)
            {
                foreach(MapLayer mapLayer in mapLayers.Values)
                {
                    mapLayer.onHideTile(mtile); // must be called before destroy
                }
                UnityEngine.Object.Destroy(mtile.gameObject);
            }
        }
    }

    void Update()
    {
        // raycasting
        RenderCharacter clientRenderCharacter = GameRoot.getClientRenderCharacter();
        // Without a client character, the frame skips raycasting and also zoom, layout and tile
        // refresh.
        if (clientRenderCharacter == null) return;
        // Only the x scale is read, and it converts screen positions to canvas pixels on both
        // axes.
        float canvasScale_x = canvasScaler.transform.localScale.x;

        PointerEventData pointerEventData = new PointerEventData(EventSystem.current);
        pointerEventData.position = CursorManager.mousePosition;
        List<RaycastResult> raycastResults = new List<RaycastResult>();
        graphicRaycaster.Raycast(pointerEventData, raycastResults);
        foreach (RaycastResult result in raycastResults)
        {
            // Results come in hit order, so a blocker above the map stops any tile beneath it from
            // taking input.
            if (result.gameObject.CompareTag("UI_MAP_TILE_BLOCKER")) break;

            if (result.isValid && result.gameObject.tag == "UI_MAP_TILE")
            {
                MapTile mapTile = result.gameObject.GetComponent<MapTile>();
                RectTransform paresRectTransform = result.gameObject.GetComponent<RectTransform>();

                // The tile position divided by the canvas scale gives its centre in canvas pixels;
                // subtracting half its size gives the corner with the smallest x and y.
                Vector2 mapTile_topLeftInPx = paresRectTransform.position / canvasScale_x;
                mapTile_topLeftInPx.x -= paresRectTransform.sizeDelta.x / 2;
                mapTile_topLeftInPx.y -= paresRectTransform.sizeDelta.y / 2;

                // After the negation below, this becomes the pointer offset from that corner,
                // positive inside the tile.
                Vector2 distToTopLeftInPx = mapTile_topLeftInPx - result.screenPosition / canvasScale_x;
                distToTopLeftInPx.x *= -1;
                distToTopLeftInPx.y *= -1;

                int baseChunk_x = mapTile.lastChunkX;
                int baseChunk_z = mapTile.lastChunkZ;

                int distToTopLeftInPx_x = (int)distToTopLeftInPx.x;
                int distToTopLeftInPx_z = (int)distToTopLeftInPx.y;
                // Integer division by 32 * zoom gives whole chunks. At zoom 2 an offset of 100 px
                // gives 100 / 64 = 1 chunk past the tile's base chunk.
                int chunkCoord_x = baseChunk_x + distToTopLeftInPx_x / (32 * currentZoomMultiplier);
                int chunkCoord_z = baseChunk_z + distToTopLeftInPx_z / (32 * currentZoomMultiplier);

                int deltaChunks_x = chunkCoord_x - baseChunk_x;
                int deltaChunks_z = chunkCoord_z - baseChunk_z;

                // The block inside the chunk: at zoom 2 and 100 px, 100 / 2 - 1 * 32 = 18.
                int remainderPx_x = distToTopLeftInPx_x / currentZoomMultiplier - deltaChunks_x * 32;
                int remainderPx_z = distToTopLeftInPx_z / currentZoomMultiplier - deltaChunks_z * 32;

                // take the highest 
                ulong cIdx = ChunkManager.calculateChunkIdx(chunkCoord_x, chunkCoord_z);
                byte top = 0;
                int y = 255;
                for (; y >= 0; y--)
                {
                    top = ChunkManager.chunks_getTerrainData(cIdx, Chunk.getTerrainArrayIdx((uint)remainderPx_x, (uint)y, (uint)remainderPx_z));
                    if (top != 0) break;
                }

                // Acts only on the alternate action release, and only while the waypoint edit
                // window is closed.
                if (!WaypointFrameManager.isModificationWindowOpen() && GlobalStateManager.getUIAlternateActionUp())
                {
                    MapMarker mapMarker = null;
					UIRaycastTooltip uIRaycastTooltip = UIRaycastTooltipManager.getCurrentRaycastTooltip();
                    if (uIRaycastTooltip)
                    {
                        mapMarker = uIRaycastTooltip.GetComponent<MapMarker>();
                    }

                    // A marker under the cursor takes precedence: its relatedId is boxed as the
                    // menu item data and cast back to ulong in the edit and remove callbacks.
                    if (mapMarker)
                    {
                        RightClickContextMenu.Clear();
                        RightClickContextMenu.AddItem(PoMgr._po("MAP_EDIT_WAYPOINT", "Edit Waypoint"), EditWaypointCallback, mapMarker.relatedId);
                        RightClickContextMenu.AddItem(PoMgr._po("MAP_REMOVE_WAYPOINT", "Remove Waypoint"), RemoveWaypointCallback, mapMarker.relatedId);
                        RightClickContextMenu.PresentContextMenu(gameObject);
                    }
                    else if (top > 0)
                    {
                        // Places the new waypoint one block above the topmost terrain block found.
                        float y_offset = 1.0f;

                        float terrainHeightPx = y + y_offset;

                        // Converts to world units, 32 per chunk. With baseChunk 10, an offset of
                        // 100 px and zoom 2: (10 + 100 / 64) * 32 = 370. The y value works out to
                        // y + 1.
                        Vector3 newWaypointPosInPx = new Vector3(
                            baseChunk_x + (float)distToTopLeftInPx.x / (32 * currentZoomMultiplier),
                            terrainHeightPx / 32f,
                            baseChunk_z + (float)distToTopLeftInPx.y / (32 * currentZoomMultiplier)) * 32;
                        Vector3Int pos = new Vector3Int(Mathf.RoundToInt(newWaypointPosInPx.x), Mathf.RoundToInt(newWaypointPosInPx.y), Mathf.RoundToInt(newWaypointPosInPx.z)); 

                        RightClickContextMenu.Clear();
                        RightClickContextMenu.AddItem(PoMgr._po("MAP_CREATE_WAYPOINT", "Create Waypoint"), AddWaypointCallback, pos);

                        RightClickContextMenu.PresentContextMenu(gameObject);
                    }
                }
            }
        }
        raycastResults.Clear();
        
        // zoom
        if (Input.mouseScrollDelta.y > 0) currentZoomMultiplier = Mathf.Min(currentZoomMultiplier + 1, 4);
        else if (Input.mouseScrollDelta.y < 0) currentZoomMultiplier = Mathf.Max(currentZoomMultiplier - 1, 1);


        // variables reused throughout Update
        Vector2 v2;

        // set focus
        switch(focusMode)
        {
            // DRAG has no case here, so mapFocus keeps the value moved by dragFocusSetDelta.
            case eFocusMode.PLAYER:
                mapFocus = new Vector2(clientRenderCharacter.transform.position.x, clientRenderCharacter.transform.position.z);
                break;
            case eFocusMode.POINT:
                mapFocus = externalMapFocus;
                break;
        }
        // Runs every frame, but only rebuilds the pool when the computed grid size differs from
        // the current one.
        validateTileArraySize();

        // mapFocus.y carries world z, so the second chunk coordinate is along z.
        ChunkManager.getChunkCoordsFromWorldCoords(Mathf.RoundToInt(mapFocus.x), Mathf.RoundToInt(mapFocus.y), out int focusChunk_x, out int focusChunk_y);
        int topLeaf_x = focusChunk_x;
        int topLeaf_y = focusChunk_y;

        // align to nearest leaf chunk
        if (topLeaf_x >= 0) topLeaf_x -= topLeaf_x % (CHUNKS_PER_MAP_TILE);
        else topLeaf_x -= (topLeaf_x * -1 % CHUNKS_PER_MAP_TILE);
        if (topLeaf_y >= 0) topLeaf_y -= topLeaf_y % (CHUNKS_PER_MAP_TILE);
        else topLeaf_y -= (topLeaf_y * -1 % CHUNKS_PER_MAP_TILE);

        // get first chunk coordinate
        int topLeftChunk_x = focusChunk_x - CHUNKS_PER_MAP_TILE * (currentArraySizeX / 2);
        int topLeftChunk_y = focusChunk_y - CHUNKS_PER_MAP_TILE * (currentArraySizeY / 2);

        // set position for each map tile object
        for (int y = 0; y < currentArraySizeY; y++)
        {
            for (int x = 0; x < currentArraySizeX; x++)
            {
                // Centres the grid on the container origin. With 5 tiles at column 2: 704 - 880 +
                // 176 = 0, so the centre tile sits at the origin before zoom scaling.
                v2 = new Vector2(x * MAP_TILE_SIZE_PX, y * MAP_TILE_SIZE_PX); // set anchored position
                v2.x -= currentArraySizeX * MAP_TILE_SIZE_PX / 2;
                v2.y -= currentArraySizeY * MAP_TILE_SIZE_PX / 2;

                v2.x += MAP_TILE_SIZE_PX / 2;
                v2.y += MAP_TILE_SIZE_PX / 2;

                v2 *= currentZoomMultiplier;

                MapTile mt = mapTileArray[x + y * currentArraySizeX];


                mt.rectTransform.anchoredPosition = v2;

                // Column x starts 11 chunks after column x - 1, so adjacent tiles cover contiguous
                // chunk ranges.
                mt.setTopLeftChunk(topLeftChunk_x + x * CHUNKS_PER_MAP_TILE, topLeftChunk_y + y * CHUNKS_PER_MAP_TILE);
                mt.setZoomMultiplier(currentZoomMultiplier);
            }
        }

        using (MapFrame.Markers.setZoomMultiplier.Auto())
        {
            foreach (var keyVal in mapLayers)
            {
                // Every layer gets the current zoom each frame, whether or not it changed.
                keyVal.Value.setZoomMultiplier(currentZoomMultiplier);
            }
        }

        // move the map container to the center 'top left' leaf
        int topleaf_tileCenter_x = focusChunk_x + 5;
        int topleaf_tileCenter_y = focusChunk_y + 5;

        Vector2 topleaf_tileCenter_pos = new Vector2(topleaf_tileCenter_x * 32 + 16, topleaf_tileCenter_y * 32 + 16);
        // Shifts the container so the focus point lands on the frame centre. With focus chunk 100:
        // centre = 105 * 32 + 16 = 3376; a focus x of 3210 moves the container by 166 units times
        // the zoom.
        Vector2 distToFocalPoint = topleaf_tileCenter_pos - mapFocus;
        distToFocalPoint.x = Mathf.RoundToInt(distToFocalPoint.x);
        distToFocalPoint.y = Mathf.RoundToInt(distToFocalPoint.y);
        distToFocalPoint *= currentZoomMultiplier;

        container_map_rectTransform.anchoredPosition = distToFocalPoint;

        switch(focusMode)
        {
            case eFocusMode.PLAYER:
                // In PLAYER mode the character is the focus point, so undoing the container shift
                // puts the icon at the frame centre.
                rectTransform_playerIcon.anchoredPosition = distToFocalPoint * -1;
                break;
            case eFocusMode.POINT:
            case eFocusMode.DRAG:
                // The icon is placed at the character's offset from the focus, scaled by zoom,
                // minus the container shift.
                Vector2 dist = new Vector2(clientRenderCharacter.transform.position.x, clientRenderCharacter.transform.position.z);
                dist -= mapFocus;
                rectTransform_playerIcon.anchoredPosition = dist * currentZoomMultiplier - (distToFocalPoint);
                break;
        }
        // Maps the character's yaw onto the icon's Z rotation, negated and offset by -90 degrees.
        rectTransform_playerIcon.localRotation = Quaternion.Euler(0, 0, clientRenderCharacter.transform.rotation.eulerAngles.y * -1 - 90);

        // World-unit rectangle for marker visibility: it starts at the first chunk and extends
        // (size + 1) * 11 chunks. With 5 tiles that is 6 * 11 * 32 = 2112 units. The lower edge is
        // exclusive and the upper edge inclusive.
        Vector2 worldviewOrigin = new Vector2(topLeftChunk_x * 32, topLeftChunk_y * 32);
        Vector2 worldviewBounds = new Vector2(worldviewOrigin.x + (CHUNKS_PER_MAP_TILE * (currentArraySizeX + 1) * 32), worldviewOrigin.y + (CHUNKS_PER_MAP_TILE * (currentArraySizeY + 1) * 32));

        // waypoints update
        Character clientCharacter = GameRoot.getClientCharacter();
        if(clientCharacter != null)
        {
            // Each waypoint is hidden when map display is off or it lies outside the view.
            // Otherwise its marker is placed relative to the centre tile's centre, scaled by zoom,
            // inside the marker container.
            foreach (KeyValuePair<ulong, Waypoint> keyValue in clientCharacter.getWaypointDict())
            {
                if (!clientCharacter.displayWaypointsAtMap)
                {
                    hideWaypointMarker(MapMarker.eMapMarkerType.WAYPOINT, keyValue.Value.id);
                    continue;
                }

                if (keyValue.Value.waypointPosition.x <= worldviewOrigin.x ||
                    keyValue.Value.waypointPosition.z <= worldviewOrigin.y ||
                    keyValue.Value.waypointPosition.x > worldviewBounds.x ||
                    keyValue.Value.waypointPosition.z > worldviewBounds.y)
                {
                    hideWaypointMarker(MapMarker.eMapMarkerType.WAYPOINT, keyValue.Value.id);
                    continue;
                }

                Vector2 dist2 = new Vector2(keyValue.Value.waypointPosition.x, keyValue.Value.waypointPosition.z) - topleaf_tileCenter_pos;
                showWaypointMarker(MapMarker.eMapMarkerType.WAYPOINT, keyValue.Value.id, keyValue.Value.description, dist2 * currentZoomMultiplier);
            }
        }

        // player character markers
        foreach (Character character in CharacterManager.getCharactersInWorld())
        {
            // The client's own character is skipped by username hash, because the player icon
            // shows it; with no client character, every character gets a marker.
            if (clientCharacter == null || clientCharacter.usernameHash != character.usernameHash)
            {
                if (character.position.x <= worldviewOrigin.x ||
                    character.position.z <= worldviewOrigin.y ||
                    character.position.x > worldviewBounds.x ||
                    character.position.z > worldviewBounds.y)
                {
                    hideWaypointMarker(MapMarker.eMapMarkerType.CHARACTER, character.usernameHash);
                    continue;
                }

                Vector2 dist3 = new Vector2(character.position.x, character.position.z) - topleaf_tileCenter_pos;
                showWaypointMarker(MapMarker.eMapMarkerType.CHARACTER, character.usernameHash, character.username, dist3 * currentZoomMultiplier);
            }
        }

        // generate new chunk image
        nextTileToRefresh = (nextTileToRefresh + 1) % mapTileArray.Length;
        MapTile refreshMapTile = mapTileArray[nextTileToRefresh];

        using (MapFrame.Markers.onRefreshTile.Auto())
        {
            foreach (var keyVal in mapLayers)
            {
                keyVal.Value.onRefreshTile(refreshMapTile);
            }
        }

        // These are reapplied every frame, so changes to mapTileTuning show up on the next frame.
        Shader.SetGlobalColor(MAP_TILE_UNSCANNED_TILE_COLOR_ID, mapTileTuning.unscannedTileColor);
        Shader.SetGlobalColor(MAP_TILE_UKNOWN_RESOURCES_TILE_COLOR_ID, mapTileTuning.unknownResourcesTileColor);
        Shader.SetGlobalColor(MAP_TILE_GRID_COLOR_ID, mapTileTuning.gridColor);
        Shader.SetGlobalColor(MAP_TILE_GRID_COLOR_IN_FOG_OF_WAR_ID, mapTileTuning.gridColor_inFogOfWar);
        Shader.SetGlobalColor(MAP_TILE_GRID_COLOR_SCAN_OUTLINE_ID, mapTileTuning.gridColor_scanOutline);
        Shader.SetGlobalColor(MAP_TILE_GRID_COLOR_UNKNOWN_RESOURCES_ID, mapTileTuning.gridColor_unknownResources);
        // Grid widths are divided by 1000: a tuning value of 5 becomes 0.005.
        Shader.SetGlobalFloat(MAP_TILE_GRID_WIDTH_ID, mapTileTuning.gridWidth / 1000f);
        Shader.SetGlobalFloat(MAP_TILE_LARGE_GRID_WIDTH_ID, mapTileTuning.largeGridWidth / 1000f);
        Shader.SetGlobalFloat(MAP_TILE_CHUNKS_PER_MAP_TILE_ID, MapFrame.CHUNKS_PER_MAP_TILE);
    }

    #region waypointMarkers

    /// <summary>
    /// Markers are looked up by type and id with a linear search. An existing marker is only moved
    /// and keeps its tooltip; a new one is created with the given tooltip and added to the list.
    /// </summary>
    private void showWaypointMarker(MapMarker.eMapMarkerType mapMarkerType, ulong id, string tooltipText, Vector2 offset)
    {
        foreach (MapMarker mm in list_mapMarkers)
        {
            if (mm.mapMarkerType == mapMarkerType && mm.relatedId == id)
            {
                mm.rectTransform.anchoredPosition = offset;
                return;
            }
        }

        MapMarker _marker = UnityEngine.Object.Instantiate(ResourceDB.ui_mapMarker, mapMarkerContainer.transform, false).GetComponent<MapMarker>();
        _marker.init(mapMarkerType, id, tooltipText);
        _marker.rectTransform.anchoredPosition = offset;
        list_mapMarkers.Add(_marker);
    }

    /// <summary>
    /// The marker is destroyed rather than deactivated, so the next show call for that id creates a
    /// new one.
    /// </summary>
    private void hideWaypointMarker(MapMarker.eMapMarkerType mapMarkerType, ulong id)
    {
        MapMarker _toHide = null;
        foreach (MapMarker mm in list_mapMarkers)
        {
            if (mm.mapMarkerType == mapMarkerType && mm.relatedId == id)
            {
                _toHide = mm;
                break;
            }
        }

        if (_toHide != null)
        {
            list_mapMarkers.Remove(_toHide);
            UnityEngine.Object.Destroy(_toHide.gameObject);
        }
    }

    /// <summary>
    /// Removes the marker from the list without destroying it, so later show and hide searches skip
    /// an entry that is being destroyed elsewhere.
    /// </summary>
    public static void markerSelfDestroyCallback(MapMarker marker)
    {
        singleton.list_mapMarkers.Remove(marker);
    }
    #endregion

    /// <summary>
    /// Switches to DRAG and converts the pixel delta to world units. At zoom 2 a 64 px drag moves
    /// the focus 32 units, one chunk, in the opposite direction.
    /// </summary>
    public void dragFocusSetDelta(Vector2 delta)
    {
        focusMode = eFocusMode.DRAG;
        mapFocus -= delta / currentZoomMultiplier;
    }

    #region visualControl
    public static void toggleFrame()
    {
        if (singleton.gameObject.activeSelf) hideFrame();
        else showFrame();
    }

    public static bool isActive()
    {
        return singleton.gameObject.activeSelf;
    }

    public static void showFrame()
    {
		// narrative system trigger
		if(!NarrativeSystem.checkNarrativeTrigger(NarrativeSystem.TRIGGER_UI_FRAME_OPENED_MAP_FRAME)) {
			// The unlock event is queued only while the trigger check returns false.
			GameRoot.addLockstepEvent(new NarrativeSystemUnlockTriggerEvent(GameRoot.getClientCharacter().usernameHash, NarrativeSystem.TRIGGER_UI_FRAME_OPENED_MAP_FRAME));
		}

        // The where-ore button is shown only when its info page is globally unlocked; an exception
        // is logged and the frame still opens.
        try
        {
            singleton.button_whereOre.gameObject.SetActive(
                GameRoot.getGloballyUnlockedInfoDbPageHashSet().Contains(InfoDatabaseTemplate.generateStringHash("_base_where_resources"))
            );
        }
        catch(System.Exception e)
        {
            Debug.LogError(e.ToString());
        }

        singleton.gameObject.SetActive(true);
        // Paired with removeCursorRequirement in hideFrame.
        GlobalStateManager.addCursorRequirement();
        IconShortcutHelper.Refresh();

        AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_openMap);
    }

    public static void hideFrame()
    {
        // The scroll manager's close callback runs first, while the frame is still active.
        singleton.mapScrollManager.frameCloseCallback();

        singleton.gameObject.SetActive(false);
        GlobalStateManager.removeCursorRequirement();
        // The next opening follows the player again, whatever focus was set by dragging or
        // SetExternalFocusTarget.
        singleton.focusMode = eFocusMode.PLAYER;
        IconShortcutHelper.Refresh();

        WaypointFrameManager.parentMapFrameCloseCB();	// close waypoints subframe, if open

        AudioManager.playUISoundEffect(ResourceDB.resourceLinker.audioClip_closeMap);
    }
    
    /// <summary>
    /// Only x and z of the target are used; the focus stays fixed there until hideFrame or a drag
    /// changes the mode.
    /// </summary>
    public static void SetExternalFocusTarget(Vector3Int target)
    {
        singleton.externalMapFocus.x = target.x;
        singleton.externalMapFocus.y = target.z;
        singleton.focusMode = eFocusMode.POINT;
    }
    #endregion

    #region button handling
    public void onClick_displayWaypointsToggle()
    {
        // Ignored while the frame is hidden or the client character is missing; otherwise queues a
        // lockstep event and sets the HUD flag locally right away.
        if (singleton == null || !singleton.gameObject.activeInHierarchy) return;
        
        Character clientCharacter = GameRoot.getClientCharacter();
        if (clientCharacter == null) return;

        GameRoot.addLockstepEvent(new Character.ToggleGlobalWaypointVisibility(clientCharacter.usernameHash, 1, uiToggle_displayWaypoints.toggle.isOn));
        clientCharacter.displayWaypointsAtHud = uiToggle_displayWaypoints.toggle.isOn;
    }

    public void onClick_showInfoDbWhereOre()
    {
        hideFrame();
        InfoDatabaseFrame.showFrame(ItemTemplateManager.getInfoDbTemplate("_base_where_resources"));
    }

    public static void setDisplayWaypointsCheckbox(bool newValue)
    {
        singleton.uiToggle_displayWaypoints.toggle.isOn = newValue;
    }

    public void onClick_close()
    {
        toggleFrame();
    }

    public override void iec_triggerFrameClose()
    {
        hideFrame();
    }
    #endregion

    /// <summary>
    /// Disposes the three buffers shared with every tile, and clears the singleton so static
    /// accessors no longer reach this instance.
    /// </summary>
    private void OnDestroy()
    {
        singleton = null;

        // release/destroy lookup tables
        buildingColorLookupTableBuffer.Dispose();
        terrainColorLookupTableBuffer.Dispose();
        liquidColorLookupTableBuffer.Dispose();
    }

    #region rightClickCallbacks
    /// <summary>
    /// Menu data is boxed: a Vector3Int for create and a ulong waypoint id for edit and remove,
    /// matching the values passed when the items were added in Update.
    /// </summary>
    public void AddWaypointCallback(object data)
    {
        if (data != null)
        {
            WaypointFrameManager.showFrameExternalCoords((Vector3Int)data);
        }
    }

    public void EditWaypointCallback(object data)
    {
        if (data != null)
        {
            WaypointFrameManager.editWaypoint((ulong)data);
        }
    }

    public void RemoveWaypointCallback(object data)
    {
        if (data != null)
        {
            WaypointFrameManager.showRemoveWaypointConfirmation((ulong)data);
        }
    }
    #endregion

    public void ToggleWaypointTab()
    {
        WaypointFrameManager.toggleSubFrame();
    }

    public static void RefreshIcons()
    {
        singleton.waypointsFrameButtonFrame.color = WaypointFrameManager.isActive() ? IconShortcutHelper.globalActivationColor : IconShortcutHelper.globalDeactivationColor;
    }

    #region Lookup Tables
    /// <summary>
    /// Builds three 256-entry tables: building colours indexed by priority byte, terrain colours by
    /// terrain index, and four liquid colours per liquid index. Colours are converted to linear. An
    /// entry that nothing writes stays a zero vector.
    /// </summary>
    private void createLookupTables()
    {
        Vector4[] buildingColors = new Vector4[256]; // whole array should get rewritten so let it remain dirty
        foreach (var kvp in ItemTemplateManager.getAllMapColorPriorities())
        {
            byte p = kvp.Value.priority;
            Color c = kvp.Value.color.linear;

            buildingColors[p] = new Vector4(c.r, c.g, c.b, c.a);
        }
        
        // Each entry is one Vector4 of 16 bytes, so this constant buffer is 256 * 16 = 4096 bytes.
        buildingColorLookupTableBuffer = new ComputeBuffer(buildingColors.Length, UnsafeUtility.SizeOf<Vector4>(), ComputeBufferType.Constant);
        buildingColorLookupTableBuffer.SetData(buildingColors);

        Vector4[] terrainColors = new Vector4[256];
        foreach (var kvp in RENMETIX.AssetManager.getAllAssetsOfType<TerrainBlockType>())
        {
            Vector4 c = kvp.Value.mapColor.linear;
            
            // The terrain index comes from the lookup table's key; a key of 256 or more would
            // throw when writing the array.
            int key = GameRoot.TerrainIdxLookupTable.getKeyByValue(kvp.Key);
            terrainColors[key] = c;
        }

        terrainColorLookupTableBuffer = new ComputeBuffer(terrainColors.Length, UnsafeUtility.SizeOf<Vector4>(), ComputeBufferType.Constant);
        terrainColorLookupTableBuffer.SetData(terrainColors);

        // Liquid key k fills entries 4k to 4k + 3; key 2 uses entries 8..11.
        Vector4[] liquidColors = new Vector4[256 * 4];
        foreach(var kvp in RENMETIX.AssetManager.getAllAssetsOfType<LiquidTemplate>())
        {
            int key = GameRoot.LiquidIdxLookupTable.getKeyByValue(kvp.Key);
            liquidColors[key * 4] = kvp.Value.mapColor0.linear;
            liquidColors[key * 4 + 1] = kvp.Value.mapColor1.linear;
            liquidColors[key * 4 + 2] = kvp.Value.mapColor2.linear;
            liquidColors[key * 4 + 3] = kvp.Value.mapColor3.linear;
        }

        liquidColorLookupTableBuffer = new ComputeBuffer(liquidColors.Length, UnsafeUtility.SizeOf<Vector4>(), ComputeBufferType.Constant);
        liquidColorLookupTableBuffer.SetData(liquidColors);
    }
    #endregion
}
