/*
 * Animates a geological scan beneath the building when rendered in mode 10. init sizes a texture
 * to span the footprint plus five blocks on each side, with one row per Y level below the
 * building. initializeScan sets state 1, after which Update calls scannerUpdate; every 0.05 s it
 * samples one row of terrain at the current depth, writes its colors into the texture and records
 * runs of flagged block types in list_layers. The depth steps down one level per row until it
 * reaches zero, where state 2 marks the scan finished. The looping audio fades in while scanning
 * and out otherwise.
 */
using System.Collections.Generic;
using UnityEngine;

public class GeologicalScannerGO : BuildableObjectGO, IHasScreenPanelManager {

    /// <summary>
    /// Blocks sampled beyond each side of the footprint, so a 3-wide building gives a texture 13
    /// pixels wide.
    /// </summary>
    public const int LEFT_RIGHT_SCAN_RANGE = 5;
    /// <summary>
    /// Seconds per row, e.g. a building at y0 = 41 scans 40 rows in about 2 seconds.
    /// </summary>
    public const float TIME_TO_SCAN_PER_LAYER = 0.05f;

    public ScreenPanelManager _screenPanelManager;
    public ScreenPanelManager ScreenPanelManager {
        get {
            return _screenPanelManager;
        }
    }

    // ---------------------------------------------------------------------------

    [HideInInspector]
    public List<GeologicalScannerLayer> list_layers = new List<GeologicalScannerLayer>();
    /// <summary>
    /// Countdown to the next row. It is reset rather than carried over after each row, so at most
    /// one row is scanned per frame.
    /// </summary>
    float scanTimerSec = TIME_TO_SCAN_PER_LAYER;
    public AudioSource audioSource;
    AudioSourceFader asf;
    /// <summary>
    /// 0 means ready after init, 1 means scanning, and 2 means finished.
    /// </summary>
    [HideInInspector]
    public int state_go;
    [HideInInspector]
    public Texture2D tex_dataScanTexture;
    /// <summary>
    /// One row of pixels, reused for every row.
    /// </summary>
    Color[] colorArray;

    /// <summary>
    /// The world Y being sampled; its pixels go to texture row yItr - 1.
    /// </summary>
    int yItr;
    int colorArrayItr;
    /// <summary>
    /// Color used where the terrain byte is 0 or 128 and above.
    /// </summary>
    Color color_noTerrain = new Color(40f / 255f, 40f / 255f, 40f / 255f);



    public override void init(
        int renderMode,
        BuildableObjectTemplate buildableObjectTemplate,
        ulong relatedEntityId,
        int itemMode,
        Chunk anchoredChunk,
        Color c) {

        base.init(
            renderMode,
            buildableObjectTemplate,
            relatedEntityId,
            itemMode,
            anchoredChunk,
            c);

        // Only mode 10 creates the audio fader and texture; in other modes Update returns
        // immediately.
        if (renderMode == 10) {
            if (buildableObjectTemplate.geologicalScanner_audioClip_active != null) {
                audioSource.clip = buildableObjectTemplate.geologicalScanner_audioClip_active;
                audioSource.loop = true;
                asf = new AudioSourceFader(audioSource, 1f, 1f, null, false);
            }


            // For z orientations the scan row runs along the footprint's X width; for the others
            // it runs along its Z width.
            if (buildOrientation == BuildingManager.BuildOrientation.zPos || buildOrientation == BuildingManager.BuildOrientation.zNeg) {
                // The height is y0 - 1, one row for each Y level from y0 - 1 down to 1.
                tex_dataScanTexture = new Texture2D(
                    LEFT_RIGHT_SCAN_RANGE * 2 + aabb.wx, aabb.y0 - 1,
                    TextureFormat.RGBA32, mipChain: false, linear: false);
            } else {
                tex_dataScanTexture = new Texture2D(
                    LEFT_RIGHT_SCAN_RANGE * 2 + aabb.wz, aabb.y0 - 1,
                    TextureFormat.RGBA32, mipChain: false, linear: false);
            }
            tex_dataScanTexture.filterMode = FilterMode.Point;
            // A new Color array is all zero, so this fills the texture with transparent black.
            var colors = new Color[tex_dataScanTexture.width * tex_dataScanTexture.height];
            tex_dataScanTexture.SetPixels(colors);
            tex_dataScanTexture.Apply(false);
            colorArray = new Color[tex_dataScanTexture.width];

            state_go = 0;

            // The scan starts one level below the building's base.
            yItr = aabb.y0 - 1;
            colorArrayItr = colorArray.Length - 1;
        }
    }

    /// <summary>
    /// A texture created in code is not freed with the object, so it is destroyed explicitly here.
    /// </summary>
    public override void cleanUp() {
        GameObject.Destroy(tex_dataScanTexture);
        tex_dataScanTexture = null;

        base.cleanUp();
    }

    void Update() {
        if (renderMode != 10) {
            return;
        }

        if (asf != null) {
            if (state_go == 1) {
                asf.renderUpdate(true, true);
            } else {
                asf.renderUpdate(false, true);
            }
        }

        if (state_go == 1) {
            scannerUpdate(Time.deltaTime);
        }
    }

