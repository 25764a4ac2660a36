/*
 * Renders one square tile of the map, covering chunksPerTile by chunksPerTile world chunks, into
 * one-byte textures that a per-tile copy of the material colours through lookup buffers.
 * setTopLeftChunk moves the tile: it notifies every map layer, sorts the covered chunks into
 * loaded and missing lists, and forces a full upload. Update then checks one missing chunk per
 * frame and moves it to the loaded list once it exists. About every two seconds Update refreshes
 * the textures, uploading only those whose bytes or chunk update ids changed. The scan and
 * unknown-resource textures include a one-chunk border around the tile.
 */
using RENMETIX;
using C3.Profiling;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public unsafe class MapTile : MonoBehaviour
{
    // Shader parameter IDs
    private static int BUILDINGS_COLORS_BUFFER_ID = Shader.PropertyToID( "_BuildingColorsBuffer" );
    private static int TERRAIN_COLORS_BUFFER_ID   = Shader.PropertyToID( "_TerrainColorsBuffer" );
    private static int LIQUID_COLORS_BUFFER_ID    = Shader.PropertyToID( "_LiquidColorsBuffer" );
    private static int LIQUID_DEPTH_TEX_ID        = Shader.PropertyToID( "_LiquidDepthTex" );
    private static int LIQUID_TYPE_TEX_ID         = Shader.PropertyToID( "_LiquidTypeTex" );
    private static int TERRAIN_TYPE_TEX_ID        = Shader.PropertyToID( "_TerrainTypeTex" );
    private static int SCANNED_CHUNKS_ID          = Shader.PropertyToID( "_ScannedChunksTex" );
    private static int UNKNOWN_RESOURCES_ID       = Shader.PropertyToID( "_UnknownResourcesTex" );
    /// <summary>
    /// Set in setTopLeftChunk from the tile's position within a four-chunk grid period.
    /// </summary>
    private static int MAP_TILE_LARGE_GRID_PARAMS_ID = Shader.PropertyToID( "_MapTile_LargeGridParams" );

    private static class Markers
    {
        /// <summary>
        /// These wrap the layer callbacks in setTopLeftChunk so their cost shows up in the
        /// profiler.
        /// </summary>
        public static readonly ProfilerMarker onShowTile = new ProfilerMarker( "onShowTile" );
        public static readonly ProfilerMarker onHideTile = new ProfilerMarker( "onHideTile" );
    }

    public RawImage uiImage_map;
    public RectTransform rectTransform;


    // Tile position in chunk coordinates
    public int lastChunkX = int.MaxValue;
    /// <summary>
    /// int.MaxValue marks a tile that has not been placed yet; setTopLeftChunk uses it to skip
    /// onHideTile on the first placement.
    /// </summary>
    public int lastChunkZ = int.MaxValue;

    // Tile index
    public ulong id;

    public int chunksPerTile; // number of chunks that needs to be sampled per tile in order to generate a solid map


    /// <summary>
    /// Tile width in chunks plus one border chunk on each side, e.g. 4 chunks per tile gives 6; it
    /// sizes the per-chunk scan textures.
    /// </summary>
    private int chunksPerTileWithBorder;
    private const int BORDER_SIZE = 1;

    // Textures
    private MapTexture texture;

    private MapTexture texture_buildings;

    private MapTexture texture_liquid_depth;
    private MapTexture texture_liquid_type;

    private MapTexture texture_scanned_chunks_with_border;
    private MapTexture texture_unknown_resources_with_border;

    // Metrics
    private float updateTimer;

    /// <summary>
    /// Position of the round-robin search in list_missingChunks; it carries over between frames and
    /// wraps back to 0.
    /// </summary>
    private int missingChunkCheckIdx = 0;

    /// <summary>
    /// The current tile's chunks, split by whether ChunkManager had them loaded; both lists are
    /// cleared and rebuilt on every tile move.
    /// </summary>
    private List<MapTileChunkBuffer> list_missingChunks = new List<MapTileChunkBuffer>();
    private List<MapTileChunkBuffer> list_loadedChunks = new List<MapTileChunkBuffer>();

    /// <summary>
    /// Unzoomed side length in pixels, kept so zoom changes scale from it rather than from the
    /// current size.
    /// </summary>
    private int originalSizePx;

    // ---- Map buffer ----
    public Vector2 chunkCenterCoord;

    /// <summary>
    /// Starts at 1, matching the size set in init, so a first call to setZoomMultiplier(1) changes
    /// nothing.
    /// </summary>
    private int lastZoomMultiplier = 1;

    // COLORIZER
    ComputeBuffer liquidColorLookupTable;
    ComputeBuffer buildingColorLookupTable;
    ComputeBuffer terrainColorLookupTable;

    /// <summary>
    /// Shared with the caller; every layer receives onHideTile and onShowTile calls when the tile
    /// moves.
    /// </summary>
    private Dictionary<HashId, MapLayer> mapLayers;

    public void init( int sizePx, int chunksPerTile,
                      ComputeBuffer buildingColorLookupTable,
                      ComputeBuffer terrainColorLookupTable,
                      ComputeBuffer liquidColorLookupTable,
                      Dictionary<HashId, MapLayer> mapLayers )
    {
        this.mapLayers = mapLayers;
        // The material is copied so the textures and vectors set on it belong to this tile alone
        // and are not shared with other images using the same material.
        uiImage_map.material = Instantiate( uiImage_map.material );
        originalSizePx = sizePx;

        this.chunksPerTile = chunksPerTile;
        // With BORDER_SIZE 1, 4 chunks per tile give 4 + 2 = 6 chunks per side.
        this.chunksPerTileWithBorder = chunksPerTile + BORDER_SIZE * 2;

        rectTransform.sizeDelta = new Vector2( sizePx, sizePx );
        // The per-pixel textures use 32 texels per chunk on each side, e.g. 4 chunks per tile give
        // 128 by 128. Alpha8 stores one byte per texel, which matches the byte buffer in
        // MapTexture.
        this.texture = new MapTexture( 32 * chunksPerTile, 32 * chunksPerTile, TextureFormat.Alpha8 );
        this.texture_buildings = new MapTexture( 32 * chunksPerTile, 32 * chunksPerTile, TextureFormat.Alpha8 );
        this.texture_liquid_depth = new MapTexture( 32 * chunksPerTile, 32 * chunksPerTile, TextureFormat.Alpha8 );
        this.texture_liquid_type = new MapTexture( 32 * chunksPerTile, 32 * chunksPerTile, TextureFormat.Alpha8 );

        // The per-chunk textures hold one texel per chunk, border included, e.g. 6 by 6 for a
        // 4-chunk tile.
        this.texture_scanned_chunks_with_border = new MapTexture( this.chunksPerTileWithBorder, this.chunksPerTileWithBorder, TextureFormat.Alpha8 );
        this.texture_unknown_resources_with_border = new MapTexture( this.chunksPerTileWithBorder, this.chunksPerTileWithBorder, TextureFormat.Alpha8 );

        // Assign data to material
        uiImage_map.texture = this.texture_buildings.texture;
        this.buildingColorLookupTable = buildingColorLookupTable;
        this.terrainColorLookupTable = terrainColorLookupTable;
        this.liquidColorLookupTable = liquidColorLookupTable;
        updateShaderParameters();
    }

    private void updateShaderParameters()
    {
        // Values go onto materialForRendering, the material the image actually draws with. Each
        // value is skipped while its source is still null, so a call made before init leaves those
        // properties unset.
        Material material = uiImage_map.materialForRendering;

        if( buildingColorLookupTable != null )
            material.SetConstantBuffer( BUILDINGS_COLORS_BUFFER_ID, buildingColorLookupTable, 0, buildingColorLookupTable.count * buildingColorLookupTable.stride );
        if( terrainColorLookupTable != null )
            material.SetConstantBuffer( TERRAIN_COLORS_BUFFER_ID,   terrainColorLookupTable,   0, terrainColorLookupTable.count * terrainColorLookupTable.stride );

        if( liquidColorLookupTable != null )
            material.SetConstantBuffer( LIQUID_COLORS_BUFFER_ID,    liquidColorLookupTable,    0, liquidColorLookupTable.count * liquidColorLookupTable.stride );

        if( texture_liquid_depth != null )
            material.SetTexture( LIQUID_DEPTH_TEX_ID, texture_liquid_depth.texture );
        if( texture_liquid_type != null )
            material.SetTexture( LIQUID_TYPE_TEX_ID, texture_liquid_type.texture );

        if( texture != null )
            material.SetTexture( TERRAIN_TYPE_TEX_ID, texture.texture );

        if( texture_scanned_chunks_with_border != null )
            material.SetTexture( SCANNED_CHUNKS_ID, texture_scanned_chunks_with_border.texture );

        if( texture_unknown_resources_with_border != null )
            material.SetTexture( UNKNOWN_RESOURCES_ID, texture_unknown_resources_with_border.texture );
    }

    private void OnEnable()
    {
        // Rebinds the lookup buffers and textures each time the component is enabled, using
        // whatever has been created so far.
        updateShaderParameters();
    }

    private void Update()
    {
        // search will be gradual, and each frame will continue off from where it ended on the previous one
        if( list_missingChunks.Count > 0 )
        {
            // Removals or a list rebuild can leave the index past the end, so it wraps to 0 here.
            if( missingChunkCheckIdx >= list_missingChunks.Count )
                missingChunkCheckIdx = 0;

            // Only one missing chunk is checked per frame, which spreads the ChunkManager lookups
            // over many frames.
            if( ChunkManager.getChunkByIdx( list_missingChunks[missingChunkCheckIdx].chunkIdx ) != null )
            {
                MapTileChunkBuffer missingChunk = list_missingChunks[missingChunkCheckIdx];

                list_loadedChunks.Add( missingChunk );
                // A moved chunk keeps zero update ids, so the next timed updateTextures call
                // treats any non-zero id it returns as a change and uploads.
                list_missingChunks.RemoveAt( missingChunkCheckIdx );

                missingChunkCheckIdx--; // to account for the element removed just now - we want to continue looking at the next one at this position
            }

            missingChunkCheckIdx++;
        }

        // The refresh runs once more than two seconds have built up. The timer is reset to 0
        // rather than reduced by 2, so any leftover time is dropped.
        if( updateTimer > 2.0f )
        {
            updateTextures( false );
            updateTimer = 0;
        }

        updateTimer += Time.deltaTime;
    }



    /// <summary>
    /// forceUpload uploads every texture whether or not a change was found, and also writes the
    /// missing chunks into the buffers. The byte buffers are pinned with fixed so ChunkManager can
    /// write into them through pointers.
    /// </summary>
    private void updateTextures( bool forceUpload )
    {
        ScannedChunkTrackingSystem scanSystem = GameRoot.World.Systems.Get<ScannedChunkTrackingSystem>();
        ScannableTrackingSystem scanTrackingSystem = GameRoot.World.Systems.Get<ScannableTrackingSystem>();

        fixed( byte* mapDataPtr                        = this.texture.data,
                     buildingMapDataPtr                = this.texture_buildings.data,
                     liquidDepthMapDataPtr             = this.texture_liquid_depth.data,
                     liquidTypeMapDataPtr              = this.texture_liquid_type.data,
                     scannedBufferPtr                  = this.texture_scanned_chunks_with_border.data,
                     unknownResourcesBufferPtr         = this.texture_unknown_resources_with_border.data )
        {
            bool updateScannedChunks = forceUpload;
            bool updateUnknownResourcesChunks = forceUpload;

            // Walks the bordered grid; x = 0, y = 0 maps to chunk (lastChunkX - 1, lastChunkZ - 1)
            // because of the BORDER_SIZE offset.
            for( int y = 0; y < chunksPerTileWithBorder; y++ )
            {
                for( int x = 0; x < chunksPerTileWithBorder; x++ )
                {
                    // Calculate chunk in question
                    ulong currentChunkIdx = ChunkManager.calculateChunkIdx( lastChunkX + x - BORDER_SIZE, lastChunkZ + y - BORDER_SIZE );

                    // Write scanned state
                    bool isScanned = scanSystem.isScanned( currentChunkIdx );
                    byte scannedDataBuffer = isScanned ? ((byte)255) : ((byte)0);
                    // Row-major index into the bordered buffer, e.g. width 6, x 2, y 1 gives 2 + 6
                    // = 8.
                    int linearIdx_withBordered = x + y * chunksPerTileWithBorder;

                    // A byte is written, and its texture flagged, only when the value changes, so
                    // passes with no change skip the upload.
                    if( scannedBufferPtr[linearIdx_withBordered] != scannedDataBuffer )
                    {
                        scannedBufferPtr[linearIdx_withBordered] = scannedDataBuffer;
                        updateScannedChunks = true;
                    }

                    // Write unknown resource state
                    byte unknownResourcesBuffer =
                        isScanned && ( scanTrackingSystem.doesChunkHaveUnscannedResources( currentChunkIdx, ResearchSystem.getMiningHardnessLevelUnlocks() ) ) ? ((byte)255) : ((byte)0);

                    // A chunk is marked as having unknown resources only when it is scanned and
                    // the tracking system reports unscanned resources for the current mining
                    // hardness unlocks; an unscanned chunk always writes 0.
                    if( unknownResourcesBufferPtr[linearIdx_withBordered] != unknownResourcesBuffer )
                    {
                        unknownResourcesBufferPtr[linearIdx_withBordered] = unknownResourcesBuffer;
                        updateUnknownResourcesChunks = true;
                    }
                }
            }

            if( updateScannedChunks )
                this.texture_scanned_chunks_with_border.Apply();

            if( updateUnknownResourcesChunks )
                this.texture_unknown_resources_with_border.Apply();

            bool updateMapData = forceUpload;
            bool updateBuildingData = forceUpload;

            // Each loaded chunk is given its last seen update ids. ChunkManager writes the chunk's
            // pixels at localX/localZ within the tile and returns the current ids. A change in
            // either id marks the matching texture group for upload.
            for( int i = 0; i < list_loadedChunks.Count; i++ )
            {
                MapTileChunkBuffer currentChunk = list_loadedChunks[i];
                uint mapChunkUpdateId = 0;
                uint buildingChunkUpdateId = 0;
                uint buildingCount = 0;

                ChunkManager.chunks_populateMapArray( currentChunk.chunkIdx, mapDataPtr, buildingMapDataPtr, liquidDepthMapDataPtr, liquidTypeMapDataPtr,
                                                      (uint)currentChunk.localX, (uint)currentChunk.localZ, (uint)chunksPerTile, currentChunk.lastMapUpdateId, currentChunk.lastMapUpdateId_buildings,
                                                      ref mapChunkUpdateId, ref buildingChunkUpdateId, ref buildingCount );

                if( mapChunkUpdateId != currentChunk.lastMapUpdateId )
                {
                    currentChunk.lastMapUpdateId = mapChunkUpdateId;
                    updateMapData = true;
                }

                if( buildingChunkUpdateId != currentChunk.lastMapUpdateId_buildings )
                {
                    currentChunk.lastMapUpdateId_buildings = buildingChunkUpdateId;
                    updateBuildingData = true;
                }

                // MapTileChunkBuffer is a struct, so the new ids must be stored back into the
                // list; otherwise only the local copy would change and every pass would find the
                // same change again.
                list_loadedChunks[i] = currentChunk;

            }

            // On a forced upload the missing chunks are written as well; their returned ids are
            // not stored, so they stay at zero.
            if( forceUpload )
            {
                foreach( MapTileChunkBuffer missingChunk in list_missingChunks )
                {
                    uint mapChunkUpdateId = 0;
                    uint buildingChunkUpdateId = 0;
                    uint buildingCount = 0;

                    ChunkManager.chunks_populateMapArray( missingChunk.chunkIdx, mapDataPtr, buildingMapDataPtr, liquidDepthMapDataPtr, liquidTypeMapDataPtr,
                                                          (uint)missingChunk.localX, (uint)missingChunk.localZ, (uint)chunksPerTile, missingChunk.lastMapUpdateId, missingChunk.lastMapUpdateId_buildings,
                                                          ref mapChunkUpdateId, ref buildingChunkUpdateId, ref buildingCount );
                }
            }

            // The terrain, liquid depth and liquid type textures share one change flag, so any
            // change uploads all three.
            if( updateMapData == true )
            {
                this.texture.Apply();
                this.texture_liquid_depth.Apply();
                this.texture_liquid_type.Apply();
            }

            if( updateBuildingData == true )
            {
                this.texture_buildings.Apply();
            }
        }
    }

    /// <summary>
    /// Moves the tile so it covers chunks cx to cx + chunksPerTile - 1 and cz to cz + chunksPerTile
    /// - 1; a call with the current position does nothing.
    /// </summary>
    public void setTopLeftChunk( int cx, int cz )
    {
        if( lastChunkX == cx && lastChunkZ == cz ) // nothing changed
            return;

        using( Markers.onHideTile.Auto() )
        {
            // Clear to make sure there is no re-referencing from last reference
            if( this.lastChunkX != int.MaxValue )
            {
                // Layers are told to hide the tile only if it was placed before.
                foreach( KeyValuePair<HashId, MapLayer> layerEntry in mapLayers )
                    layerEntry.Value.onHideTile( this );
            }
        }

        // The tile id is the chunk index of its first chunk.
        this.id = ChunkManager.calculateChunkIdx( cx, cz );
        this.lastChunkX = cx;
        this.lastChunkZ = cz;
        // The centre is in world units at 32 per chunk and sits at the middle of chunk cx +
        // chunksPerTile / 2, e.g. cx 8 with 4 chunks per tile gives (8 + 2) * 32 + 16 = 336.
        chunkCenterCoord = new Vector2( ( cx + this.chunksPerTile / 2 ) * 32 + 16, ( cz + this.chunksPerTile / 2 ) * 32 + 16 );

        // Layers are shown after the new id, position and centre are set, so onShowTile sees the
        // new values.
        using( Markers.onShowTile.Auto() )
        {
            foreach( KeyValuePair<HashId, MapLayer> layerEntry in mapLayers )
                layerEntry.Value.onShowTile( this );
        }

        // Chunks are sorted by whether they are loaded right now; Update later promotes the
        // missing ones as they appear.
        list_missingChunks.Clear();
        list_loadedChunks.Clear();

        for( int z = 0; z < this.chunksPerTile; z++ )
        {
            for( int x = 0; x < this.chunksPerTile; x++ )
            {
                ulong chunkIdx = ChunkManager.calculateChunkIdx( cx + x, cz + z );
                if( ChunkManager.getChunkByIdx( chunkIdx ) != null )
                {
                    list_loadedChunks.Add( new MapTileChunkBuffer( chunkIdx, x, z, 0 , 0) );
                }
                else
                {
                    list_missingChunks.Add( new MapTileChunkBuffer( chunkIdx, x, z, 0, 0 ) );
                }
            }
        }

        // Always update
        this.updateTextures( true );

        // Set gridParams
        Material material = uiImage_map.materialForRendering;
        // The grid offsets repeat every four chunks and are scaled by 1/11, e.g. cx 6 gives 2/11.
        // The C# remainder keeps the sign, so cx -1 gives -1/11.
        Vector4 gridParams = new Vector4( ( cx % 4f / 11.0f ), ( cz % 4f / 11.0f ), 2.75f, 0 );
        material.SetVector( MAP_TILE_LARGE_GRID_PARAMS_ID, gridParams );
    }

    public void setZoomMultiplier( int multiplier )
    {
        if( lastZoomMultiplier == multiplier )
            return;

        // The size is always computed from originalSizePx, so repeated zoom changes do not
        // compound.
        rectTransform.sizeDelta = new Vector2( originalSizePx * multiplier, originalSizePx * multiplier );
        lastZoomMultiplier = multiplier;
    }
}


/// <summary>
/// Per-chunk bookkeeping for a tile: the chunk index, the chunk's position within the tile in
/// chunks, and the last map and building update ids seen by updateTextures.
/// </summary>
public struct MapTileChunkBuffer
{
    public ulong chunkIdx;
    public int localX;
    public int localZ;
    public uint lastMapUpdateId;
    public uint lastMapUpdateId_buildings;

    public MapTileChunkBuffer( ulong chunkIdx,
                               int localX,
                               int localZ,
                               uint lastMapUpdateId,
                               uint lastMapUpdateId_buildings )
    {
        this.chunkIdx = chunkIdx;
        this.localX = localX;
        this.localZ = localZ;
        this.lastMapUpdateId = lastMapUpdateId;
        this.lastMapUpdateId_buildings = lastMapUpdateId_buildings;
    }
}
