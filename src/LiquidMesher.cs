/*
 * Turns the liquid cells of one 32 by 256 by 32 chunk, read together with its neighbouring chunks
 * through a grid, into one mesh of liquid surfaces and waterfall sheets. mesh runs fixed stages in
 * order: collect non-empty cells and their column depths, sample each cell's neighbourhood and
 * drop enclosed cells, find waterfall tops including cells just over the chunk border, walk each
 * fall downward into padded per-column arrays, then emit side, top, bottom and waterfall geometry
 * for each sample. Surface and waterfall geometry live in two mesh builders until normals and
 * welding are done, and then the waterfall builder is appended. The padded waterfall arrays
 * persist between calls and are zeroed only where they were marked, so clearWaterfalls must run
 * after every build.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Rendering;
using UnityEngine.Profiling;
using Unity.Collections;
using Unity.Mathematics;
using Unity.Burst;
using Unity.Jobs;
using System;
using System.Runtime.CompilerServices;

/// <summary>
/// Every field below is scratch state that each mesh call overwrites, so one instance builds one
/// chunk at a time.
/// </summary>
public sealed class LiquidMesher {
    /// <summary>
    /// Center-chunk cells are indexed x + z*CHUNK_WIDTH + y*CHUNK_WIDTH*CHUNK_WIDTH, so x varies
    /// fastest and one step up is 1024 entries.
    /// </summary>
    const int CHUNK_WIDTH = 32;
    /// <summary>
    /// Width of the padded waterfall arrays: one extra column on each side lets x and z run from -1
    /// to CHUNK_WIDTH, so falls whose tops sit in a neighbouring chunk's edge cells can be marked
    /// too. A padded index is (x+1) + (z+1)*34 + y*34*34; y has no padding.
    /// </summary>
    const int CHUNK_WIDTH_PLUS_2 = CHUNK_WIDTH + 2;
    const int CHUNK_HEIGHT = 256;

    /// <summary>
    /// One profiler marker per stage of mesh; each is opened in a using block so the sample closes
    /// when its stage ends.
    /// </summary>
    static class Markers {
        public static readonly Unity.Profiling.ProfilerMarker gatherLiquidCellsAndUpdateDepth
                = new Unity.Profiling.ProfilerMarker("gatherLiquidCells");
        public static readonly Unity.Profiling.ProfilerMarker gatherLiquidSamples
                = new Unity.Profiling.ProfilerMarker("gatherLiquidSamples");
        public static readonly Unity.Profiling.ProfilerMarker gatherWaterfallTops
                = new Unity.Profiling.ProfilerMarker("gatherWaterfallTops");
        public static readonly Unity.Profiling.ProfilerMarker markWaterfalls
                = new Unity.Profiling.ProfilerMarker("markWaterfalls");
        public static readonly Unity.Profiling.ProfilerMarker processLiquidSamples
                = new Unity.Profiling.ProfilerMarker("processLiquidSamples");
        public static readonly Unity.Profiling.ProfilerMarker calculateNormalsForWelding
                = new Unity.Profiling.ProfilerMarker("calculateNormalsForWelding");
        public static readonly Unity.Profiling.ProfilerMarker weldPositions
                = new Unity.Profiling.ProfilerMarker("weldPositions");
        public static readonly Unity.Profiling.ProfilerMarker calculateNormals
                = new Unity.Profiling.ProfilerMarker("calculateNormals");
        public static readonly Unity.Profiling.ProfilerMarker applyWorldPosAndCalculateBounds
                = new Unity.Profiling.ProfilerMarker("applyWorldPosAndCalculateBounds");
        public static readonly Unity.Profiling.ProfilerMarker calculateFlow
                = new Unity.Profiling.ProfilerMarker("calculateFlow");
        public static readonly Unity.Profiling.ProfilerMarker fillMeshData
                = new Unity.Profiling.ProfilerMarker("fillMeshData");
        public static readonly Unity.Profiling.ProfilerMarker clearWaterfalls
                = new Unity.Profiling.ProfilerMarker("clearWaterfalls");
    }
    /// <summary>
    /// Field order must match VERTEX_BUFFER_LAYOUT: position and normal, then flow, trimMask and
    /// depth packed into the four floats of TexCoord0, then waterfallTopY, waterfallBotY,
    /// waterfallOpacity and liquidTypeIdx in TexCoord1.
    /// </summary>
    struct Vertex {
        public Vector3 position;
        /// <summary>
        /// Zero when a vertex is added; filled first with a raw face normal for welding and later
        /// with the normalized sum of face normals.
        /// </summary>
        public Vector3 normal;
        /// <summary>
        /// Written only for surface vertices by calculateFlow; waterfall vertices keep the default
        /// (0, 0).
        /// </summary>
        public Vector2 flow;
        public float trimMask;
        public float depth;
        public float waterfallTopY;
        public float waterfallBotY;
        public float waterfallOpacity;
        public float liquidTypeIdx;
    }

    /// <summary>
    /// Lists refilled on each mesh call: non-empty cells, their neighbourhood samples, waterfall
    /// tops, and the column spans clearWaterfalls must zero afterwards.
    /// </summary>
    List<LiquidBevelCell> liquidCells = new();
    List<Liquid9Sample> liquidSamples = new();
    List<WaterfallTop> waterfallTops = new();
    List<WaterfallSectionToClear> waterfallSectionsToClear = new();

    /// <summary>
    /// Waterfall side bits per cell in the padded layout. markWaterfalls ORs bits in down each
    /// fall, so a cell under two tops carries the bits of both.
    /// </summary>
    byte[] waterfallFlags = new byte[CHUNK_WIDTH_PLUS_2 * CHUNK_WIDTH_PLUS_2 * CHUNK_HEIGHT];
    /// <summary>
    /// Unpadded, in cell index order: for each liquid cell, how many consecutive liquid cells run
    /// from it down to the first empty cell or the chunk floor.
    /// </summary>
    float[] depthsArray = new float[CHUNK_WIDTH * CHUNK_HEIGHT * CHUNK_WIDTH];
    /// <summary>
    /// Top, Middle or Bottom for each cell a fall passes through, in the padded layout.
    /// </summary>
    WaterfallSection[] waterfallSections = new WaterfallSection[CHUNK_WIDTH_PLUS_2 * CHUNK_WIDTH_PLUS_2 * CHUNK_HEIGHT];

    /// <summary>
    /// One padded array per waterfall side, chosen through sideToSideIdx. Top Y is written on every
    /// cell of a fall; bottom Y and depth only on the fall's top cell, the cell whose Top-section
    /// geometry reads them.
    /// </summary>
    byte[][] waterfallTopYs;
    byte[][] waterfallBotYs;
    byte[][] waterfallDepths;

    /// <summary>
    /// Maps a packed quantized position plus dominant normal direction to the compacted vertex
    /// index; cleared for each builder that is welded.
    /// </summary>
    Dictionary<long, int> weldingTable = new();

    MeshBuilder<Vertex> meshBuilder;
    MeshBuilder<Vertex> waterfallMeshBuilder;

    /// <summary>
    /// Old vertex index to welded index, reused across calls and only ever grown.
    /// </summary>
    int[] vertexRemapTable;

    /// <summary>
    /// Fourteen floats per vertex, matching the Vertex struct field for field.
    /// </summary>
    static VertexAttributeDescriptor[] VERTEX_BUFFER_LAYOUT = new[] {
        new VertexAttributeDescriptor(VertexAttribute.Position, VertexAttributeFormat.Float32, 3),
        new VertexAttributeDescriptor(VertexAttribute.Normal, VertexAttributeFormat.Float32, 3),
        new VertexAttributeDescriptor(VertexAttribute.TexCoord0, VertexAttributeFormat.Float32, 4),
        new VertexAttributeDescriptor(VertexAttribute.TexCoord1, VertexAttributeFormat.Float32, 4),
    };

    LiquidTuning tuning;

    public ZSTDCompressor compressor = new ();

    /// <summary>
    /// Slots for the twelve indices that buildWaterfallFrontVertices writes: rows 0-7 from bottom
    /// to top with the left end at even and the right end at odd slots, then 8-11 for the midpoints
    /// of those four rows.
    /// </summary>
    int[] waterfallTopVertices = new int[12];
    int[] waterfallBotVertices = new int[12];

    public LiquidMesher(LiquidTuning tuning) {
        // Both builders get these flags; bounds are accumulated by applyWorldPosAndCalculateBounds
        // rather than recalculated from the vertices.
        MeshUpdateFlags updateFlags = MeshUpdateFlags.DontValidateIndices
            | MeshUpdateFlags.DontResetBoneBounds
            | MeshUpdateFlags.DontNotifyMeshUsers
            | MeshUpdateFlags.DontRecalculateBounds;
        meshBuilder = new(VERTEX_BUFFER_LAYOUT, updateFlags);
        waterfallMeshBuilder = new(VERTEX_BUFFER_LAYOUT, updateFlags);
        this.tuning = tuning;

        // One array per WaterFallSides value, so sideToSideIdx must map every side into
        // 0..sides-1.
        int sides = Enum.GetValues(typeof(WaterFallSides)).Length;
        waterfallTopYs = new byte[sides][];
        waterfallBotYs = new byte[sides][];
        for (int i = 0; i < sides; i++) {
            waterfallTopYs[i] = new byte[CHUNK_WIDTH_PLUS_2 * CHUNK_WIDTH_PLUS_2 * CHUNK_HEIGHT];
            waterfallBotYs[i] = new byte[CHUNK_WIDTH_PLUS_2 * CHUNK_WIDTH_PLUS_2 * CHUNK_HEIGHT];
        }
        waterfallDepths = new byte[sides][];
        for (int i = 0; i < sides; i++) {
            waterfallDepths[i] = new byte[CHUNK_WIDTH_PLUS_2 * CHUNK_WIDTH_PLUS_2 * CHUNK_HEIGHT];
        }
    }

    /// <summary>
    /// Records the cell as the top of one or more falls. It qualifies when no liquid is above it,
    /// it is below 255, the cell below is not solid, and some horizontal neighbour holding liquid
    /// stands beside a cell one level down that is solid or full. Each such neighbour sets one flag
    /// bit and the matching has field; a cell with no bit set is not recorded.
    /// </summary>
    void tryAddWaterfallTop(LiquidChunk9Grid grid, Liquid9Sample sample, List<WaterfallTop> tops) {
        // Liquid above means the cell sits inside a column rather than at the head of a fall.
        if (sample.yPos.amount > 0) {
            return;
        }
        if (sample.center.amount == 255) {
            // is solid or full liquid
            return;
        }
        if (sample.yNeg.isSolid) {
            // This waterfall is inside a rock
            return;
        }
        var topSample = new WaterfallTop() {
            x = sample.x,
            y = sample.y,
            z = sample.z
        };
        // The +x neighbour sets bit 2 and hasXNeg, and -x sets bit 1 and hasXPos; markWaterfalls
        // writes hasXNeg data at side index 1, which is what sideToSideIdx gives for bit 2, so
        // these pairings must stay matched.
        if (sample.xPos.amount > 0 && grid.sampleLiquid(sample.x + 1, sample.y - 1, sample.z).isSolidOrFull()) {
            topSample.flags |= 2;
            topSample.hasXNeg = true;
        }
        if (sample.xNeg.amount > 0 && grid.sampleLiquid(sample.x - 1, sample.y - 1, sample.z).isSolidOrFull()) {
            topSample.flags |= 1;
            topSample.hasXPos = true;
        }
        if (sample.zPos.amount > 0 && grid.sampleLiquid(sample.x, sample.y - 1, sample.z + 1).isSolidOrFull()) {
            topSample.flags |= 8;
            topSample.hasZNeg = true;
        }
        if (sample.zNeg.amount > 0 && grid.sampleLiquid(sample.x, sample.y - 1, sample.z - 1).isSolidOrFull()) {
            topSample.flags |= 4;
            topSample.hasZPos = true;
        }
        if (topSample.flags != 0) {
            waterfallTops.Add(topSample);
        }
    }

    /// <summary>
    /// Tries every liquid sample as a top, then the facing edge layer of the four side chunks. A
    /// neighbour edge cell is tried only when it holds liquid and the cell above it is empty. y
    /// stops at CHUNK_HEIGHT - 2 because the test reads the cell at y + 1.
    /// </summary>
    void gatherWaterfallTops(
        LiquidChunk9Grid grid,
        List<Liquid9Sample> liquidSamples,
        List<WaterfallTop> waterfallTops
    ) {
        // Cleared first so tops from the previous build are not marked again.
        waterfallTops.Clear();
        foreach (Liquid9Sample sample in liquidSamples) {
            tryAddWaterfallTop(grid, sample, waterfallTops);
        }
        // x == CHUNK_WIDTH - 1
        byte[] leftCellAmounts = grid.left.cellAmounts;
        Liquid9Sample sample2 = default;
        for (int y = 0; y < CHUNK_HEIGHT - 1; y++) {
            for (int z = 0; z < CHUNK_WIDTH; z++) {
                // Index of the left chunk's x = CHUNK_WIDTH - 1 cell; the next test adds
                // CHUNK_WIDTH*CHUNK_WIDTH to read the cell one level up. For y = 3, z = 2 that is
                // 31 + 3072 + 64 = 3167, and 4191 above it.
                if (leftCellAmounts[CHUNK_WIDTH - 1 + y * CHUNK_WIDTH * CHUNK_WIDTH + z * CHUNK_WIDTH] == 0) {
                    continue;
                }
                if (leftCellAmounts[CHUNK_WIDTH - 1 + y * CHUNK_WIDTH * CHUNK_WIDTH + CHUNK_WIDTH * CHUNK_WIDTH + z * CHUNK_WIDTH] > 0) {
                    continue;
                }
                // The neighbour's edge cell is sampled one step outside this chunk, so its fall
                // lands in the padded border of the waterfall arrays.
                if (!trySample9Liquid(-1, y, z, grid, ref sample2)) {
                    continue;
                }
                tryAddWaterfallTop(grid, sample2, waterfallTops);
            }
        }

        // x == 0
        byte[] rightCellAmounts = grid.right.cellAmounts;
        for (int y = 0; y < CHUNK_HEIGHT - 1; y++) {
            for (int z = 0; z < CHUNK_WIDTH; z++) {
                // The right chunk's x = 0 cells are sampled as x = CHUNK_WIDTH, one step past this
                // chunk's +x edge.
                if (rightCellAmounts[y * CHUNK_WIDTH * CHUNK_WIDTH + z * CHUNK_WIDTH] == 0) {
                    continue;
                }
                if (rightCellAmounts[y * CHUNK_WIDTH * CHUNK_WIDTH + CHUNK_WIDTH * CHUNK_WIDTH + z * CHUNK_WIDTH] > 0) {
                    continue;
                }
                if (!trySample9Liquid(CHUNK_WIDTH, y, z, grid, ref sample2)) {
                    continue;
                }
                tryAddWaterfallTop(grid, sample2, waterfallTops);
            }
        }
        // z == CHUNK_WIDTH - 1
        byte[] nearCellAmounts = grid.near.cellAmounts;
        for (int y = 0; y < CHUNK_HEIGHT - 1; y++) {
            for (int x = 0; x < CHUNK_WIDTH; x++) {
                // The near chunk's z = CHUNK_WIDTH - 1 row starts CHUNK_WIDTH*(CHUNK_WIDTH - 1) =
                // 992 entries into each layer; it is sampled as z = -1.
                if (nearCellAmounts[
                        x
                        + y * CHUNK_WIDTH * CHUNK_WIDTH
                        + CHUNK_WIDTH * (CHUNK_WIDTH - 1)
                ] == 0) {
                    continue;
                }
                if (nearCellAmounts[
                        x +
                        y * CHUNK_WIDTH * CHUNK_WIDTH +
                        CHUNK_WIDTH * CHUNK_WIDTH +
                        CHUNK_WIDTH * (CHUNK_WIDTH - 1)
                ] > 0) {
                    continue;
                }
                if (!trySample9Liquid(x, y, -1, grid, ref sample2)) {
                    continue;
                }
                tryAddWaterfallTop(grid, sample2, waterfallTops);
            }
        }

        // z == 0
        byte[] farCellAmounts = grid.far.cellAmounts;
        for (int y = 0; y < CHUNK_HEIGHT - 1; y++) {
            for (int x = 0; x < CHUNK_WIDTH; x++) {
                // The far chunk's z = 0 row starts each layer at offset x and is sampled as z =
                // CHUNK_WIDTH.
                if (farCellAmounts[
                        x +
                        y * CHUNK_WIDTH * CHUNK_WIDTH
                ] == 0) {
                    continue;
                }
                if (farCellAmounts[
                        x
                        + y * CHUNK_WIDTH * CHUNK_WIDTH
                        + CHUNK_WIDTH * CHUNK_WIDTH
                ] > 0) {
                    continue;
                }
                if (!trySample9Liquid(x, y, CHUNK_WIDTH, grid, ref sample2)) {
                    continue;
                }
                tryAddWaterfallTop(grid, sample2, waterfallTops);
            }
        }
    }

    /// <summary>
    /// Undoes markWaterfalls for the spans it recorded: flags, section, and each side's top Y,
    /// bottom Y and depth are zeroed from yBot up to yTop in each recorded column. Resetting only
    /// these spans spares each build from clearing whole padded arrays of 34*34*256 = 295,936
    /// entries. The list is emptied at the end so each span is cleared once.
    /// </summary>
    void clearWaterfalls(List<WaterfallSectionToClear> waterfallSectionsToClear) {
        foreach (var cell in waterfallSectionsToClear) {
            // Starts at the span's lowest cell; each step adds one padded layer, 34*34 = 1156, to
            // move up one y.
            int byteIdx = cell.x + 1 + cell.yBot * CHUNK_WIDTH_PLUS_2 * CHUNK_WIDTH_PLUS_2 + (cell.z + 1) * CHUNK_WIDTH_PLUS_2;
            for (int y = cell.yBot; y <= cell.yTop; y++) {
                waterfallFlags[byteIdx] = 0;
                waterfallSections[byteIdx] = WaterfallSection.None;
                byteIdx += CHUNK_WIDTH_PLUS_2 * CHUNK_WIDTH_PLUS_2;
            }
            // Recomputed from yBot for each side array, because the loop above left byteIdx one
            // layer past yTop.
            for(int i = 0; i < waterfallTopYs.Length; i++) {
                byteIdx = cell.x + 1 + cell.yBot * CHUNK_WIDTH_PLUS_2 * CHUNK_WIDTH_PLUS_2 + (cell.z + 1) * CHUNK_WIDTH_PLUS_2;
                byte[] arr = waterfallTopYs[i];
                for (int y = cell.yBot; y <= cell.yTop; y++) {
                    arr[byteIdx] = 0;
                    byteIdx += CHUNK_WIDTH_PLUS_2 * CHUNK_WIDTH_PLUS_2;
                }
            }
            for (int i = 0; i < waterfallBotYs.Length; i++) {
                byteIdx = cell.x + 1 + cell.yBot * CHUNK_WIDTH_PLUS_2 * CHUNK_WIDTH_PLUS_2 + (cell.z + 1) * CHUNK_WIDTH_PLUS_2;
                byte[] arr = waterfallBotYs[i];
                for (int y = cell.yBot; y <= cell.yTop; y++) {
                    arr[byteIdx] = 0;
                    byteIdx += CHUNK_WIDTH_PLUS_2 * CHUNK_WIDTH_PLUS_2;
                }
            }
            for (int i = 0; i < waterfallDepths.Length; i++) {
                byteIdx = cell.x + 1 + cell.yBot * CHUNK_WIDTH_PLUS_2 * CHUNK_WIDTH_PLUS_2 + (cell.z + 1) * CHUNK_WIDTH_PLUS_2;
                byte[] arr = waterfallDepths[i];
                for (int y = cell.yBot; y <= cell.yTop; y++) {
                    arr[byteIdx] = 0;
                    byteIdx += CHUNK_WIDTH_PLUS_2 * CHUNK_WIDTH_PLUS_2;
                }
            }
        }
        waterfallSectionsToClear.Clear();
    }

    /// <summary>
    /// For each top, walks down its column from top.y, writing at each cell the top's bits ORed
    /// with bits already there and top.y into each flagged side's top-Y array. The walk stops at
    /// the first cell whose cell below is solid or holds 255, which is marked Bottom; the cells
    /// above it are Top, then Middle. Example: a top at y = 10 over solid at y = 7 marks 10 Top, 9
    /// Middle and 8 Bottom, giving depth 3 and yBot 8, and queues the span 8..10 for
    /// clearWaterfalls.
    /// </summary>
    void markWaterfalls(
        LiquidChunk9Grid grid,
        List<WaterfallTop> waterfallTops,
        byte[] waterfallFlags,
        byte[][] waterfallTopYs,
        byte[][] waterfallBotYs,
        byte[][] waterfallDepths
    ) {
        int cellStride = CHUNK_WIDTH_PLUS_2 * CHUNK_WIDTH_PLUS_2;
        bool hitTop;
        foreach (WaterfallTop top in waterfallTops) {
            hitTop = false;
            WaterfallSection section = WaterfallSection.Top;
            byte mergedFlags = top.flags;
            byte depth = 0;
            var buildCell = new WaterfallSectionToClear() {
                x = top.x,
                z = top.z,
                yTop = top.y,
            };
            // Padded index of the top cell; top.x and top.z are -1 or CHUNK_WIDTH for tops taken
            // from a neighbouring chunk's edge.
            int byteIdx = top.x + 1 + top.y * CHUNK_WIDTH_PLUS_2 * CHUNK_WIDTH_PLUS_2 + (top.z + 1) * CHUNK_WIDTH_PLUS_2;
            int flagStartByteIdx = byteIdx;
            for (int y = top.y; y >= 0; y--) {
                byte expandedTopY = (byte) top.y;
                buildCell.yBot = y;
                if(hitTop) {
                    mergedFlags = 0;
                    expandedTopY = 0;
                } else {
                    // ORing keeps the bits of falls marked earlier that pass through the same
                    // cell.
                    mergedFlags |= waterfallFlags[byteIdx];
                    depth += 1;
                }
                waterfallFlags[byteIdx] = mergedFlags;
                // Side indices 1 and 0 for hasXNeg and hasXPos, 3 and 2 for hasZNeg and hasZPos,
                // the indices sideToSideIdx gives for bits 2, 1, 8 and 4.
                if (top.hasXNeg) {
                    waterfallTopYs[1][byteIdx] = expandedTopY;
                }
                if(top.hasXPos) {
                    waterfallTopYs[0][byteIdx] = expandedTopY;
                }
                if (top.hasZNeg) {
                    waterfallTopYs[3][byteIdx] = expandedTopY;
                }
                if(top.hasZPos) {
                    waterfallTopYs[2][byteIdx] = expandedTopY;
                }
                LiquidSample sample = grid.sampleLiquid(top.x, y - 1, top.z);
                if (sample.isSolid || sample.liquidAmount == 255f) {
                    waterfallSections[byteIdx] = WaterfallSection.Bottom;
                    break;
                } else {
                    // The first cell becomes Top and later cells Middle; a fall only one cell tall
                    // hits the break first and is marked Bottom, so it gets no Top geometry.
                    waterfallSections[byteIdx] = section;
                    section = WaterfallSection.Middle;
                }
                byteIdx -= cellStride;
            }
            // yBot is the last y the loop reached: the Bottom cell, or 0 if the walk reached the
            // floor without breaking.
            if (top.hasXNeg) {
                waterfallDepths[1][flagStartByteIdx] = depth;
                waterfallBotYs[1][flagStartByteIdx] = (byte) buildCell.yBot;
            }
            if(top.hasXPos) {
                waterfallDepths[0][flagStartByteIdx] = depth;
                waterfallBotYs[0][flagStartByteIdx] = (byte) buildCell.yBot;
            }
            if (top.hasZNeg) {
                waterfallDepths[3][flagStartByteIdx] = depth;
                waterfallBotYs[3][flagStartByteIdx] = (byte) buildCell.yBot;
            }
            if(top.hasZPos) {
                waterfallDepths[2][flagStartByteIdx] = depth;
                waterfallBotYs[2][flagStartByteIdx] = (byte) buildCell.yBot;
            }
            waterfallSectionsToClear.Add(buildCell);
        }
    }

    /// <summary>
    /// Direct-array path for cells clear of the chunk's sides, top and floor: reads the center
    /// chunk with fixed offsets (±1 in x, ±CHUNK_WIDTH in z, ±CHUNK_WIDTH*CHUNK_WIDTH in y). It
    /// fills the cell, its six face neighbours, twelve edge neighbours and the four upper corners.
    /// It returns false, so the caller drops the cell, when all six face neighbours are full, or
    /// when the second test below finds the cell boxed in.
    /// </summary>
    bool trySample9LiquidCenterChunk(
        int cell,
        int x,
        int y,
        int z,
        LiquidChunk9Grid nineGrid,
        ref Liquid9Sample sample
    ) {
        LiquidChunk9Grid.ChunkData center = nineGrid.center;
        sample.xNeg.typeIdx = center.cellContents[cell - 1];
        sample.xNeg.amount = center.cellAmounts[cell - 1];
        sample.center.typeIdx = center.cellContents[cell];
        sample.center.amount = center.cellAmounts[cell];
        sample.xPos.typeIdx = center.cellContents[cell + 1];
        sample.xPos.amount = center.cellAmounts[cell + 1];
        sample.yNeg.typeIdx = center.cellContents[cell - CHUNK_WIDTH * CHUNK_WIDTH];
        sample.yNeg.amount = center.cellAmounts[cell - CHUNK_WIDTH * CHUNK_WIDTH];
        sample.yPos.typeIdx = center.cellContents[cell + CHUNK_WIDTH * CHUNK_WIDTH];
        sample.yPos.amount = center.cellAmounts[cell + CHUNK_WIDTH * CHUNK_WIDTH];
        sample.zNeg.typeIdx = center.cellContents[cell - CHUNK_WIDTH];
        sample.zNeg.amount = center.cellAmounts[cell - CHUNK_WIDTH];
        sample.zPos.typeIdx = center.cellContents[cell + CHUNK_WIDTH];
        sample.zPos.amount = center.cellAmounts[cell + CHUNK_WIDTH];

        // This returns before any isSolid flag is written, so those flags still hold the previous
        // cell's values; the caller adds no sample when false comes back.
        if (
            sample.xPos.amount == 255 &&
            sample.xNeg.amount == 255 &&
            sample.zPos.amount == 255 &&
            sample.zNeg.amount == 255 &&
            sample.yPos.amount == 255 &&
            sample.yNeg.amount == 255
        ) {
            return false;
        }
        sample.yPoszPos.amount = center.cellAmounts[cell + CHUNK_WIDTH * CHUNK_WIDTH + CHUNK_WIDTH];
        sample.xNegyPos.amount = center.cellAmounts[cell - 1 + CHUNK_WIDTH * CHUNK_WIDTH];
        sample.xPosyPos.amount = center.cellAmounts[cell + 1 + CHUNK_WIDTH * CHUNK_WIDTH];
        sample.yPoszNeg.amount = center.cellAmounts[cell + CHUNK_WIDTH * CHUNK_WIDTH - CHUNK_WIDTH];
        sample.xNegzPos.amount = center.cellAmounts[cell - 1 + CHUNK_WIDTH];
        sample.xPoszPos.amount = center.cellAmounts[cell + 1 + CHUNK_WIDTH];
        sample.xNegzNeg.amount = center.cellAmounts[cell - 1 - CHUNK_WIDTH];
        sample.xPoszNeg.amount = center.cellAmounts[cell + 1 - CHUNK_WIDTH];
        sample.yNegzPos.amount = center.cellAmounts[cell - CHUNK_WIDTH * CHUNK_WIDTH + CHUNK_WIDTH];
        sample.xNegyNeg.amount = center.cellAmounts[cell - 1 - CHUNK_WIDTH * CHUNK_WIDTH];
        sample.xPosyNeg.amount = center.cellAmounts[cell + 1 - CHUNK_WIDTH * CHUNK_WIDTH];
        sample.yNegzNeg.amount = center.cellAmounts[cell - CHUNK_WIDTH * CHUNK_WIDTH - CHUNK_WIDTH];
        sample.xPosyPoszPos.amount = center.cellAmounts[cell + 1 + CHUNK_WIDTH * CHUNK_WIDTH + CHUNK_WIDTH];
        sample.xNegyPoszPos.amount = center.cellAmounts[cell - 1 + CHUNK_WIDTH * CHUNK_WIDTH + CHUNK_WIDTH];
        sample.xPosyPoszNeg.amount = center.cellAmounts[cell + 1 + CHUNK_WIDTH * CHUNK_WIDTH - CHUNK_WIDTH];
        sample.xNegyPoszNeg.amount = center.cellAmounts[cell - 1 + CHUNK_WIDTH * CHUNK_WIDTH - CHUNK_WIDTH];

        sample.yPoszPos.typeIdx = center.cellContents[cell + CHUNK_WIDTH * CHUNK_WIDTH + CHUNK_WIDTH];
        sample.xNegyPos.typeIdx = center.cellContents[cell - 1 + CHUNK_WIDTH * CHUNK_WIDTH];
        sample.xPosyPos.typeIdx = center.cellContents[cell + 1 + CHUNK_WIDTH * CHUNK_WIDTH];
        sample.yPoszNeg.typeIdx = center.cellContents[cell + CHUNK_WIDTH * CHUNK_WIDTH - CHUNK_WIDTH];
        sample.xNegzPos.typeIdx = center.cellContents[cell - 1 + CHUNK_WIDTH];
        sample.xPoszPos.typeIdx = center.cellContents[cell + 1 + CHUNK_WIDTH];
        sample.xNegzNeg.typeIdx = center.cellContents[cell - 1 - CHUNK_WIDTH];
        sample.xPoszNeg.typeIdx = center.cellContents[cell + 1 - CHUNK_WIDTH];
        sample.yNegzPos.typeIdx = center.cellContents[cell - CHUNK_WIDTH * CHUNK_WIDTH + CHUNK_WIDTH];
        sample.xNegyNeg.typeIdx = center.cellContents[cell - 1 - CHUNK_WIDTH * CHUNK_WIDTH];
        sample.xPosyNeg.typeIdx = center.cellContents[cell + 1 - CHUNK_WIDTH * CHUNK_WIDTH];
        sample.yNegzNeg.typeIdx = center.cellContents[cell - CHUNK_WIDTH * CHUNK_WIDTH - CHUNK_WIDTH];
        sample.xPosyPoszPos.typeIdx = center.cellContents[cell + 1 + CHUNK_WIDTH * CHUNK_WIDTH + CHUNK_WIDTH];
        sample.xNegyPoszPos.typeIdx = center.cellContents[cell - 1 + CHUNK_WIDTH * CHUNK_WIDTH + CHUNK_WIDTH];
        sample.xPosyPoszNeg.typeIdx = center.cellContents[cell + 1 + CHUNK_WIDTH * CHUNK_WIDTH - CHUNK_WIDTH];
        sample.xNegyPoszNeg.typeIdx = center.cellContents[cell - 1 + CHUNK_WIDTH * CHUNK_WIDTH - CHUNK_WIDTH];

        sample.yPoszPos.isSolid = center.terrain[cell + CHUNK_WIDTH * CHUNK_WIDTH + CHUNK_WIDTH] > 0;
        sample.xNegyPos.isSolid = center.terrain[cell - 1 + CHUNK_WIDTH * CHUNK_WIDTH] > 0;
        sample.yPos.isSolid = center.terrain[cell + CHUNK_WIDTH * CHUNK_WIDTH] > 0;
        sample.xPosyPos.isSolid = center.terrain[cell + 1 + CHUNK_WIDTH * CHUNK_WIDTH] > 0;
        sample.yPoszNeg.isSolid = center.terrain[cell + CHUNK_WIDTH * CHUNK_WIDTH - CHUNK_WIDTH] > 0;
        sample.xNegzPos.isSolid = center.terrain[cell - 1 + CHUNK_WIDTH] > 0;
        sample.zPos.isSolid = center.terrain[cell + CHUNK_WIDTH] > 0;
        sample.xPoszPos.isSolid = center.terrain[cell + 1 + CHUNK_WIDTH] > 0;
        sample.xNeg.isSolid = center.terrain[cell - 1] > 0;
        sample.center.isSolid = center.terrain[cell] > 0;
        sample.xPos.isSolid = center.terrain[cell + 1] > 0;
        sample.xNegzNeg.isSolid = center.terrain[cell - 1 - CHUNK_WIDTH] > 0;
        sample.zNeg.isSolid = center.terrain[cell - CHUNK_WIDTH] > 0;
        sample.xPoszNeg.isSolid = center.terrain[cell + 1 - CHUNK_WIDTH] > 0;
        sample.yNegzPos.isSolid = center.terrain[cell - CHUNK_WIDTH * CHUNK_WIDTH + CHUNK_WIDTH] > 0;
        sample.xNegyNeg.isSolid = center.terrain[cell - 1 - CHUNK_WIDTH * CHUNK_WIDTH] > 0;
        sample.yNeg.isSolid = center.terrain[cell - CHUNK_WIDTH * CHUNK_WIDTH] > 0;
        sample.xPosyNeg.isSolid = center.terrain[cell + 1 - CHUNK_WIDTH * CHUNK_WIDTH] > 0;
        sample.yNegzNeg.isSolid = center.terrain[cell - CHUNK_WIDTH * CHUNK_WIDTH - CHUNK_WIDTH] > 0;
        sample.xPosyPoszPos.isSolid = center.terrain[cell + 1 + CHUNK_WIDTH * CHUNK_WIDTH + CHUNK_WIDTH] > 0;
        sample.xNegyPoszPos.isSolid = center.terrain[cell - 1 + CHUNK_WIDTH * CHUNK_WIDTH + CHUNK_WIDTH] > 0;
        sample.xPosyPoszNeg.isSolid = center.terrain[cell + 1 + CHUNK_WIDTH * CHUNK_WIDTH - CHUNK_WIDTH] > 0;
        sample.xNegyPoszNeg.isSolid = center.terrain[cell - 1 + CHUNK_WIDTH * CHUNK_WIDTH - CHUNK_WIDTH] > 0;

        sample.x = x;
        sample.y = y;
        sample.z = z;

        // The cell above and the edge cells beside it only need to be solid or hold some liquid,
        // while the horizontal diagonals and lower edge cells must be solid or full.
        if (
            sample.yPos.isSolidOrHasLiquid() &&
            sample.yPoszPos.isSolidOrHasLiquid() &&
            sample.xNegyPos.isSolidOrHasLiquid() &&
            sample.xPosyPos.isSolidOrHasLiquid() &&
            sample.yPoszNeg.isSolidOrHasLiquid() &&
            sample.xNegzPos.isSolidOrFull() &&
            sample.xPoszPos.isSolidOrFull() &&
            sample.xNegzNeg.isSolidOrFull() &&
            sample.xPoszNeg.isSolidOrFull() &&
            sample.yNegzPos.isSolidOrFull() &&
            sample.xNegyNeg.isSolidOrFull() &&
            sample.xPosyNeg.isSolidOrFull() &&
            sample.yNegzNeg.isSolidOrFull()
        ) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// General path through nineGrid.sampleLiquid, used near chunk sides and for the out-of-chunk
    /// cells of gatherWaterfallTops. At the top layer the nine upper reads become empty, non-solid
    /// cells, and at y = 0 the five lower reads become solid cells with amount 0, so a fall cannot
    /// start above the world floor. These fixed values are not read through sampleLiquid and never
    /// change the enclosure flag.
    /// </summary>
    bool trySample9Liquid(
        int x,
        int y,
        int z,
        LiquidChunk9Grid nineGrid,
        ref Liquid9Sample sample
    ) {
        // sampleLiquid clears this flag when a read is neither solid nor full liquid. The return
        // value inverts it, so true means the cell is not enclosed.
        bool sampleIsInBounds = true;
        if (y >= CHUNK_HEIGHT - 1) {
            sample.yPoszPos = new() { typeIdx = 0, amount = 0, isSolid = false };
            sample.xNegyPos = new() { typeIdx = 0, amount = 0, isSolid = false };
            sample.yPos = new() { typeIdx = 0, amount = 0, isSolid = false };
            sample.xPosyPos = new() { typeIdx = 0, amount = 0, isSolid = false };
            sample.yPoszNeg = new() { typeIdx = 0, amount = 0, isSolid = false };
            sample.xPosyPoszPos = new() { typeIdx = 0, amount = 0, isSolid = false };
            sample.xNegyPoszPos = new() { typeIdx = 0, amount = 0, isSolid = false };
            sample.xPosyPoszNeg = new() { typeIdx = 0, amount = 0, isSolid = false };
            sample.xNegyPoszNeg = new() { typeIdx = 0, amount = 0, isSolid = false };
        } else {
            sample.yPoszPos = nineGrid.sampleLiquid(x, y + 1, z + 1, ref sampleIsInBounds);
            sample.xNegyPos = nineGrid.sampleLiquid(x - 1, y + 1, z, ref sampleIsInBounds);
            sample.yPos = nineGrid.sampleLiquid(x, y + 1, z, ref sampleIsInBounds);
            sample.xPosyPos = nineGrid.sampleLiquid(x + 1, y + 1, z, ref sampleIsInBounds);
            sample.yPoszNeg = nineGrid.sampleLiquid(x, y + 1, z - 1, ref sampleIsInBounds);
            sample.xPosyPoszPos = nineGrid.sampleLiquid(x + 1, y + 1, z + 1, ref sampleIsInBounds);
            sample.xNegyPoszPos = nineGrid.sampleLiquid(x - 1, y + 1, z + 1, ref sampleIsInBounds);
            sample.xPosyPoszNeg = nineGrid.sampleLiquid(x + 1, y + 1, z - 1, ref sampleIsInBounds);
            sample.xNegyPoszNeg = nineGrid.sampleLiquid(x - 1, y + 1, z - 1, ref sampleIsInBounds);
        }
        sample.xNegzPos = nineGrid.sampleLiquid(x - 1, y, z + 1, ref sampleIsInBounds);
        sample.zPos = nineGrid.sampleLiquid(x, y, z + 1, ref sampleIsInBounds);
        sample.xPoszPos = nineGrid.sampleLiquid(x + 1, y, z + 1, ref sampleIsInBounds);
        sample.xNeg = nineGrid.sampleLiquid(x - 1, y, z, ref sampleIsInBounds);
        sample.center = nineGrid.sampleLiquid(x, y, z, ref sampleIsInBounds);
        sample.xPos = nineGrid.sampleLiquid(x + 1, y, z, ref sampleIsInBounds);
        sample.xNegzNeg = nineGrid.sampleLiquid(x - 1, y, z - 1, ref sampleIsInBounds);
        sample.zNeg = nineGrid.sampleLiquid(x, y, z - 1, ref sampleIsInBounds);
        sample.xPoszNeg = nineGrid.sampleLiquid(x + 1, y, z - 1, ref sampleIsInBounds);
        if (y >= 1) {
            sample.yNegzPos = nineGrid.sampleLiquid(x, y - 1, z + 1, ref sampleIsInBounds);
            sample.xNegyNeg = nineGrid.sampleLiquid(x - 1, y - 1, z, ref sampleIsInBounds);
            sample.yNeg = nineGrid.sampleLiquid(x, y - 1, z, ref sampleIsInBounds);
            sample.xPosyNeg = nineGrid.sampleLiquid(x + 1, y - 1, z, ref sampleIsInBounds);
            sample.yNegzNeg = nineGrid.sampleLiquid(x, y - 1, z - 1, ref sampleIsInBounds);
        } else {
            sample.yNegzPos = new() { amount = 0, isSolid = true};
            sample.xNegyNeg = new() { amount = 0, isSolid = true};
            sample.yNeg = new() { amount = 0, isSolid = true};
            sample.xPosyNeg = new() { amount = 0, isSolid = true};
            sample.yNegzNeg = new() { amount = 0, isSolid = true};
        }
        sample.x = x;
        sample.y = y;
        sample.z = z;
        // gatherLiquidSamples uses this result as an include test, so border cells enclosed by
        // solid or full liquid are dropped.
        return !sampleIsInBounds;
    }

    /// <summary>
    /// Walks the center chunk in index order (y, then z, then x), so the running counter equals x +
    /// z*32 + y*1024 without recomputing it. Each non-zero cell is listed and its depth is 1 plus
    /// the depth of the cell below; an empty cell stores 0 and breaks the run. Example: liquid at y
    /// = 4, 5 and 6 over an empty y = 3 gives depths 1, 2 and 3. Layers are visited bottom up, so
    /// the cell below is always written before it is read.
    /// </summary>
    void gatherLiquidCells(
        LiquidChunk9Grid nineGrid,
        List<LiquidBevelCell> liquidCells
    ) {
        liquidCells.Clear();
        byte[] cellAmounts = nineGrid.center.cellAmounts;
        int cell = 0;
        for(int y = 0; y < CHUNK_HEIGHT; y++) {
            for(int z = 0; z < CHUNK_WIDTH; z++) {
                for(int x = 0; x < CHUNK_WIDTH; x++) {
                    if (cellAmounts[cell] == 0) {
                        // Amounts of 0 have no unit height
                        depthsArray[cell] = 0f;
                        cell += 1;
                        continue;
                    }
                    if (y == 0) {
                        depthsArray[cell] = 1f;
                    } else {
                        depthsArray[cell] = 1f + depthsArray[cell - CHUNK_WIDTH * CHUNK_WIDTH];
                    }
                    liquidCells.Add(new LiquidBevelCell {
                        x = x,
                        y = y,
                        z = z,
                        cell = cell
                    });
                    cell += 1;
                }
            }
        }
    }

    /// <summary>
    /// Picks the sampling path per cell: x and z in 2..30 with y in 2..254 use the direct-array
    /// path, all other cells the general one, whose reads can cross into neighbouring chunks. Both
    /// return false for cells to drop. sample is one value refilled in place for every cell.
    /// </summary>
    void gatherLiquidSamples(
        LiquidChunk9Grid nineGrid,
        List<LiquidBevelCell> liquidCells,
        List<Liquid9Sample> liquidSamples
    ) {
        liquidSamples.Clear();
        Liquid9Sample sample = default;
        foreach(LiquidBevelCell cell in liquidCells) {
            if (cell.x > 1 
                && cell.x < CHUNK_WIDTH - 1 
                && cell.y > 1
                && cell.y < CHUNK_HEIGHT - 1 
                && cell.z > 1 
                && cell.z < CHUNK_WIDTH - 1
            ) {
                if (!trySample9LiquidCenterChunk(cell.cell, cell.x, cell.y, cell.z, nineGrid, ref sample)) {
                    continue;
                }
                liquidSamples.Add(sample);
                continue;
            }
            if (!trySample9Liquid(cell.x, cell.y, cell.z, nineGrid, ref sample)) {
                continue;
            }
            liquidSamples.Add(sample);
        }
    }

    /// <summary>
    /// Height of one top-surface corner from the four cells that share it. When any of the four
    /// cells above the corner is solid and the first three amounts are all 255, it returns 0.9999
    /// directly. Otherwise it averages the amounts of the open cells that hold liquid and scales
    /// the mean through calculateHeightFromLiquidAmount. Example: open cells holding 255 and 128,
    /// one empty cell and one solid cell give 383 / 2 = 191.5, so the corner sits at 0.751 *
    /// maxCellHeight; with no contributing cell the result is 0.
    /// </summary>
    float calculateCornerHeight(
        byte amount0,
        bool isSolid0,
        byte amount1,
        bool isSolid1,
        byte amount2,
        bool isSolid2,
        byte amount3,
        bool isSolid3,
        bool isAboveSolid1,
        bool isAboveSolid2,
        bool isAboveSolid3,
        bool isAboveSolid4
    ) {
        if ((isAboveSolid1 || isAboveSolid2 || isAboveSolid3 || isAboveSolid4) && amount0 == 255 && amount1 == 255 && amount2 == 255) {
            return 0.9999f;
        }
        float sum = 0f;
        float samples = 0f;
        bool ignoreSurfaceLevelRules = false;
        if ((!isSolid0 && amount0 > 0) || ignoreSurfaceLevelRules) {
            sum += amount0;
            samples++;
        }

        if ((!isSolid1 && amount1 > 0) || ignoreSurfaceLevelRules) {
            sum += amount1;
            samples++;
        }

        if ((!isSolid2 && amount2 > 0) || ignoreSurfaceLevelRules) {
            sum += amount2;
            samples++;
        }

        if ((!isSolid3 && amount3 > 0) || ignoreSurfaceLevelRules) {
            sum += amount3;
            samples++;
        }

        if (samples == 0f) {
            return 0f;
        }
        return calculateHeightFromLiquidAmount(sum / samples);
    }

    /// <summary>
    /// Adds to the waterfall builder, which stays separate from the surface until the builders are
    /// merged at the end of mesh. Depth is stored divided by 255 and the type index with 0.5 added;
    /// normal and flow stay zero.
    /// </summary>
    public int addWaterfallVertex(
        Vector3 pos,
        float trimMask,
        float depth,
        float waterfallTopY,
        float waterfallBotY,
        float waterfallOpacity,
        byte liquidTypeIdx
    ) {
        return waterfallMeshBuilder.addVertex(new() {
            position = pos,
            trimMask = trimMask,
            depth = depth / 255f,
            waterfallTopY = waterfallTopY,
            waterfallBotY = waterfallBotY,
            waterfallOpacity = waterfallOpacity,
            liquidTypeIdx = liquidTypeIdx + 0.5f
        });
    }

    /// <summary>
    /// Surface counterpart of addWaterfallVertex with waterfallBotY fixed at 255. depth comes from
    /// depthsArray, so a cell topping a run of 51 liquid cells stores 51 / 255 = 0.2.
    /// </summary>
    public int addVertex(
        Vector3 pos,
        float trimMask,
        float depth,
        float waterfallTopY,
        float waterfallOpacity,
        byte liquidTypeIdx
    ) {
        return meshBuilder.addVertex(new() {
            position = pos,
            trimMask = trimMask,
            depth = depth / 255f,
            waterfallTopY = waterfallTopY,
            waterfallBotY = 255f,
            waterfallOpacity = waterfallOpacity,
            liquidTypeIdx = liquidTypeIdx + 0.5f,
        });
    }

    /// <summary>
    /// Four-index quad on the surface builder; waterfall quads go to waterfallMeshBuilder directly.
    /// </summary>
    void triangulate(int i0, int i1, int i2, int i3) {
        meshBuilder.triangulate(i0, i1, i2, i3);
    }

#region MESH REBUILD
    /// <summary>
    /// Builds everything for one of the cell's four vertical sides in a local frame where zAxis
    /// points out through that side, yAxis up and xAxis along it. The caller maps world neighbours
    /// into this frame: the zPos arguments describe the cell at the -xAxis end of the face, the
    /// zNeg arguments the cell at its +xAxis end, and liquidHeight0 and liquidHeight1 are the
    /// surface heights at the -xAxis and +xAxis ends. It first builds the sheet for the Top cell of
    /// a fall on this side, then an optional lip over a solid neighbour and the side quad.
    /// </summary>
    void rebuildHorizontalFace(
        int cell,
        int x,
        int y,
        int z,
        byte liquidAmount,
        byte liquidTypeIdx,
        float depth,
        bool xPosIsLiquid,
        bool yPosIsLiquid,
        bool xPosYPosIsLiquid,
        bool xPosIsSolid,
        bool xPosZPosIsLiquid,
        bool xPosZPosIsSolid,
        bool xPosZNegIsLiquid,
        bool xPosZNegIsSolid,
        bool isCellAboveBehindWaterfallFull,
        WaterfallSection waterfallSection,
        bool yNegIsSolid,
        float liquidHeight0,
        float liquidHeight1,
        float waterfallHeight0,
        float waterfallHeight1,
        WaterFallSides waterfallSide,
        byte centerWaterfallFlags,
        byte xPosWaterfallFlags,
        byte zPosWaterfallFlags,
        WaterfallSection zPosWaterfallSection,
        byte zNegWaterfallFlags,
        WaterfallSection zNegWaterfallSection,
        Vector3 bottomCenterPoint,
        Vector3 xAxis,
        Vector3 yAxis,
        Vector3 zAxis
    ) {
        // The side's WaterFallSides value is tested as a bit mask against the cell's merged flags.
        bool cellHasWaterfall = (((byte)waterfallSide) & centerWaterfallFlags) != 0;
        byte waterfallTopY = sampleWaterfallTopY(waterfallSide, x, y, z);
        byte waterfallBotY = sampleWaterfallBotY(waterfallSide, x, y, z);
        if (cellHasWaterfall) {
            // A neighbour along the face without the same side bit means the sheet ends at that
            // edge, which then gets squeezed inwards, a 0.97 trim mask and a closing wall.
            bool zPosIsSolidEdge = (((byte) waterfallSide) & zPosWaterfallFlags) == 0;
            float zPosIsSolidEdgeMask = zPosIsSolidEdge ? 1f : 0f;

            bool zNegIsSolidEdge = (((byte) waterfallSide) & zNegWaterfallFlags) == 0;
            float zNegIsSolidEdgeMask = zNegIsSolidEdge ? 1f : 0f;

            if (waterfallSection == WaterfallSection.Top) {
                // Depth was stored only on the fall's top cell, which is this cell, since the
                // section is Top.
                byte depth2 = sampleWaterfallDepth(waterfallSide, x, y, z);
                float zNegSqueezeMask1 = zNegIsSolidEdge ? tuning.waterfallEdgeSqueeze1 : 0f;
                float zNegSqueezeMask2 = zNegIsSolidEdge ? tuning.waterfallEdgeSqueeze2 : 0f;

                float zPosSqueezeMask1 = zPosIsSolidEdge ? tuning.waterfallEdgeSqueeze1 : 0f;
                float zPosSqueezeMask2 = zPosIsSolidEdge ? tuning.waterfallEdgeSqueeze2 : 0f;

                Vector2 botCornerOffset = tuning.waterfallFrontBottomCornerOffset;
                Vector2 topCornerOffset = tuning.waterfallFrontTopCornerOffset;
                // With a full cell above on the -zAxis side, the sheet starts at full height and
                // both corner rows move 0.16 further along zAxis. The top corner's vertical offset
                // is folded into the bottom corner, keeping the gap between them: offsets of -0.2
                // and 0.1 become -0.3 and 0.
                if(isCellAboveBehindWaterfallFull) {
                    waterfallHeight0 = 1f;
                    waterfallHeight1 = 1f;
                    botCornerOffset.x += 0.16f;
                    topCornerOffset.x += 0.16f;
                    botCornerOffset.y -= topCornerOffset.y;
                    topCornerOffset.y = 0f;
                }

                // First set: the visible front at the surface heights, with squeezes scaled by
                // waterfallFrontSqueezeMultiplier and trim masks of 0.97 on solid edges.
                buildWaterfallFrontVertices(
                    liquidTypeIdx,
                    bottomCenterPoint,
                    xAxis,
                    yAxis,
                    zAxis,
                    waterfallHeight0,
                    waterfallHeight1,
                    waterfallTopY,
                    waterfallBotY,
                    depth2,
                    botCornerOffset,
                    topCornerOffset,
                    zNegSqueezeMask1 * tuning.waterfallFrontSqueezeMultiplier,
                    zPosSqueezeMask1 * tuning.waterfallFrontSqueezeMultiplier,
                    zNegSqueezeMask2 * tuning.waterfallFrontSqueezeMultiplier,
                    zPosSqueezeMask2 * tuning.waterfallFrontSqueezeMultiplier,
                    zPosIsSolidEdgeMask * 0.97f,
                    zNegIsSolidEdgeMask * 0.97f,
                    waterfallTopVertices
                );

                // Second set: the same outline at height 0 with unscaled squeezes and no trim; the
                // edge walls join it to the first set.
                buildWaterfallFrontVertices(
                    liquidTypeIdx,
                    bottomCenterPoint,
                    xAxis,
                    yAxis,
                    zAxis,
                    0f,
                    0f,
                    waterfallTopY,
                    waterfallBotY,
                    depth2,
                    botCornerOffset,
                    topCornerOffset,
                    zNegSqueezeMask1,
                    zPosSqueezeMask1,
                    zNegSqueezeMask2,
                    zPosSqueezeMask2,
                    0f,
                    0f,
                    waterfallBotVertices
                );

                // The first set goes to the eight-index overload in two halves, the right column
                // with the midpoints and then the left column with the midpoints; the second set
                // is drawn as three plain quads over rows 0-1 through 6-7.
                waterfallMeshBuilder.triangulate(
                    waterfallTopVertices[8],
                    waterfallTopVertices[9],
                    waterfallTopVertices[1],
                    waterfallTopVertices[3],
                    waterfallTopVertices[10],
                    waterfallTopVertices[5],
                    waterfallTopVertices[11],
                    waterfallTopVertices[7]
                );
                waterfallMeshBuilder.triangulate(
                    waterfallTopVertices[0],
                    waterfallTopVertices[2],
                    waterfallTopVertices[8],
                    waterfallTopVertices[9],
                    waterfallTopVertices[4],
                    waterfallTopVertices[10],
                    waterfallTopVertices[6],
                    waterfallTopVertices[11]
                );
                waterfallMeshBuilder.triangulate(
                    waterfallBotVertices[0],
                    waterfallBotVertices[1],
                    waterfallBotVertices[2],
                    waterfallBotVertices[3]
                );
                waterfallMeshBuilder.triangulate(
                    waterfallBotVertices[2],
                    waterfallBotVertices[3],
                    waterfallBotVertices[4],
                    waterfallBotVertices[5]
                );
                waterfallMeshBuilder.triangulate(
                    waterfallBotVertices[4],
                    waterfallBotVertices[5],
                    waterfallBotVertices[6],
                    waterfallBotVertices[7]
                );
                // Each wall swaps the slots it uses for duplicates, so it must run after the quads
                // above have used the original indices; the zPos wall uses odd slots and the zNeg
                // wall even ones, so the two never share vertices.
                if(zPosIsSolidEdge) {
                    rebuildWaterfallZPosEdge(
                        waterfallTopVertices,
                        waterfallBotVertices
                    );
                }
                if(zNegIsSolidEdge) {
                    rebuildWaterfallZNegEdge(
                        waterfallTopVertices,
                        waterfallBotVertices
                    );
                }
            }

        }

        // x pos
        if (
            xPosIsLiquid
            && (!yPosIsLiquid || xPosYPosIsLiquid)
            && xPosWaterfallFlags == 0
        ) {
            // No side face when the neighbour on this side holds liquid, with either no liquid
            // above this cell or liquid above the neighbour too, and the neighbour carries no fall
            // bits.
            return;
        }
        // Liquid above fills this cell to its top, so the side reaches height 1 at both ends; a
        // fall's Bottom cell keeps its surface heights.
        if(yPosIsLiquid && waterfallSection != WaterfallSection.Bottom) {
            liquidHeight0 = 1f;
            liquidHeight1 = 1f;
        }
        // Over a solid neighbour, cells fuller than 64 of 255 that have nothing above and are in
        // no fall get a horizontal strip at the surface height reaching solidExtrusionAmount past
        // the face into the solid.
        if (xPosIsSolid && !yPosIsLiquid && waterfallSection == WaterfallSection.None && liquidAmount > 64) {
            float solidExtrusionAmount = tuning.solidExtrusionAmount;
            float solidExtrusionAmountOffset = tuning.solidExtrusionAmount;
            int extrusionV0 = addVertex(bottomCenterPoint + zAxis * 0.5f + xAxis * 0.5f + yAxis * liquidHeight1, 0f, depth, waterfallTopY, 0f, liquidTypeIdx);
            int extrusionV1 = addVertex(bottomCenterPoint + zAxis * 0.5f - xAxis * 0.5f + yAxis * liquidHeight0, 0f, depth, waterfallTopY, 0f, liquidTypeIdx);
            int extrusionV2 = addVertex(bottomCenterPoint + zAxis * (0.5f + solidExtrusionAmountOffset) + xAxis * 0.5f + yAxis * liquidHeight1, 0f, depth, waterfallTopY, 0f, liquidTypeIdx);
            int extrusionV3 = addVertex(bottomCenterPoint + zAxis * (0.5f + solidExtrusionAmount) - xAxis * 0.5f + yAxis * liquidHeight0, 0f, depth, waterfallTopY, 0f, liquidTypeIdx);
            triangulate(extrusionV0, extrusionV1, extrusionV2, extrusionV3);
        }
        // The side quad runs from the cell base to the two end heights, only for cells in no fall
        // or at a fall's Bottom. It is skipped when the neighbour is solid with liquid above, when
        // the neighbour has this side's fall bit, or when the neighbour and both cells diagonal to
        // it along the face are all solid or liquid.
        if (waterfallSection == WaterfallSection.None || waterfallSection == WaterfallSection.Bottom) {
            if (!xPosIsSolid || !yPosIsLiquid) {
                if ((((byte)waterfallSide) & xPosWaterfallFlags) == 0) {
                    if (((xPosIsSolid || xPosIsLiquid) && (xPosZPosIsSolid || xPosZPosIsLiquid) && (xPosZNegIsSolid || xPosZNegIsLiquid)) == false) {
                        int sideV0 = addVertex(bottomCenterPoint + zAxis * 0.5f - xAxis * 0.5f, 0f, depth, waterfallTopY, 0f, liquidTypeIdx);
                        int sideV1 = addVertex(bottomCenterPoint + zAxis * 0.5f + xAxis * 0.5f, 0f, depth, waterfallTopY, 0f, liquidTypeIdx);
                        int sideV2 = addVertex(bottomCenterPoint + zAxis * 0.5f - xAxis * 0.5f + yAxis * liquidHeight0, 0f, depth, waterfallTopY, 0f, liquidTypeIdx);
                        int sideV3 = addVertex(bottomCenterPoint + zAxis * 0.5f + xAxis * 0.5f + yAxis * liquidHeight1, 0f, depth, waterfallTopY, 0f, liquidTypeIdx);
                        triangulate(sideV0, sideV1, sideV2, sideV3);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Places four rows, each with a left and right vertex, on a plane near the -zAxis side of the
    /// cell, plus the midpoint of each row, and stores the twelve indices in vertices. From the
    /// bottom: a row waterfallDepth - 1 units below the cell base, the bottom-corner and top-corner
    /// rows raised and pushed by their offsets, and the top row at -0.5 with no offset. Left is the
    /// +xAxis end, using waterfallHeight1 and the left squeezes; right uses waterfallHeight0.
    /// Example: depth 3 puts the lowest row 2 units down, at the base of the fall's Bottom cell.
    /// </summary>
    void buildWaterfallFrontVertices(
        byte liquidTypeIdx,
        Vector3 bottomCenterPoint,
        Vector3 xAxis,
        Vector3 yAxis,
        Vector3 zAxis,
        float waterfallHeight0,
        float waterfallHeight1,
        float waterfallTopY,
        float waterfallBotY,
        float waterfallDepth,
        Vector2 botCornerOffset,
        Vector2 topCornerOffset,
        float leftEdgeSqueeze1,
        float rightEdgeSqueeze1,
        float leftEdgeSqueeze2,
        float rightEdgeSqueeze2,
        float zPosTrimMask,
        float zNegTrimMask,
        int[] vertices
    ) {
        Vector3 bottomLeft = bottomCenterPoint + xAxis * (0.5f - leftEdgeSqueeze2) - yAxis * (waterfallDepth - 1f) + zAxis * (-0.5f + botCornerOffset.x);
        Vector3 bottomRight = bottomCenterPoint - xAxis * (0.5f - rightEdgeSqueeze2) - yAxis * (waterfallDepth - 1f) + zAxis * (-0.5f + botCornerOffset.x);
        Vector3 botCornerLeft = bottomCenterPoint + xAxis * (0.5f - leftEdgeSqueeze2) + yAxis * (waterfallHeight1 + botCornerOffset.y) + zAxis * (-0.5f + botCornerOffset.x);
        Vector3 botCornerRight = bottomCenterPoint - xAxis * (0.5f - rightEdgeSqueeze2) + yAxis * (waterfallHeight0 + botCornerOffset.y) + zAxis * (-0.5f + botCornerOffset.x);
        Vector3 topCornerLeft = bottomCenterPoint + xAxis * (0.5f - leftEdgeSqueeze1) + yAxis * (waterfallHeight1 + topCornerOffset.y) + zAxis * (-0.5f + topCornerOffset.x);
        Vector3 topCornerRight = bottomCenterPoint - xAxis * (0.5f - rightEdgeSqueeze1) + yAxis * (waterfallHeight0 + topCornerOffset.y) + zAxis * (-0.5f + topCornerOffset.x);
        Vector3 topLeft = bottomCenterPoint + xAxis * 0.5f + yAxis * waterfallHeight1 + zAxis * -0.5f;
        Vector3 topRight = bottomCenterPoint - xAxis * 0.5f + yAxis * waterfallHeight0 + zAxis * -0.5f;
        vertices[0] = addWaterfallVertex(bottomLeft, zNegTrimMask, 0f, waterfallTopY, waterfallBotY, 1f, liquidTypeIdx);
        vertices[1] = addWaterfallVertex(bottomRight, zPosTrimMask, 0f, waterfallTopY, waterfallBotY, 1f, liquidTypeIdx);
        vertices[2] = addWaterfallVertex(botCornerLeft, zNegTrimMask, 0f, waterfallTopY, waterfallBotY, 1f, liquidTypeIdx);
        vertices[3] = addWaterfallVertex(botCornerRight, zPosTrimMask, 0f, waterfallTopY, waterfallBotY, 1f, liquidTypeIdx);
        vertices[4] = addWaterfallVertex(topCornerLeft, zNegTrimMask, 0f, waterfallTopY, waterfallBotY, 1f, liquidTypeIdx);
        vertices[5] = addWaterfallVertex(topCornerRight, zPosTrimMask, 0f, waterfallTopY, waterfallBotY, 1f, liquidTypeIdx);
        vertices[6] = addWaterfallVertex(topLeft, zNegTrimMask, 0f, waterfallTopY, waterfallBotY, 1f, liquidTypeIdx);
        vertices[7] = addWaterfallVertex(topRight, zPosTrimMask, 0f, waterfallTopY, waterfallBotY, 1f, liquidTypeIdx);
        // Midpoints carry trim mask 0, so only the outer columns take edge trim.
        vertices[8] = addWaterfallVertex((bottomLeft + bottomRight) * 0.5f, 0f, 0f, waterfallTopY, waterfallBotY, 1f, liquidTypeIdx);
        vertices[9] = addWaterfallVertex((botCornerLeft + botCornerRight) * 0.5f, 0f, 0f, waterfallTopY, waterfallBotY, 1f, liquidTypeIdx);
        vertices[10] = addWaterfallVertex((topCornerLeft + topCornerRight) * 0.5f, 0f, 0f, waterfallTopY, waterfallBotY, 1f, liquidTypeIdx);
        vertices[11] = addWaterfallVertex((topLeft + topRight) * 0.5f, 0f, 0f, waterfallTopY, waterfallBotY, 1f, liquidTypeIdx);
    }

    /// <summary>
    /// Copies a waterfall vertex with opacity and trim mask zeroed, so an edge wall gets its own
    /// vertices while the front keeps opacity 1.
    /// </summary>
    int duplicateWaterfallEdgeVertex(int vertexIdx) {
        Vertex v = waterfallMeshBuilder.vertices[vertexIdx];
        v.waterfallOpacity = 0f;
        v.trimMask = 0f;
        return waterfallMeshBuilder.addVertex(v);
    }

    /// <summary>
    /// Wall at the +xAxis end: duplicates the even (left) slots of both sets and joins the sets row
    /// by row with three quads.
    /// </summary>
    void rebuildWaterfallZNegEdge(int[] topVertices, int[] botVertices) {
        topVertices[0] = duplicateWaterfallEdgeVertex(topVertices[0]);
        topVertices[2] = duplicateWaterfallEdgeVertex(topVertices[2]);
        topVertices[4] = duplicateWaterfallEdgeVertex(topVertices[4]);
        topVertices[6] = duplicateWaterfallEdgeVertex(topVertices[6]);
        botVertices[0] = duplicateWaterfallEdgeVertex(botVertices[0]);
        botVertices[2] = duplicateWaterfallEdgeVertex(botVertices[2]);
        botVertices[4] = duplicateWaterfallEdgeVertex(botVertices[4]);
        botVertices[6] = duplicateWaterfallEdgeVertex(botVertices[6]);

        waterfallMeshBuilder.triangulate(
            topVertices[0],
            botVertices[0],
            topVertices[2],
            botVertices[2]
        );
        waterfallMeshBuilder.triangulate(
            topVertices[2],
            botVertices[2],
            topVertices[4],
            botVertices[4]
        );
        waterfallMeshBuilder.triangulate(
            topVertices[4],
            botVertices[4],
            topVertices[6],
            botVertices[6]
        );
    }
    /// <summary>
    /// Wall at the -xAxis end using the odd slots; each quad lists the second set before the first,
    /// the reverse of the other wall's order.
    /// </summary>
    void rebuildWaterfallZPosEdge(int[] topVertices, int[] botVertices) {
        topVertices[1] = duplicateWaterfallEdgeVertex(topVertices[1]);
        topVertices[3] = duplicateWaterfallEdgeVertex(topVertices[3]);
        topVertices[5] = duplicateWaterfallEdgeVertex(topVertices[5]);
        topVertices[7] = duplicateWaterfallEdgeVertex(topVertices[7]);
        botVertices[1] = duplicateWaterfallEdgeVertex(botVertices[1]);
        botVertices[3] = duplicateWaterfallEdgeVertex(botVertices[3]);
        botVertices[5] = duplicateWaterfallEdgeVertex(botVertices[5]);
        botVertices[7] = duplicateWaterfallEdgeVertex(botVertices[7]);

        waterfallMeshBuilder.triangulate(
            botVertices[1],
            topVertices[1],
            botVertices[3],
            topVertices[3]
        );
        waterfallMeshBuilder.triangulate(
            botVertices[3],
            topVertices[3],
            botVertices[5],
            topVertices[5]
        );
        waterfallMeshBuilder.triangulate(
            botVertices[5],
            topVertices[5],
            botVertices[7],
            topVertices[7]
        );
    }

    /// <summary>
    /// Builds the surface of a cell with no liquid above, or of a fall's Bottom cell, as a 3 by 3
    /// grid of vertices split into four quads. Corners take the given heights, edge midpoints the
    /// mean of their two corners and the center the mean of all four, each shifted by the cell's
    /// base y. The trim mask is 1 on an edge bordering a fall or an empty neighbour, and a corner
    /// takes the largest of its diagonal flag and its two edges. Example: with only the +x edge
    /// flagged, the +x edge and both +x corners get 1 and the rest 0.
    /// </summary>
    void rebuildTopFace(
        byte liquidTypeIdx,
        float depth,
        bool yPosIsLiquid,
        WaterfallSection waterfallSection,
        bool xPosHasWaterfall,
        bool xNegHasWaterfall,
        bool zPosHasWaterfall,
        bool zNegHasWaterfall,
        bool xNegZNegHasWaterfall,
        bool XPosZNegHasWaterfall,
        bool xNegZPosHasWaterfall,
        bool XPosZPosHasWaterfall,
        float xPoszNegHeight,
        float xNegzNegHeight,
        float xPoszPosHeight,
        float xNegzPosHeight,
        Vector3 bottomCenterPoint,
        Vector3 xAxis,
        Vector3 yAxis,
        Vector3 zAxis
    ) {
        // Top and Middle cells of a fall get no surface.
        if (waterfallSection == WaterfallSection.Middle
            || waterfallSection == WaterfallSection.Top
        ) {
            return;
        }
        // Liquid above hides the surface unless this cell is a fall's Bottom.
        if(yPosIsLiquid && waterfallSection != WaterfallSection.Bottom) {
            return;
        }

        float xPosSurfaceMask = xPosHasWaterfall ? 1f : 0f;
        float xNegSurfaceMask = xNegHasWaterfall ? 1f : 0f;
        float zPosSurfaceMask = zPosHasWaterfall ? 1f : 0f;
        float zNegSurfaceMask = zNegHasWaterfall ? 1f : 0f;

        float xNegZNegSurfaceMask = (xNegZNegHasWaterfall ? 1f : 0f);
        xNegZNegSurfaceMask = Mathf.Max(Mathf.Max(xNegZNegSurfaceMask, xNegSurfaceMask), zNegSurfaceMask);
        float XPosZNegSurfaceMask = (XPosZNegHasWaterfall ? 1f : 0f);
        XPosZNegSurfaceMask = Mathf.Max(Mathf.Max(XPosZNegSurfaceMask, xPosSurfaceMask), zNegSurfaceMask);
        float xNegZPosSurfaceMask = (xNegZPosHasWaterfall ? 1f : 0f);
        xNegZPosSurfaceMask = Mathf.Max(Mathf.Max(xNegZPosSurfaceMask, xNegSurfaceMask), zPosSurfaceMask);
        float XPosZPosSurfaceMask = (XPosZPosHasWaterfall ? 1f : 0f);
        XPosZPosSurfaceMask = Mathf.Max(Mathf.Max(XPosZPosSurfaceMask, xPosSurfaceMask), zPosSurfaceMask);

        float centerHeight = (xPoszNegHeight + xNegzNegHeight + xPoszPosHeight + xNegzPosHeight) * 0.25f;
        centerHeight += bottomCenterPoint.y;
        xPoszNegHeight += bottomCenterPoint.y;
        xNegzNegHeight += bottomCenterPoint.y;
        xPoszPosHeight += bottomCenterPoint.y;
        xNegzPosHeight += bottomCenterPoint.y;
        float minX = bottomCenterPoint.x - 0.5f;
        float maxX = bottomCenterPoint.x + 0.5f;
        float minZ = bottomCenterPoint.z - 0.5f;
        float maxZ = bottomCenterPoint.z + 0.5f;
        float centerX = bottomCenterPoint.x;
        float centerZ = bottomCenterPoint.z;
        float waterfallTopY = 0f;
        int xNegZNegIdx = addVertex(new Vector3(minX, xNegzNegHeight, minZ), xNegZNegSurfaceMask, depth, waterfallTopY, 0f, liquidTypeIdx);
        int zNegIdx = addVertex(new Vector3(centerX, (xNegzNegHeight + xPoszNegHeight) * 0.5f, minZ), zNegSurfaceMask, depth, waterfallTopY, 0f, liquidTypeIdx);
        int xPosZNegIdx = addVertex(new Vector3(maxX, xPoszNegHeight, minZ), XPosZNegSurfaceMask, depth, waterfallTopY, 0f, liquidTypeIdx);
        int xNegIdx = addVertex(new Vector3(minX, (xNegzNegHeight + xNegzPosHeight) * 0.5f, centerZ), xNegSurfaceMask, depth, waterfallTopY, 0f, liquidTypeIdx);
        int centerIdx = addVertex(new Vector3(centerX, centerHeight, centerZ), 0f, depth, waterfallTopY, 0f, liquidTypeIdx);
        int xPosIdx = addVertex(new Vector3(maxX, (xPoszNegHeight + xPoszPosHeight) * 0.5f, centerZ), xPosSurfaceMask, depth, waterfallTopY, 0f, liquidTypeIdx);
        int xNegZPosIdx = addVertex(new Vector3(minX, xNegzPosHeight, maxZ), xNegZPosSurfaceMask, depth, waterfallTopY, 0f, liquidTypeIdx);
        int zPosIdx = addVertex(new Vector3(centerX, (xNegzPosHeight + xPoszPosHeight) * 0.5f, maxZ), zPosSurfaceMask, depth, waterfallTopY, 0f, liquidTypeIdx);
        int xPosZPosIdx = addVertex(new Vector3(maxX, xPoszPosHeight, maxZ), XPosZPosSurfaceMask, depth, waterfallTopY, 0f, liquidTypeIdx);
        triangulate(zNegIdx, xNegZNegIdx, centerIdx, xNegIdx);
        triangulate(xNegIdx, xNegZPosIdx, centerIdx, zPosIdx);
        triangulate(zNegIdx, centerIdx, xPosZNegIdx, xPosIdx);
        triangulate(zPosIdx, xPosZPosIdx, centerIdx, xPosIdx);
    }

    /// <summary>
    /// Adds a quad at the cell base only when the cell below is solid and at least one of the nine
    /// cells in the layer below is neither solid nor holds liquid. Liquid below, or an open cell
    /// below, gives no face. The break leaves only the dz loop, but once the flag is set it stays
    /// set.
    /// </summary>
    void rebuildBotFace(
        byte liquidTypeIdx,
        float depth,
        bool yNegIsLiquid,
        bool yNegIsSolid,
        LiquidChunk9Grid grid,
        int x,
        int y,
        int z,
        Vector3 bottomCenterPoint,
        Vector3 xAxis,
        Vector3 yAxis,
        Vector3 zAxis
    ) {
        if (yNegIsLiquid) {
            return;
        }
        bool shouldBuildFace = false;
        if (yNegIsSolid) {
            for (int dx = -1; dx <= 1; dx++) {
                for (int dz = -1; dz <= 1; dz++) {
                    LiquidSample sample = grid.sampleLiquid(x + dx, y - 1, z + dz);
                    if (sample.isSolid || sample.liquidAmount > 0f) {
                        continue;
                    }
                    shouldBuildFace = true;
                    break;
                }
            }
        }
        if (!shouldBuildFace) {
            return;
        }
        var minX = bottomCenterPoint.x - 0.5f;
        var maxX = bottomCenterPoint.x + 0.5f;
        var minZ = bottomCenterPoint.z - 0.5f;
        var maxZ = bottomCenterPoint.z + 0.5f;
        var bottomY = bottomCenterPoint.y;
        int minXMinZIdx = addVertex(new Vector3(minX, bottomY, minZ), 0.0f, depth, 0.0f, 0.0f, liquidTypeIdx);
        int maxXMinZIdx = addVertex(new Vector3(maxX, bottomY, minZ), 0.0f, depth, 0.0f, 0.0f, liquidTypeIdx);
        int minXMaxZIdx = addVertex(new Vector3(minX, bottomY, maxZ), 0f, depth, 0f, 0f, liquidTypeIdx);
        int maxXMaxZIdx = addVertex(new Vector3(maxX, bottomY, maxZ), 0f, depth, 0f, 0f, liquidTypeIdx);
        triangulate(minXMinZIdx, maxXMinZIdx, minXMaxZIdx, maxXMaxZIdx);
    }
#endregion

    /// <summary>
    /// Maps an amount of 0..255 to a height: 51 gives 0.2 * maxCellHeight and 255 the full
    /// maxCellHeight.
    /// </summary>
    float calculateHeightFromLiquidAmount(float liquidAmount) {
        return tuning.maxCellHeight * liquidAmount / 255f;
    }

    /// <summary>
    /// Chunk being built, read only by isDebugCell.
    /// </summary>
    ulong currentChunkIdx;
    /// <summary>
    /// Runs the stages in order, each reading what the one before produced; the waterfall arrays
    /// are marked before faces are built and zeroed after. Positions stay chunk-local through face
    /// building, normal estimation and welding, and get worldX and worldZ added before the final
    /// normals. The result carries the mesh data with the bounds of its first submesh.
    /// </summary>
    public FinishedLiquidChunk mesh(
        ulong chunkId,
        LiquidChunk9Grid nineGrid,
        List<LiquidEffectLocator> effectLocators,
        float worldX,
        float worldZ,
        Mesh.MeshDataArray meshDataArray
    ) {
        currentChunkIdx = chunkId;
        using (Markers.gatherLiquidCellsAndUpdateDepth.Auto()) {
            gatherLiquidCells(
                nineGrid,
                liquidCells
            );
        }
        using (Markers.gatherLiquidSamples.Auto()) {
            gatherLiquidSamples(
                nineGrid,
                liquidCells,
                liquidSamples
            );
        }
        using (Markers.gatherWaterfallTops.Auto()) {
            gatherWaterfallTops(
                nineGrid,
                liquidSamples,
                waterfallTops
            );
        }
        using (Markers.markWaterfalls.Auto()) {
            markWaterfalls(
                nineGrid,
                waterfallTops,
                waterfallFlags,
                waterfallTopYs,
                waterfallBotYs,
                waterfallDepths
            );
        }
        // Both builders start empty; the waterfall arrays just marked for this chunk are read by
        // the face builders below.
        meshBuilder.clear();
        waterfallMeshBuilder.clear();
        // Starts true and is cleared by any sample of non-zero type below 255; the result then
        // asks for a prepass.
        bool mayHaveHoles = true;
        using(Markers.processLiquidSamples.Auto()) {
            foreach (Liquid9Sample sample in liquidSamples) {
                var liquidSample = sample;
                if (liquidSample.center.typeIdx != 0 && liquidSample.center.amount < 255) {
                    mayHaveHoles = false;
                }
                // Recomputed in the center chunk's layout; every sample here came from a
                // center-chunk cell.
                int cell = liquidSample.x + liquidSample.y * CHUNK_WIDTH * CHUNK_WIDTH + liquidSample.z * CHUNK_WIDTH;
                var yPosIsLiquid = liquidSample.yPos.amount > 0;
                var yNegIsLiquid = liquidSample.yNeg.amount > 0;
                var xPosIsLiquid = liquidSample.xPos.amount > 0;
                var xNegIsLiquid = liquidSample.xNeg.amount > 0;
                var zPosIsLiquid = liquidSample.zPos.amount > 0;
                var zNegIsLiquid = liquidSample.zNeg.amount > 0;
                int x = liquidSample.x;
                int y = liquidSample.y;
                int z = liquidSample.z;
                // Local position of the cell's base center; the world offset is added only after
                // welding.
                var bottomCenterPoint = new Vector3(x + 0.5f, y, z + 0.5f);
                // Each corner averages the four cells around it in this layer and checks the four
                // cells above the corner for the near-full case.
                float cornerNegXNegZHeight
                    = calculateCornerHeight(
                        liquidSample.xNegzNeg.amount,
                        liquidSample.xNegzNeg.isSolid,
                        liquidSample.zNeg.amount,
                        liquidSample.zNeg.isSolid,
                        liquidSample.xNeg.amount,
                        liquidSample.xNeg.isSolid,
                        liquidSample.center.amount,
                        liquidSample.center.isSolid,
                        liquidSample.xNegyPos.isSolid,
                        liquidSample.yPoszNeg.isSolid,
                        liquidSample.xNegyPoszNeg.isSolid,
                        liquidSample.yPos.isSolid
                    );
                float cornerPosXNegZHeight
                    = calculateCornerHeight(
                        liquidSample.zNeg.amount,
                        liquidSample.zNeg.isSolid,
                        liquidSample.xPoszNeg.amount,
                        liquidSample.xPoszNeg.isSolid,
                        liquidSample.center.amount,
                        liquidSample.center.isSolid,
                        liquidSample.xPos.amount,
                        liquidSample.xPos.isSolid,
                        liquidSample.xPosyPos.isSolid,
                        liquidSample.yPoszNeg.isSolid,
                        liquidSample.xPosyPoszNeg.isSolid,
                        liquidSample.yPos.isSolid
                    );
                float cornerNegXPosZHeight
                    = calculateCornerHeight(
                        liquidSample.xNeg.amount,
                        liquidSample.xNeg.isSolid,
                        liquidSample.center.amount,
                        liquidSample.center.isSolid,
                        liquidSample.xNegzPos.amount,
                        liquidSample.xNegzPos.isSolid,
                        liquidSample.zPos.amount,
                        liquidSample.zPos.isSolid,
                        liquidSample.xNegyPos.isSolid,
                        liquidSample.yPoszPos.isSolid,
                        liquidSample.xNegyPoszPos.isSolid,
                        liquidSample.yPos.isSolid
                    );
                float cornerPosXPosZHeight
                    = calculateCornerHeight(
                        liquidSample.center.amount,
                        liquidSample.center.isSolid,
                        liquidSample.xPos.amount,
                        liquidSample.xPos.isSolid,
                        liquidSample.zPos.amount,
                        liquidSample.zPos.isSolid,
                        liquidSample.xPoszPos.amount,
                        liquidSample.xPoszPos.isSolid,
                        liquidSample.xPosyPos.isSolid,
                        liquidSample.yPoszPos.isSolid,
                        liquidSample.xPosyPoszPos.isSolid,
                        liquidSample.yPos.isSolid
                    );
                byte centerWaterfallFlags = sampleWaterfall(liquidSample.x, liquidSample.y, liquidSample.z);
                WaterfallSection waterfallSection = sampleWaterfallSection(liquidSample.x, liquidSample.y, liquidSample.z);
                float depth = depthsArray[cell];
                // The four sides pass the same corner heights reordered per frame: for the +x side
                // the -xAxis end is world +z, so liquidHeight0 is the +x+z corner, liquidHeight1
                // the +x-z corner, and the sheet heights come from the -x corners.
                rebuildHorizontalFace(
                    cell,
                    liquidSample.x,
                    liquidSample.y,
                    liquidSample.z,
                    liquidSample.center.amount,
                    liquidSample.center.typeIdx,
                    depth,
                    xPosIsLiquid,
                    (liquidSample.yPos.amount > 0),
                    (liquidSample.xPosyPos.amount > 0),
                    liquidSample.xPos.isSolid,
                    (liquidSample.xPoszPos.amount > 0),
                    liquidSample.xPoszPos.isSolid,
                    (liquidSample.xPoszNeg.amount > 0),
                    liquidSample.xPoszNeg.isSolid,
                    liquidSample.xNegyPos.amount == 255,
                    waterfallSection,
                    liquidSample.yNeg.isSolid,
                    cornerPosXPosZHeight,
                    cornerPosXNegZHeight,
                    cornerNegXPosZHeight,
                    cornerNegXNegZHeight,
                    WaterFallSides.XPos,
                    centerWaterfallFlags,
                    sampleWaterfall(liquidSample.x + 1, liquidSample.y, liquidSample.z),
                    sampleWaterfall(liquidSample.x, liquidSample.y, liquidSample.z + 1),
                    sampleWaterfallSection(liquidSample.x, liquidSample.y, liquidSample.z + 1),
                    sampleWaterfall(liquidSample.x, liquidSample.y, liquidSample.z - 1),
                    sampleWaterfallSection(liquidSample.x, liquidSample.y, liquidSample.z - 1),
                    bottomCenterPoint,
                    new Vector3(0f, 0f, -1f),
                    new Vector3(0f, 1f, 0f),
                    new Vector3(1f, 0f, 0f)
                );
                rebuildHorizontalFace(
                    cell,
                    liquidSample.x,
                    liquidSample.y,
                    liquidSample.z,
                    liquidSample.center.amount,
                    liquidSample.center.typeIdx,
                    depth,
                    xNegIsLiquid,
                    (liquidSample.yPos.amount > 0),
                    (liquidSample.xNegyPos.amount > 0),
                    liquidSample.xNeg.isSolid,
                    (liquidSample.xNegzNeg.amount > 0),
                    liquidSample.xNegzNeg.isSolid,
                    (liquidSample.xNegzPos.amount > 0),
                    liquidSample.xNegzPos.isSolid,
                    liquidSample.xPosyPos.amount == 255,
                    waterfallSection,
                    liquidSample.yNeg.isSolid,
                    cornerNegXNegZHeight,
                    cornerNegXPosZHeight,
                    cornerPosXNegZHeight,
                    cornerPosXPosZHeight,
                    WaterFallSides.XNeg,
                    centerWaterfallFlags,
                    sampleWaterfall(liquidSample.x - 1, liquidSample.y, liquidSample.z),
                    sampleWaterfall(liquidSample.x, liquidSample.y, liquidSample.z - 1),
                    sampleWaterfallSection(liquidSample.x, liquidSample.y, liquidSample.z - 1),
                    sampleWaterfall(liquidSample.x, liquidSample.y, liquidSample.z + 1),
                    sampleWaterfallSection(liquidSample.x, liquidSample.y, liquidSample.z + 1),
                    bottomCenterPoint,
                    new Vector3(0f, 0f, 1f),
                    new Vector3(0f, 1f, 0f),
                    new Vector3(-1f, 0f, 0f)
                );
                rebuildHorizontalFace(
                    cell,
                    liquidSample.x,
                    liquidSample.y,
                    liquidSample.z,
                    liquidSample.center.amount,
                    liquidSample.center.typeIdx,
                    depth,
                    zPosIsLiquid,
                    (liquidSample.yPos.amount > 0),
                    (liquidSample.yPoszPos.amount > 0),
                    liquidSample.zPos.isSolid,
                    (liquidSample.xNegzPos.amount > 0),
                    liquidSample.xNegzPos.isSolid,
                    (liquidSample.xPoszPos.amount > 0),
                    liquidSample.xPoszPos.isSolid,
                    liquidSample.yPoszNeg.amount == 255,
                    waterfallSection,
                    liquidSample.yNeg.isSolid,
                    cornerNegXPosZHeight,
                    cornerPosXPosZHeight,
                    cornerNegXNegZHeight,
                    cornerPosXNegZHeight,
                    WaterFallSides.ZPos,
                    centerWaterfallFlags,
                    sampleWaterfall(liquidSample.x, liquidSample.y, liquidSample.z + 1),
                    sampleWaterfall(liquidSample.x - 1, liquidSample.y, liquidSample.z),
                    sampleWaterfallSection(liquidSample.x - 1, liquidSample.y, liquidSample.z),
                    sampleWaterfall(liquidSample.x + 1, liquidSample.y, liquidSample.z),
                    sampleWaterfallSection(liquidSample.x + 1, liquidSample.y, liquidSample.z),
                    bottomCenterPoint,
                    new Vector3(1f, 0f, 0f),
                    new Vector3(0f, 1f, 0f),
                    new Vector3(0f, 0f, 1f)
                );
                rebuildHorizontalFace(
                    cell,
                    liquidSample.x,
                    liquidSample.y,
                    liquidSample.z,
                    liquidSample.center.amount,
                    liquidSample.center.typeIdx,
                    depth,
                    zNegIsLiquid,
                    (liquidSample.yPos.amount > 0),
                    (liquidSample.yPoszNeg.amount > 0),
                    liquidSample.zNeg.isSolid,
                    (liquidSample.xPoszNeg.amount > 0),
                    liquidSample.xPoszNeg.isSolid,
                    (liquidSample.xNegzNeg.amount > 0),
                    liquidSample.xNegzNeg.isSolid,
                    liquidSample.yPoszPos.amount == 255,
                    waterfallSection,
                    liquidSample.yNeg.isSolid,
                    cornerPosXNegZHeight,
                    cornerNegXNegZHeight,
                    cornerPosXPosZHeight,
                    cornerNegXPosZHeight,
                    WaterFallSides.ZNeg,
                    centerWaterfallFlags,
                    sampleWaterfall(liquidSample.x, liquidSample.y, liquidSample.z - 1),
                    sampleWaterfall(liquidSample.x + 1, liquidSample.y, liquidSample.z),
                    sampleWaterfallSection(liquidSample.x + 1, liquidSample.y, liquidSample.z),
                    sampleWaterfall(liquidSample.x - 1, liquidSample.y, liquidSample.z),
                    sampleWaterfallSection(liquidSample.x - 1, liquidSample.y, liquidSample.z),
                    bottomCenterPoint,
                    new Vector3(-1f, 0f, 0f),
                    new Vector3(0f, 1f, 0f),
                    new Vector3(0f, 0f, -1f)
                );
                // For the top face, a neighbour counts as a fall edge when the cell under it is
                // open, it has fall bits but lacks bit 1 (2, 4 and 8 for the -x, +z and -z
                // neighbours); an empty neighbour counts too.
                byte xPosFlags = sampleWaterfall(liquidSample.x + 1, liquidSample.y, liquidSample.z);
                byte xNegFlags = sampleWaterfall(liquidSample.x - 1, liquidSample.y, liquidSample.z);
                byte zPosFlags = sampleWaterfall(liquidSample.x, liquidSample.y, liquidSample.z + 1);
                byte zNegFlags = sampleWaterfall(liquidSample.x, liquidSample.y, liquidSample.z - 1);
                rebuildTopFace(
                    liquidSample.center.typeIdx,
                    depth,
                    yPosIsLiquid,
                    waterfallSection,
                    (!liquidSample.xPosyNeg.isSolid && xPosFlags != 0 && (xPosFlags & 1) == 0) || liquidSample.xPos.amount == 0,
                    (!liquidSample.xNegyNeg.isSolid && xNegFlags != 0 && (xNegFlags & 2) == 0) || liquidSample.xNeg.amount == 0,
                    (!liquidSample.yNegzPos.isSolid && zPosFlags != 0 && (zPosFlags & 4) == 0) || liquidSample.zPos.amount == 0,
                    (!liquidSample.yNegzNeg.isSolid && zNegFlags != 0 && (zNegFlags & 8) == 0) || liquidSample.zNeg.amount == 0,
                    liquidSample.xNegzNeg.amount == 0,
                    liquidSample.xPoszNeg.amount == 0,
                    liquidSample.xNegzPos.amount == 0,
                    liquidSample.xPoszPos.amount == 0,
                    cornerPosXNegZHeight,
                    cornerNegXNegZHeight,
                    cornerPosXPosZHeight,
                    cornerNegXPosZHeight,
                    bottomCenterPoint,
                    new Vector3(1f, 0f, 0f),
                    new Vector3(0f, 1f, 0f),
                    new Vector3(0f, 0f, 1f)
                );
                rebuildBotFace(
                    liquidSample.center.typeIdx,
                    depth,
                    yNegIsLiquid,
                    liquidSample.yNeg.isSolid,
                    nineGrid,
                    x,
                    y,
                    z,
                    bottomCenterPoint,
                    new Vector3(-1f, 0f, 0f),
                    new Vector3(0f, -1f, 0f),
                    new Vector3(0f, 0f, -1f)
                );
            }
        }
        // Raw face normals, used only to sort vertices by dominant axis while welding, so faces
        // pointing different ways keep separate vertices.
        using (Markers.calculateNormalsForWelding.Auto()) {
            calculateNormalsForWelding(meshBuilder);
            calculateNormalsForWelding(waterfallMeshBuilder);
        }
        if (tuning.enableWelding) {
            using(Markers.weldPositions.Auto()) {
                weldPositions(meshBuilder);
                weldPositions(waterfallMeshBuilder);
            }
        }
        // Applied after welding so the quantized weld keys come from chunk-local coordinates.
        using(Markers.applyWorldPosAndCalculateBounds.Auto()) {
            applyWorldPosAndCalculateBounds(meshBuilder, worldX, worldZ);
            applyWorldPosAndCalculateBounds(waterfallMeshBuilder, worldX, worldZ);
        }
        using(Markers.calculateNormals.Auto()) {
            calculateNormals(meshBuilder);
            calculateNormals(waterfallMeshBuilder);
        }
        // Derived only for the surface builder, before the merge, so appended waterfall vertices
        // keep zero flow.
        using(Markers.calculateFlow.Auto()) {
            calculateFlow(meshBuilder);
        }
        // Merged after each builder has its own normals and weld, so surface and waterfall
        // vertices are never welded to each other.
        meshBuilder.append(waterfallMeshBuilder);
        using(Markers.clearWaterfalls.Auto()) {
            // Runs after all face building because the face builders read the marks; skipping it
            // would carry this chunk's falls into the next build.
            clearWaterfalls(waterfallSectionsToClear);
        }
        using(Markers.fillMeshData.Auto()) {
            if (meshBuilder.indexCount == 0) {
                // Mesh has to have at least one tri or vertex or Dispose fails
                meshBuilder.expandBounds(new Vector3(worldX, 0f, worldZ));
                // A unit box at the chunk's origin gives the empty mesh valid bounds.
                meshBuilder.expandBounds(new Vector3(worldX, 0f, worldZ) + Vector3.one);
            }
            SubMeshDescriptor meshDescriptor = meshBuilder.fillMeshData(meshDataArray[0]);
            return new FinishedLiquidChunk {
                chunkId = chunkId,
                meshDataArray = meshDataArray,
                bounds = meshDescriptor.bounds,
                requiresPrepass = !mayHaveHoles
            };
        }
    }

    /// <summary>
    /// Merges vertices that share a 1/32-unit grid cell and the same dominant normal axis and sign,
    /// compacting the survivors to the front of the vertex array in first-seen order and rewriting
    /// every index. The first vertex seen for a key keeps its attributes; later ones are dropped.
    /// Compacting in place works because the new index, weldingTable.Count, never exceeds i, so no
    /// unread vertex is overwritten.
    /// </summary>
    void weldPositions(MeshBuilder<Vertex> meshBuilder) {
        weldingTable.Clear();

        // Sized by the vertex array's capacity rather than vertexCount, and only ever grown.
        if((vertexRemapTable == null || vertexRemapTable.Length < meshBuilder.vertices.Length)) {
            vertexRemapTable = new int[meshBuilder.vertices.Length];
        }

        for(int i = 0; i < meshBuilder.vertexCount; i++) {
            Vertex v = meshBuilder.vertices[i];
            Vector3 normalRef = v.normal;
            // Sides are ±1, ±2 and ±3 for x, y and z; the tests are strict, so on a tie the
            // earlier axis wins, and Mathf.Sign returns 1 for 0, so a zero normal counts as +x.
            int normalSide = (int) Mathf.Sign(normalRef.x);
            float normalMagnitude = Mathf.Abs(normalRef.x);
            if(Mathf.Abs(normalRef.y) > normalMagnitude) {
                normalSide = 2 * (int) Mathf.Sign(normalRef.y);
                normalMagnitude = Mathf.Abs(normalRef.y);
            }
            if(Mathf.Abs(normalRef.z) > normalMagnitude) {
                normalSide = 3 * (int) Mathf.Sign(normalRef.z);
                normalMagnitude = Mathf.Abs(normalRef.z);
            }
            Vector3 vertPos = v.position;
            // Positions are scaled by 32 and truncated toward zero: (1.5, 2.03, 0.5) becomes (48,
            // 64, 16).
            long key = PackedCoordinate.pack(
                (int)(vertPos.x * 32),
                (int)(vertPos.y * 32),
                (int)(vertPos.z * 32),
                normalSide
            );
            if (!weldingTable.TryGetValue(key, out var pos)) {
                pos = weldingTable.Count;
                weldingTable[key] = pos;
                meshBuilder.vertices[pos] = meshBuilder.vertices[i];
            }
            vertexRemapTable[i] = pos;
        }

        meshBuilder.vertexCount = weldingTable.Count;

        for (int i = 0; i < meshBuilder.indexCount; i++) {
            meshBuilder.indices[i] = vertexRemapTable[meshBuilder.indices[i]];
        }
    }

    /// <summary>
    /// Flow is the horizontal part of the normal negated, (-normal.x, -normal.z), since
    /// Vector3.left is -x and Vector3.back is -z; an upward normal gives (0, 0).
    /// </summary>
    void calculateFlow(MeshBuilder<Vertex> meshBuilder) {
        for (int i = 0; i < meshBuilder.vertexCount; i++) {
            ref Vertex vertex = ref meshBuilder.vertices[i];
            vertex.flow = new Vector2(Vector3.Dot(vertex.normal, Vector3.left), Vector3.Dot(vertex.normal, Vector3.back));
        }
    }

    /// <summary>
    /// These readers index the padded arrays at x+1 and z+1, so x and z may run from -1 to
    /// CHUNK_WIDTH, while y must stay within 0..CHUNK_HEIGHT-1 because it has no padding.
    /// </summary>
    WaterfallSection sampleWaterfallSection(int x, int y, int z) {
        x += 1;
        z += 1;
        int byteIdx = x + y * CHUNK_WIDTH_PLUS_2 * CHUNK_WIDTH_PLUS_2 + z * CHUNK_WIDTH_PLUS_2;
        return waterfallSections[byteIdx];
    }
    byte sampleWaterfall(int x, int y, int z) {
        x += 1;
        z += 1;
        int byteIdx = x + y * CHUNK_WIDTH_PLUS_2 * CHUNK_WIDTH_PLUS_2 + z * CHUNK_WIDTH_PLUS_2;
        return waterfallFlags[byteIdx];
    }

    /// <summary>
    /// Maps bit values 1, 2, 4 and 8 to 0, 1, 2 and 3: for 8, 8/2 - 8/8 = 3; for 4, 2 - 0 = 2.
    /// </summary>
    static int sideToSideIdx(WaterFallSides side) {
        return (int) ((byte)side / 2 - (byte)side / 8);
    }

    byte sampleWaterfallTopY(WaterFallSides side, int x, int y, int z) {
        x += 1;
        z += 1;
        int byteIdx = x + y * CHUNK_WIDTH_PLUS_2 * CHUNK_WIDTH_PLUS_2 + z * CHUNK_WIDTH_PLUS_2;
        return waterfallTopYs[sideToSideIdx(side)][byteIdx];
    }
    byte sampleWaterfallBotY(WaterFallSides side, int x, int y, int z) {
        x += 1;
        z += 1;
        int byteIdx = x + y * CHUNK_WIDTH_PLUS_2 * CHUNK_WIDTH_PLUS_2 + z * CHUNK_WIDTH_PLUS_2;
        return waterfallBotYs[sideToSideIdx(side)][byteIdx];
    }

    byte sampleWaterfallDepth(WaterFallSides side, int x, int y, int z) {
        x += 1;
        z += 1;
        int byteIdx = x + y * CHUNK_WIDTH_PLUS_2 * CHUNK_WIDTH_PLUS_2 + z * CHUNK_WIDTH_PLUS_2;
        return waterfallDepths[sideToSideIdx(side)][byteIdx];
    }

    /// <summary>
    /// Sets each triangle's corners to its unnormalized face normal, the cross product of two
    /// edges; a vertex shared by several triangles keeps the last one written. Only the direction
    /// matters to weldPositions.
    /// </summary>
    void calculateNormalsForWelding(MeshBuilder<Vertex> meshBuilder) {
        for (int i = 0; i < meshBuilder.indexCount; i += 3) {
            int index0 = meshBuilder.indices[i];
            int index1 = meshBuilder.indices[i + 1];
            int index2 = meshBuilder.indices[i + 2];

            ref Vertex v0 = ref meshBuilder.vertices[index0];
            ref Vertex v1 = ref meshBuilder.vertices[index1];
            ref Vertex v2 = ref meshBuilder.vertices[index2];

            Vector3 a = v0.position;
            Vector3 b = v1.position;
            Vector3 c = v2.position;

            Vector3 tempB0 = b - a;
            Vector3 tempB1 = c - b;

            Vector3 faceNormal = Vector3.Cross(tempB0, tempB1);
            v0.normal = faceNormal;
            v1.normal = faceNormal;
            v2.normal = faceNormal;
        }
    }

    /// <summary>
    /// Shifts each vertex by the chunk's world x and z and grows the builder's bounds to include
    /// it.
    /// </summary>
    void applyWorldPosAndCalculateBounds(MeshBuilder<Vertex> meshBuilder, float worldX, float worldZ) {
        for (int i = 0; i < meshBuilder.vertexCount; i++) {
            ref Vertex vertex = ref meshBuilder.vertices[i];
            Vector3 pos = vertex.position + new Vector3(worldX, 0f, worldZ);
            meshBuilder.expandBounds(pos);
            vertex.position = pos;
        }
    }

    /// <summary>
    /// Adds each triangle's cross product to its three vertices, then normalizes the sums; the
    /// cross product's length is twice the triangle's area, so larger triangles weigh more.
    /// </summary>
    void calculateNormals(MeshBuilder<Vertex> meshBuilder) {
        for (int i = 0; i < meshBuilder.indexCount; i += 3) {
            int index0 = meshBuilder.indices[i];
            int index1 = meshBuilder.indices[i + 1];
            int index2 = meshBuilder.indices[i + 2];

            ref Vertex v0 = ref meshBuilder.vertices[index0];
            ref Vertex v1 = ref meshBuilder.vertices[index1];
            ref Vertex v2 = ref meshBuilder.vertices[index2];

            Vector3 tempB0 = v1.position - v0.position;
            Vector3 tempB1 = v2.position - v1.position;

            Vector3 faceNormal = Vector3.Cross(tempB0, tempB1);
            v0.normal += faceNormal;
            v1.normal += faceNormal;
            v2.normal += faceNormal;
        }

        for (int i = 0; i < meshBuilder.vertexCount; i++) {
            ref Vertex vertex = ref meshBuilder.vertices[i];
            vertex.normal = vertex.normal.normalized;
        }
    }

    /// <summary>
    /// True only for the cell named by LiquidSystem's debug fields while that chunk is being built.
    /// </summary>
    bool isDebugCell(int cell) {
        return currentChunkIdx == LiquidSystem.debugChunkIdx && cell == LiquidSystem.debugCell;
    }
}