    void scannerUpdate(float deltaTime) {
        scanTimerSec -= deltaTime;
        if (scanTimerSec <= 0) {
            // The row is filled from its end, so sample i lands at pixel width - 1 - i.
            colorArrayItr = colorArray.Length - 1;

            for (int i = 0; i <= tex_dataScanTexture.width - 1; i++) {
                Vector3Int gpos = default;
                // For example, zPos with x0 = 10, x1 = 13 and width 13 walks x from 17 down to 5;
                // after the reversed fill, pixel 0 holds x = 5 and pixel 12 holds x = 17.
                if (buildOrientation == BuildingManager.BuildOrientation.zPos) {
                    gpos = new Vector3Int(aabb.x1 - 1 + LEFT_RIGHT_SCAN_RANGE - i, yItr, aabb.z0);
                } else if (buildOrientation == BuildingManager.BuildOrientation.zNeg) {
                    gpos = new Vector3Int(aabb.x0 - LEFT_RIGHT_SCAN_RANGE + i, yItr, aabb.z1 - 1);
                } else if (buildOrientation == BuildingManager.BuildOrientation.xNeg) {
                    gpos = new Vector3Int(aabb.x1 - 1, yItr, aabb.z1 - 1 + LEFT_RIGHT_SCAN_RANGE - i);
                } else if (buildOrientation == BuildingManager.BuildOrientation.xPos) {
                    gpos = new Vector3Int(aabb.x0, yItr, aabb.z0 - LEFT_RIGHT_SCAN_RANGE + i);
                }

                Color c = default;
                byte block = ChunkManager.getTerrainDataForWorldCoord(gpos, out _, out _);
                // Bytes of 0 or 128 and above get the no-terrain color; other bytes map through
                // the lookup table to a block type template.
                if (block == 0 || block >= 128) {
                    c = color_noTerrain;
                } else {
                    ulong blockTypeId = GameRoot.TerrainIdxLookupTable.table[block];
                    TerrainBlockType tbt = ItemTemplateManager.getTerrainBlockTemplate(blockTypeId);
                    // Block types not flagged for scanning show grey and are not recorded as
                    // layers.
                    if (tbt.geologicalScanner_showOnScan) {
                        c = tbt.mapColor;

                        // Only the latest layer of the same type is checked. Because rows go
                        // downward, a hit within one level extends that layer's minHeight, and a
                        // larger gap starts a new entry. For example, hits at 30, 29 and then 25
                        // give layers 29–30 and 25–25. Several hits in one row add just one layer,
                        // and maxHeight keeps the level where the layer was first seen.
                        GeologicalScannerLayer tgsl = list_layers.FindLast(x => x.tbtId == tbt.id);
                        if (tgsl == null) {
                            list_layers.Add(new GeologicalScannerLayer(tbt.id, tbt.name, tbt.mapColor, yItr, yItr));
                        } else {
                            if (Mathf.Abs(yItr - tgsl.minHeight) > 1) {
                                list_layers.Add(new GeologicalScannerLayer(tbt.id, tbt.name, tbt.mapColor, yItr, yItr));
                            } else {
                                tgsl.minHeight = Mathf.Min(yItr, tgsl.minHeight);
                            }
                        }
                    } else {
                        c = UnityEngine.Color.grey;
                    }
                }
                colorArray[colorArrayItr] = c;
                colorArrayItr--;
            }

            // Writes the row at texture y = yItr - 1, so world level 1 fills row 0. Apply uploads
            // the change to the GPU.
            tex_dataScanTexture.SetPixels(0, yItr - 1, colorArray.Length, 1, colorArray);
            tex_dataScanTexture.Apply(false);
            scanTimerSec = TIME_TO_SCAN_PER_LAYER;

            yItr--;
            // The last row scanned is at yItr = 1.
            if (yItr <= 0) {
                state_go = 2;
            }
        }
    }

    /// <summary>
    /// Ignored while a scan is running. After a finished scan it clears the row buffer, the texture
    /// and the layers and restarts from the top. From state 0 it starts directly, because init
    /// already prepared everything.
    /// </summary>
    public void initializeScan() {
        if (state_go == 1) {
            return;
        } else if (state_go == 2) {
            yItr = aabb.y0 - 1;
            colorArrayItr = colorArray.Length - 1;

            for (int i = 0; i < this.colorArray.Length; i++) {
                colorArray[i] = new UnityEngine.Color(0f, 0f, 0f, 0f);
            }
            this.tex_dataScanTexture.SetPixels(new Color[this.tex_dataScanTexture.width * this.tex_dataScanTexture.height]);
            this.tex_dataScanTexture.Apply(false);

            list_layers.Clear();
        }
        state_go = 1;
    }

    /// <summary>
    /// One contiguous vertical run of a block type, in world Y levels.
    /// </summary>
    public class GeologicalScannerLayer {
        public ulong tbtId;
        public string name;
        public Color color;
        public int minHeight;
        public int maxHeight;

        public GeologicalScannerLayer(ulong tbtId, string name, Color color, int minHeight, int maxHeight) {
            this.tbtId = tbtId;
            this.name = name;
            this.color = color;
            this.minHeight = minHeight;
            this.maxHeight = maxHeight;
        }
    }
}
