/*
 * Lets a user paint biome templates onto a square grid and keeps that grid in a binary file.
 * OnEnable builds one selection button per biome template and loads the file. The widget's pointer
 * callbacks set isMouseDown, and while it is set LateUpdate maps the mouse onto a cell, stores the
 * selected biome there and rewrites the file. LateUpdate then matches the grid, the color array
 * and the textures to tuning.gridSize and redraws every cell each frame. toggleEditor creates or
 * destroys the single instance that isEnabled reports on.
 */
using System.Collections.Generic;
using System.IO;
using RENMETIX;
using TMPro;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public sealed class BiomeGridEditor : MonoBehaviour
{
    /// <summary>
    /// Saved layout is an Int32 grid size followed by size*size UInt64 biome identifier hashes in
    /// cell index order, with 0 written for an unpainted cell.
    /// </summary>
    private const string GRID_PATH = "Assets\\StreamingAssets\\BiomeGrid.bin";
    [SerializeField] private BiomeGridWidget widget;
    [SerializeField] private BiomeGridButton biomeButtonPrefab;

    /// <summary>
    /// Set and cleared only by toggleEditor, so an instance created any other way is not seen by
    /// isEnabled.
    /// </summary>
    private static BiomeGridEditor singleton;
    private Color32[] biomeColors = new Color32[0];
    /// <summary>
    /// Cells in rows, index = x + y * gridSize; a null cell is drawn with missingBiomeColor and
    /// saved as 0.
    /// </summary>
    private BiomeTemplate[] grid;
    private Texture2D texture;
    private Texture2D gridLineTexture;
    private bool isMouseDown;
    private BiomeGridTuning tuning;
    private BiomeTemplate selectedBiome;
    private Dictionary<BiomeTemplate, BiomeGridButton> biomeButtons = new Dictionary<BiomeTemplate, BiomeGridButton>();

    private void OnEnable()
    {
        tuning = Resources.Load<BiomeGridTuning>("BiomeGridTuning");
        widget.onPointerDown += OnPointerDown;
        widget.onPointerUp += OnPointerUp;
        foreach (var biome in AssetManager.getAllAssetsOfType<BiomeTemplate>().Values)
        {
            // The prefab button acts as a template: each clone is placed under the same parent,
            // and the prefab itself is hidden once all clones exist.
            var button = Instantiate(
                biomeButtonPrefab,
                biomeButtonPrefab.transform.parent);
            biomeButtons[biome] = button;
            button.text.text = biome.name;
            // Each loop pass has its own biome variable, so every listener selects its own
            // template.
            button.button.onClick.AddListener(delegate
            {
                selectedBiome = biome;
            });
        }

        biomeButtonPrefab.gameObject.SetActive(false);
        // Called after tuning is loaded, because an absent or empty file falls back to
        // tuning.gridSize.
        loadGrid();
    }

    public void OnPointerDown(UnityEngine.EventSystems.PointerEventData pointerEventData)
    {
        isMouseDown = true;
    }

    public void OnPointerUp(UnityEngine.EventSystems.PointerEventData pointerEventData)
    {
        isMouseDown = false;
    }

    // Static accessors
    public static bool isEnabled()
    {
        return singleton != null;
    }

    public static void toggleEditor()
    {
        if (singleton == null)
        {
            // Clones the BiomeGridEditor prefab from Resources; DontSave keeps the clone out of
            // saved scenes.
            var mapEditor = GameObject.Instantiate(Resources.Load<BiomeGridEditor>("BiomeGridEditor"));
            mapEditor.hideFlags = HideFlags.DontSave;
            singleton = mapEditor;
        }
        else
        {
            GameObject.DestroyImmediate(singleton.gameObject);
            singleton = null;
        }
    }

    private void LateUpdate()
    {
        if (isMouseDown && selectedBiome != null)
        {
            var rt = widget.image.GetComponent<RectTransform>();
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, Input.mousePosition, null, out var localPoint))
            {
                // Adding half the size turns a point measured from a centered pivot into a 0..1
                // fraction; e.g. gridSize 16, width 512 and localPoint.x -216 give xPos 40/512 ≈
                // 0.078, so gridX is 1.
                var xPos = (localPoint.x + rt.rect.width / 2.0f) / rt.rect.width;
                var yPos = (localPoint.y + rt.rect.height / 2.0f) / rt.rect.height;
                var gridX = (int)(tuning.gridSize * xPos);
                var gridY = (int)(tuning.gridSize * yPos);
                // Cells outside 0..gridSize-1 are ignored, so pointer positions off the grid paint
                // nothing.
                if ((gridX >= 0 && gridX < tuning.gridSize) && (gridY >= 0 && gridY < tuning.gridSize))
                {
                    var index = gridX + gridY * tuning.gridSize;
                    var oldBiome = grid[index];
                    // Saving only on a change means a mouse held still does not rewrite the file
                    // every frame, while a drag writes it once per newly painted cell.
                    if (selectedBiome != oldBiome)
                    {
                        grid[index] = selectedBiome;
                        saveGrid();
                    }
                }
            }
        }

        // Colors and the selection highlight are reapplied every frame, so a changed gridColor or
        // selection shows at once.
        foreach (var item in biomeButtons)
        {
            var biome = item.Key;
            var button = item.Value;
            button.backgroundSelectedImage.enabled = (biome == selectedBiome);
            var colors = button.button.colors;
            colors.normalColor = biome.gridColor;
            colors.selectedColor = biome.gridColor;
            colors.highlightedColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            button.button.colors = colors;
        }


        // loadGrid copies the file's size into tuning, so this only runs when gridSize changes
        // later; the grid is then cleared and the empty grid saved.
        if (grid.Length != tuning.gridSize * tuning.gridSize)
        {
            grid = new BiomeTemplate[tuning.gridSize * tuning.gridSize];
            saveGrid();
        }

        if (biomeColors.Length != grid.Length)
        {
            biomeColors = new Color32[tuning.gridSize * tuning.gridSize];
        }

        // Both textures are rebuilt together when gridSize changes; only the width is checked
        // since both are created square.
        if  (texture == null ||
             texture.width != tuning.gridSize)
        {
            texture = new Texture2D(tuning.gridSize, tuning.gridSize, TextureFormat.RGB24, false, linear: false);
            texture.filterMode = FilterMode.Point;

            // The line overlay uses 64 pixels per cell: pixels whose x or y is a multiple of 64
            // get gridLineColor and the rest are transparent, so gridSize 16 gives a 1024×1024
            // texture with lines at 0, 64, …, 960.
            gridLineTexture = new Texture2D(tuning.gridSize * 64, tuning.gridSize * 64, TextureFormat.RGBA32, false, linear: false);
            gridLineTexture.filterMode = FilterMode.Point;
            var lineColors = new Color32[gridLineTexture.width * gridLineTexture.height];
            for (var y = 0; y < gridLineTexture.height; ++y)
            {
                for (var x = 0; x < gridLineTexture.width; ++x)
                {
                    var index = x + y * (gridLineTexture.width);
                    Color lineColor = new Color(0.0f, 0.0f, 0.0f, 0.0f);
                    if ((x % 64) == 0 || (y % 64) == 0) lineColor = tuning.gridLineColor;
                    lineColors[index] = lineColor;
                }
            }
            gridLineTexture.SetPixels32(lineColors);
            gridLineTexture.Apply();
            widget.gridImage.texture = gridLineTexture;
        }

        // One pixel per cell; point filtering keeps each cell a hard-edged square when the image
        // stretches it.
        for (var y = 0; y < tuning.gridSize; ++y)
        {
            for (var x = 0; x < tuning.gridSize; ++x)
            {
                var index = x + y * tuning.gridSize;
                Color newColor = tuning.missingBiomeColor;
                var biomeTemplate = grid[index];
                if (biomeTemplate != null)
                {
                    newColor = biomeTemplate.gridColor;
                }
                biomeColors[index] = newColor;
            }
        }
        texture.SetPixels32(biomeColors);
        texture.Apply();

        widget.image.texture = texture;
    }

    void saveGrid()
    {
        // Writes the whole grid on each call: the size header comes from tuning, then one value
        // per cell in index order.
        using (var binaryWriter = new BinaryWriter(File.Open(GRID_PATH, FileMode.OpenOrCreate, FileAccess.Write, FileShare.Write)))
        {
            binaryWriter.Write(tuning.gridSize);
            for (var i = 0; i < grid.Length; ++i)
            {
                var biome = grid[i];
                if (biome != null)
                {
                    // Cells are stored by the hash of the template identifier, which loadGrid maps
                    // back to the template.
                    binaryWriter.Write(BiomeTemplate.generateStringHash(biome.identifier));
                }
                else
                {
                    binaryWriter.Write(0UL);
                }

            }
        }
    }
    void loadGrid()
    {
        AssetManager.initialize();
        // Hash-to-template lookup for reading; a stored hash with no matching template leaves its
        // cell null.
        var biomeTemplates = new Dictionary<ulong, BiomeTemplate>();
        foreach (var biomeTemplate in AssetManager.getAllAssetsOfType<BiomeTemplate>().Values)
        {
            biomeTemplates[BiomeTemplate.generateStringHash(biomeTemplate.identifier)] = biomeTemplate;
        }

        // A missing or empty file starts an empty grid of the tuning size, since ReadInt32 would
        // throw on a file with nothing in it.
        if (!File.Exists(GRID_PATH) || new FileInfo(GRID_PATH).Length == 0)
        {
            grid = new BiomeTemplate[tuning.gridSize * tuning.gridSize];
            return;
        }
        using (var binaryReader = new BinaryReader(File.Open(GRID_PATH, FileMode.OpenOrCreate, FileAccess.Read, FileShare.Read)))
        {
            // The size stored in the file wins over the tuning asset and is copied into
            // tuning.gridSize below, so LateUpdate does not discard the loaded grid.
            var gridSize = binaryReader.ReadInt32();
            grid = new BiomeTemplate[gridSize * gridSize];
            for (var i = 0; i < (gridSize*gridSize); ++i)
            {
                var biomeHash = binaryReader.ReadUInt64();
                if(biomeTemplates.TryGetValue(biomeHash, out var biomeTemplate))
                {
                    grid[i] = biomeTemplate;
                }
            }
            tuning.gridSize = gridSize;
        }
    }
}
