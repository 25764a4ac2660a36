/*
 * Generates vertex positions for four pipe pieces and, separately, drives a grid of cubes with
 * noise. createMeshVertices resets the shared buffer index and then, for the chosen MeshType,
 * calls addVertex to place several kinds of points: rings on the open faces (planes at 1.5 or
 * −1.5), rows just inside those faces, quarter-circle arcs joining neighbouring faces, and
 * mirrored side-bar points. It then copies only the written slots into a new Mesh on meshFilter,
 * setting positions and nothing else. For the curve piece, fixEdgeNormals and setEdgeNormalstoZero
 * recalculate normals on meshToRecalculateNormals, use getEdgeNormals and compareVertexPos to find
 * vertices at known end-face positions, and overwrite only those normals. initCubes must run
 * before applyNoise or resetCubePos, since both walk go_array, and applyNoise flattens every cube
 * before raising it by two rounded noise terms.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the vertex buffer and its write index between calls, so createMeshVertices and addVertex
/// work on this one instance's state and a build must finish before the next starts. The noise
/// settings and go_array form a separate set of state that feeds the cube-grid methods.
/// </summary>
public class MeshCreator : MonoBehaviour {

    /// <summary>
    /// Receives the new Mesh at the start of every createMeshVertices call. It must be assigned, or
    /// the sharedMesh assignment throws before any vertex is built.
    /// </summary>
    public MeshFilter meshFilter;
    /// <summary>
    /// Object whose MeshFilter's shared mesh recalculateNormals edits in place. When this is null,
    /// recalculateNormals returns null, and fixEdgeNormals and setEdgeNormalstoZero then fail when
    /// getEdgeNormals reads normals from that null mesh.
    /// </summary>
    public GameObject meshToRecalculateNormals;
    /// <summary>
    /// Fixed-size vertex buffer shared by every createMeshVertices call. The slots written by the
    /// current call become the mesh's vertices.
    /// </summary>
    private Vector3[] array_vertices = new Vector3[10000];

    public MeshType meshType;
    /// <summary>
    /// Seed of the first noise generator in applyNoise. Its remapped output sets the larger height
    /// step, from 0 up to DETAIL_LAYER_COUNT = 8 units.
    /// </summary>
    public int seed = 1337;
    /// <summary>
    /// Seed of the second generator in applyNoise. Its output is scaled by DETAIL_EXTRA_LAYER_COUNT
    /// = 4 and is not remapped, so a negative sample lowers the cube.
    /// </summary>
    public int seed01 = 515613541;

    /// <summary>
    /// Type, frequency and octave count for the first generator. applyNoise reads them each time it
    /// builds a new generator, so edits take effect on the next call.
    /// </summary>
    public FastNoiseLite.NoiseType noiseType;
    public float frequency;
    public int octaves;
    /// <summary>
    /// The same three settings for the second generator, applied the same way on each applyNoise
    /// call.
    /// </summary>
    public FastNoiseLite.NoiseType noiseType01;
    public float frequency01;
    public int octaves01;

    /// <summary>
    /// Radius of the outermost ring of face vertices, measured from the face's centre axis.
    /// createMeshVertices also uses it for the 1.47 rows and as the base of every ring arc radius
    /// r.
    /// </summary>
    private const float PIPELINE_CURVE_RADIUS = 1.42459f;
    /// <summary>
    /// Radius of the second ring on the 1.5 faces. At about 1.11 it falls below the 1.2 cut in
    /// fixEdgeNormals, so normals there are turned toward the face centre, while the outer ring's
    /// normals point away from it.
    /// </summary>
    private const float PIPELINE_CURVE_RADIUS_INNER_RING01 = 1.109842f;
    /// <summary>
    /// Radius of the ring placed on the inset planes at PIPELINE_INNER_RING_POS rather than on the
    /// 1.5 faces. The junction branches also scale their centre-line points by it.
    /// </summary>
    private const float PIPELINE_CURVE_RADIUS_INNER_RING02 = 1.030092f;
    /// <summary>
    /// Bottom side-bar point as an (X, Y) pair. createMeshVertices mirrors it through every sign
    /// and axis swap, giving eight points per plane: (±0.9016, ±1.2409) and (±1.2409, ±0.9016).
    /// </summary>
    private const float PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X = 0.9016f;
    private const float PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y = 1.2409f;
    /// <summary>
    /// Top side-bar point, mirrored the same way as the bottom one. Its distance from the face
    /// centre, about 1.58, and the bottom point's, about 1.53, both exceed the 1.2 cut in
    /// fixEdgeNormals.
    /// </summary>
    private const float PIPELINE_CURVE_SIDEBAR_TOP_POINT_X = 0.9668f;
    private const float PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y = 1.2475f;
    /// <summary>
    /// Side length of the square cube grid, so initCubes builds 150 × 150 = 22500 cubes. This
    /// matches the literal 150 * 150 used for the array size there.
    /// </summary>
    private const int NUMBER_OF_CUBES = 150;
    /// <summary>
    /// Distance from the centre of the inset planes that carry the ring02 vertices, just inside the
    /// 1.5 faces. The curve piece also puts its two inner-cylinder vertices at this distance, one
    /// on the x axis and one on the z axis.
    /// </summary>
    private const float PIPELINE_INNER_RING_POS = 1.389605f;
    /// <summary>
    /// Distance of the second vertex row from the centre, between the inset plane and the 1.5 face.
    /// It is also the centre offset of every arc, so an arc point with angle02 = 0 or 90 would land
    /// exactly on a vertex of this row.
    /// </summary>
    private const float PIPELINE_EXTRA_VERTICES_RING_POS = 1.47f;
    /// <summary>
    /// Equals the number of angles the ring loops produce: 9 values of n times
    /// DETAIL_EXTRA_LAYER_COUNT = 4 bands.
    /// </summary>
    private const int PIPELINE_CURVE_RING_VERTICES_COUNT = 36;
    /// <summary>
    /// Arc point count that getCurvatureVerticesCount returns for radii of 1.4 and above. Just
    /// below 1.4, the scaled formula can return 14.
    /// </summary>
    private const int PIPELINE_CURVE_CURVATURE_VERTICES_COUNT = 13;
    /// <summary>
    /// Lower bound on points per arc. Radii under 0.07 get exactly this many, and the scaled
    /// formula is clamped up to it.
    /// </summary>
    private const int PIPLINE_CURVATURE_MIN_VERTICES_COUNT = 3;
    /// <summary>
    /// Used in two places. Halved with integer division (giving 4), it is the divisor of angle_inc;
    /// it is also the multiplier of the first noise term in applyNoise. Changing it alters both the
    /// ring spacing and the terrain height range.
    /// </summary>
    private const int DETAIL_LAYER_COUNT = 8;
    /// <summary>
    /// Used in two places: as the number of angle bands k in every ring loop, and as the multiplier
    /// of the second noise term. A value of 5 would add a band starting at 414 degrees, which
    /// repeats the 54-degree positions.
    /// </summary>
    private const int DETAIL_EXTRA_LAYER_COUNT = 4;

    /// <summary>
    /// Running minimum and maximum of the remapped first noise value. They start outside [0, 1], so
    /// the first cube replaces both. applyNoise never resets them, so the logged range covers every
    /// call since the object was created.
    /// </summary>
    private float minVal = 100f;
    private float maxVal = -100f;

    /// <summary>
    /// Row-major cube grid filled by initCubes: the cube in column j and row i sits at index i ×
    /// 150 + j and position (j, 0, i). applyNoise and resetCubePos loop over it and throw if
    /// initCubes has not run.
    /// </summary>
    [HideInInspector]
    public GameObject[] go_array;

    /// <summary>
    /// Next free slot in array_vertices. Only addVertex moves it forward, and createMeshVertices
    /// resets it at the start of each call.
    /// </summary>
    private int arrayIdx = 0;

    /// <summary>
    /// Rebuilds the vertex set for one piece. Each addVertex call takes the next slot, so the order
    /// of the calls fixes every vertex's index in the result, and inserting or moving a call shifts
    /// all later indices. Only positions are set on the mesh: no triangles, normals or UVs. A type
    /// value outside the four branches skips them all and yields an empty vertex array.
    /// </summary>
    public void createMeshVertices(MeshType type){
        Mesh mesh = new Mesh();
        // Starts writing at the first slot again. Without this reset, a second call would append
        // after the previous piece, and both pieces would be copied into the mesh.
        arrayIdx = 0;

        // The filter holds this same Mesh object, so the vertices assigned at the end show up on
        // it without a second assignment.
        meshFilter.sharedMesh = mesh;

        // Curve piece: the open faces are z = 1.5 and x = 1.5 only. Every vertex written for the x
        // side is the z-side vertex written just before it with x and z swapped, which is a mirror
        // in the plane x = z.
        if(type == MeshType.PipelineCurve){
            float r = 0f;

            float angle = 0;
            float angle02 = 0;
            // Works out to about 9 degrees. Atan(1.3763794) is about 54 degrees (0.9425 rad); 90 −
            // 54 = 36; and 36 / 4 = 9, where 4 is DETAIL_LAYER_COUNT / 2 in integer arithmetic.
            float angle_inc = (90f * Mathf.Deg2Rad - Mathf.Atan(1.3763794f)) / (DETAIL_LAYER_COUNT / 2);

            //inner cylinder
            {
                // One vertex on each axis at the inset distance. They are written before the
                // rings, so they take indices 0 and 1, and only the curve branch adds them.
                addVertex(new Vector3(PIPELINE_INNER_RING_POS, 0, 0));
                addVertex(new Vector3(0, 0, PIPELINE_INNER_RING_POS));
            }

            //curve
            {
                // First pass: for each of the 36 angles, one vertex per ring (outer, ring01,
                // ring02) on each of the two faces, in that order. That is six per angle and 216
                // in all.
                for(int n = 0; n < 9; n++){
                    for(int k = 0; k < DETAIL_EXTRA_LAYER_COUNT; k++){
                        // Rounding to whole degrees removes float drift: angle = 9 × (n + 10k +
                        // 6). So k = 0..3 gives the bands 54–126, 144–216, 234–306 and 324–396,
                        // each nine steps of 9 degrees, with 18-degree gaps between bands. For
                        // example, n = 8, k = 1 gives 9 × 24 = 216. Values above 360 simply wrap
                        // through Cos and Sin.
                        angle = Mathf.Round((angle_inc * n + (10 * k + 6) * angle_inc) * Mathf.Rad2Deg);
                        // The outer ring on the z = 1.5 face traces the angle in the XY plane, and
                        // the x-face copy puts the cosine on z. At angle 90 the pair is about (0,
                        // 1.42459, 1.5) and (1.5, 1.42459, 0).
                        addVertex(new Vector3( Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS, Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS, 1.5f));
                        addVertex(new Vector3( 1.5f, Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS, Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS));

                        addVertex(new Vector3( Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS_INNER_RING01, Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS_INNER_RING01, 1.5f));
                        addVertex(new Vector3( 1.5f, Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS_INNER_RING01,Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS_INNER_RING01));

                        // Ring02 sits on the inset plane at 1.389605, not on the face, so its
                        // points lie slightly inside the opening.
                        addVertex(new Vector3( Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS_INNER_RING02, Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS_INNER_RING02, PIPELINE_INNER_RING_POS));
                        addVertex(new Vector3( PIPELINE_INNER_RING_POS, Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS_INNER_RING02, Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS_INNER_RING02));
                    }
                }

                // Second pass over the same 36 angles. It adds the 1.47 row on both faces, then an
                // arc of getCurvatureVerticesCount(r) points between them, so the number of
                // vertices written per angle varies.
                for(int n = 0; n < 9; n++){
                    for(int k = 0; k < DETAIL_EXTRA_LAYER_COUNT; k++){
                        angle = Mathf.Round((angle_inc * n + (10 * k + 6) * angle_inc) * Mathf.Rad2Deg);

                        // Same outer-radius positions as the first pass, pulled in from 1.5 to
                        // 1.47. These two vertices are the endpoints the arc below runs between.
                        addVertex(new Vector3(Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS, Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS, PIPELINE_EXTRA_VERTICES_RING_POS));
                        addVertex(new Vector3(PIPELINE_EXTRA_VERTICES_RING_POS, Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS, Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS));

                        // Signed arc radius: the ring point's x offset from the arc centre at x =
                        // 1.47. It is negative for every angle because the ring radius 1.42459 is
                        // below 1.47, so the arc bends back toward the origin. For example, angle
                        // 360 gives about −0.045, angle 90 gives −1.47, and angle 180 gives about
                        // −2.895.
                        r = Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS - PIPELINE_EXTRA_VERTICES_RING_POS;
                        // For example, |r| = 0.045 gives 3 points; angle 54 (r about −0.633) gives
                        // round(5.48) + 2 = 7; angles 90 and 180 give 13.
                        int rot_count = getCurvatureVerticesCount(r);

                        for(int i = 1; i <= rot_count; i++){
                            // About 1.146 degrees. The arc points are spread over the open range
                            // (min_angle, 90 − min_angle), so none of them coincides with the
                            // 1.47-row vertices at 0 and 90 degrees.
                            float min_angle = Mathf.Asin(0.01999998f) * Mathf.Rad2Deg;
                            // Splits the span into rot_count + 1 equal steps and keeps the inner
                            // rot_count marks. With rot_count = 3, step = (90 − 2.292) / 4 ≈
                            // 21.93, giving 23.07, 45.00 and 66.93 degrees. The marks are
                            // symmetric, pairing as a and 90 − a.
                            angle02 = min_angle + ((90.0f - (2 * min_angle)) / ((float)rot_count + 1)) * i;

                            // Quarter circle around (1.47, y, 1.47) in a plane of constant y,
                            // where y is this angle's ring height. At angle02 = 0 it would be
                            // (cos(angle)·1.42459, y, 1.47), the z-side row vertex; at 90 it would
                            // be (1.47, y, cos(angle)·1.42459), the x-side one.
                            addVertex(new Vector3( Mathf.Cos(angle02 * Mathf.Deg2Rad) * r + PIPELINE_EXTRA_VERTICES_RING_POS, Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS, Mathf.Sin(angle02 * Mathf.Deg2Rad) * r + PIPELINE_EXTRA_VERTICES_RING_POS));
                        }
                    }
                }
            }

            //outer Sidebar
            {
                // Bottom side-bar points. Each pass of var03 (−1, then +1) adds four points per
                // plane, and the two passes together cover all eight sign and swap combinations.
                // They are written on the z = 1.5 face, the x = 1.5 face and both 1.47 rows.
                for(int var03 = -1; var03 <= 1; var03 += 2){
                    addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * var03, 1.5f));
                    addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * var03, 1.5f));
                    addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03, 1.5f));  
                    addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03, 1.5f));

                    // The x-face copies are the z-face points with x and z swapped, as with the
                    // rings.
                    addVertex(new Vector3(1.5f, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03));
                    addVertex(new Vector3(1.5f, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03));  
                    addVertex(new Vector3(1.5f, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03));
                    addVertex(new Vector3(1.5f, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03));

                    // The same points on the two 1.47 rows. These are the endpoints for the
                    // side-bar arcs built next.
                    addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * var03, PIPELINE_EXTRA_VERTICES_RING_POS));
                    addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * var03,PIPELINE_EXTRA_VERTICES_RING_POS));
                    addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03, PIPELINE_EXTRA_VERTICES_RING_POS));  
                    addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03, PIPELINE_EXTRA_VERTICES_RING_POS));

                    addVertex(new Vector3(PIPELINE_EXTRA_VERTICES_RING_POS, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03));
                    addVertex(new Vector3(PIPELINE_EXTRA_VERTICES_RING_POS, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03));  
                    addVertex(new Vector3(PIPELINE_EXTRA_VERTICES_RING_POS, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03));
                    addVertex(new Vector3(PIPELINE_EXTRA_VERTICES_RING_POS, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03));
                    
                }

                // Arcs between the z-side and x-side copies of the side-bar points with x =
                // ±1.2409; var02 picks y = ±0.9016. With var01 = −1, R = 1.47 − 1.2409 = 0.2291,
                // giving 4 points on an arc that starts at x = 1.2409. With var01 = +1, R =
                // 2.7109, giving 13 points on an arc that starts at x = −1.2409 and sweeps across
                // the far side.
                for(int var01 = -1; var01 <= 1; var01 += 2){    
                    float R = PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * var01 + PIPELINE_EXTRA_VERTICES_RING_POS;
                    int rot_count = getCurvatureVerticesCount(R);

                    for(int var02 = -1; var02 <= 1; var02 += 2){ 
                        for(int i = 1; i <= rot_count; i++){
                            float min_angle = Mathf.Asin(0.01999998f) * Mathf.Rad2Deg;
                            angle02 = min_angle + ((90.0f - (2 * min_angle)) / ((float)rot_count + 1)) * i;

                            // Same arc form as the ring arcs, but with R negated, so a positive R
                            // bends toward the origin. At angle02 = 0 it would be (1.47 − R, y,
                            // 1.47), and at 90 it would be (1.47, y, 1.47 − R).
                            addVertex(new Vector3( Mathf.Cos(angle02 * Mathf.Deg2Rad) * R * -1f + PIPELINE_EXTRA_VERTICES_RING_POS, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * var02, Mathf.Sin(angle02 * Mathf.Deg2Rad) * R * -1f + PIPELINE_EXTRA_VERTICES_RING_POS));
                        }
                    }
                }

                // Same as above for the side-bar points with x = ±0.9016, at y = ±1.2409. R is
                // 0.5684 (round(4.93) + 2 = 7 points) or 2.3716 (13 points).
                for(int var01 = -1; var01 <= 1; var01 += 2){    
                    float R = PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * var01 + PIPELINE_EXTRA_VERTICES_RING_POS;
                    int rot_count = getCurvatureVerticesCount(R);

                    for(int var02 = -1; var02 <= 1; var02 += 2){ 
                       for(int i = 1; i <= rot_count; i++){
                            float min_angle = Mathf.Asin(0.01999998f) * Mathf.Rad2Deg;
                            angle02 = min_angle + ((90.0f - (2 * min_angle)) / ((float)rot_count + 1)) * i;

                            addVertex(new Vector3( Mathf.Cos(angle02 * Mathf.Deg2Rad) * R * -1f + PIPELINE_EXTRA_VERTICES_RING_POS, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * var02, Mathf.Sin(angle02 * Mathf.Deg2Rad) * R * -1f + PIPELINE_EXTRA_VERTICES_RING_POS));
                        }
                    }
                }
            }



            // Top side-bar points, written on the same four planes with the same eight-fold
            // mirroring and in the same order as the bottom ones.
            for(int var03 = -1; var03 <= 1; var03 += 2){
                addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * var03, 1.5f));
                addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * var03, 1.5f));
                addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03, 1.5f));  
                addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03, 1.5f));
                
                addVertex(new Vector3(1.5f, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03));
                addVertex(new Vector3(1.5f, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03));  
                addVertex(new Vector3(1.5f, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03));
                addVertex(new Vector3(1.5f, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03));

                addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * var03, PIPELINE_EXTRA_VERTICES_RING_POS));
                addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * var03,PIPELINE_EXTRA_VERTICES_RING_POS));
                addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03, PIPELINE_EXTRA_VERTICES_RING_POS));  
                addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03, PIPELINE_EXTRA_VERTICES_RING_POS));

                addVertex(new Vector3(PIPELINE_EXTRA_VERTICES_RING_POS, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03));
                addVertex(new Vector3(PIPELINE_EXTRA_VERTICES_RING_POS, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03));  
                addVertex(new Vector3(PIPELINE_EXTRA_VERTICES_RING_POS, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03));
                addVertex(new Vector3(PIPELINE_EXTRA_VERTICES_RING_POS, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03));

            }

            // Arcs for the top points with x = ±1.2475, at y = ±0.9668. R is 0.2225 (4 points) or
            // 2.7175 (13 points).
            for(int var01 = -1; var01 <= 1; var01 += 2){    
                float R = PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * var01 + PIPELINE_EXTRA_VERTICES_RING_POS;
                int rot_count = getCurvatureVerticesCount(R);

                for(int var02 = -1; var02 <= 1; var02 += 2){   
                    for(int i = 1; i <= rot_count; i++){
                            float min_angle = Mathf.Asin(0.01999998f) * Mathf.Rad2Deg;
                            angle02 = min_angle + ((90.0f - (2 * min_angle)) / ((float)rot_count + 1)) * i;

                            addVertex(new Vector3( Mathf.Cos(angle02 * Mathf.Deg2Rad) * R * -1f + PIPELINE_EXTRA_VERTICES_RING_POS, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * var02, Mathf.Sin(angle02 * Mathf.Deg2Rad) * R * -1f + PIPELINE_EXTRA_VERTICES_RING_POS));
                        }
                    }
                }
                    

            
            // Arcs for the top points with x = ±0.9668, at y = ±1.2475. R is 0.5032 (round(4.36) +
            // 2 = 6 points) or 2.4368 (13 points).
            for(int var01 = -1; var01 <= 1; var01 += 2){    
                float R = PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * var01 + PIPELINE_EXTRA_VERTICES_RING_POS;
                int rot_count = getCurvatureVerticesCount(R);

                for(int var02 = -1; var02 <= 1; var02 += 2){   
                    for(int i = 1; i <= rot_count; i++){
                            float min_angle = Mathf.Asin(0.01999998f) * Mathf.Rad2Deg;
                            angle02 = min_angle + ((90.0f - (2 * min_angle)) / ((float)rot_count + 1)) * i;

                            addVertex(new Vector3( Mathf.Cos(angle02 * Mathf.Deg2Rad) * R * -1f + PIPELINE_EXTRA_VERTICES_RING_POS, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * var02, Mathf.Sin(angle02 * Mathf.Deg2Rad) * R * -1f + PIPELINE_EXTRA_VERTICES_RING_POS));
                        }
                    }
                }
        }else if(type == MeshType.PipelineTJunction){

            // T piece: the open faces are z = +1.5, z = −1.5 and x = +1.5. Each z-face vertex also
            // gets a −z mirror. The x ≤ 0 side has no opening, so angles there get a mid-plane row
            // instead of arcs.
            float r = 0f;

            float angle = 0;
            float angle02 = 0;
            float angle_inc = (90f * Mathf.Deg2Rad - Mathf.Atan(1.3763794f)) / (DETAIL_LAYER_COUNT / 2);

            //curve
            {
                // Twelve vertices per angle, 432 in all: three each for outer, ring01 and ring02
                // (at +z, −z, then +x), plus three ring02-radius points on the line y = 0.
                for(int n = 0; n < 9; n++){
                    for(int k = 0; k < DETAIL_EXTRA_LAYER_COUNT; k++){
     
                        angle = Mathf.Round((angle_inc * n + (10 * k + 6) * angle_inc) * Mathf.Rad2Deg);
                        addVertex(new Vector3( Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS, Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS, 1.5f));
                        addVertex(new Vector3( Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS, Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS, -1.5f));
                        addVertex(new Vector3( 1.5f, Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS, Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS));

                        addVertex(new Vector3( Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS_INNER_RING01, Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS_INNER_RING01, 1.5f));
                        addVertex(new Vector3( Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS_INNER_RING01, Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS_INNER_RING01, -1.5f));
                        addVertex(new Vector3( 1.5f, Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS_INNER_RING01,Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS_INNER_RING01));

                        addVertex(new Vector3( Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS_INNER_RING02, Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS_INNER_RING02, PIPELINE_INNER_RING_POS));
                        addVertex(new Vector3( Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS_INNER_RING02, Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS_INNER_RING02, -PIPELINE_INNER_RING_POS));
                        addVertex(new Vector3( PIPELINE_INNER_RING_POS, Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS_INNER_RING02, Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS_INNER_RING02));

                        // These points use only the cosine. Angles with the same cosine (54 and
                        // 306, 126 and 234, and so on) therefore write the same position up to
                        // rounding, but each angle still adds its own vertex.
                        addVertex(new Vector3( Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS_INNER_RING02, 0, PIPELINE_INNER_RING_POS));
                        addVertex(new Vector3( Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS_INNER_RING02, 0, -PIPELINE_INNER_RING_POS));
                        addVertex(new Vector3( PIPELINE_INNER_RING_POS, 0, Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS_INNER_RING02));
                    }
                }

                // Second pass: the 1.47 rows on all three faces, then a z = 0 vertex, arcs, or
                // both, depending on the angle.
                for(int n = 0; n < 9; n++){
                    for(int k = 0; k < DETAIL_EXTRA_LAYER_COUNT; k++){
                        angle = Mathf.Round((angle_inc * n + (10 * k + 6) * angle_inc) * Mathf.Rad2Deg);

                        addVertex(new Vector3(Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS, Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS, PIPELINE_EXTRA_VERTICES_RING_POS));
                        addVertex(new Vector3(Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS, Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS, -PIPELINE_EXTRA_VERTICES_RING_POS));
                        addVertex(new Vector3(PIPELINE_EXTRA_VERTICES_RING_POS, Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS, Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS));

                        // Angles 90 through 270, where cos ≤ 0 on the closed side, get a vertex on
                        // the z = 0 mid-plane at the outer radius. angle is a whole number, so 90
                        // and 270 pass this test and the next one, and get both the vertex and
                        // arcs.
                        if(angle > 89.9f && angle < 270.1f){
                            addVertex(new Vector3(Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS, Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS, 0));
                        }
 
                        // Angles up to 90 and from 270 on, where cos ≥ 0 on the side facing the x
                        // opening, get two arcs each, one toward the +z face and one toward the −z
                        // face. These are 54–90, 270–306 and 324–396: 19 of the 36 angles.
                        if(angle < 90.1f || angle > 269.9f){
                            r = Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS - PIPELINE_EXTRA_VERTICES_RING_POS;
                            int rot_count = getCurvatureVerticesCount(r);

                            for(int i = 1; i <= rot_count; i++){
                                float min_angle = Mathf.Asin(0.01999998f) * Mathf.Rad2Deg;
                                angle02 = min_angle + ((90.0f - (2 * min_angle)) / ((float)rot_count + 1)) * i;

                                addVertex(new Vector3( Mathf.Cos(angle02 * Mathf.Deg2Rad) * r + PIPELINE_EXTRA_VERTICES_RING_POS, Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS, Mathf.Sin(angle02 * Mathf.Deg2Rad) * r + PIPELINE_EXTRA_VERTICES_RING_POS));
                            }

                            for(int i = 1; i <= rot_count; i++){
                                float min_angle = Mathf.Asin(0.01999998f) * Mathf.Rad2Deg;
                                angle02 = min_angle + ((90.0f - (2 * min_angle)) / ((float)rot_count + 1)) * i;

                                // The −z copy: z = −(sin(angle02)·r + 1.47), which mirrors the
                                // first arc through z = 0 while keeping x and y.
                                addVertex(new Vector3( Mathf.Cos(angle02 * Mathf.Deg2Rad) * r + PIPELINE_EXTRA_VERTICES_RING_POS, Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS, Mathf.Sin(angle02 * Mathf.Deg2Rad) * r * -1 - PIPELINE_EXTRA_VERTICES_RING_POS));
                            }
                        }
                    }
                }
            }

            //outer Sidebar
            {
                // The same bottom side-bar points as the curve piece, plus copies at z = −1.5 and
                // z = −1.47. The x rows get no −x copy, matching the single x face.
                for(int var03 = -1; var03 <= 1; var03 += 2){
                    addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * var03, 1.5f));
                    addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * var03, 1.5f));
                    addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03, 1.5f));  
                    addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03, 1.5f));

                    addVertex(new Vector3(1.5f, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03));
                    addVertex(new Vector3(1.5f, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03));  
                    addVertex(new Vector3(1.5f, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03));
                    addVertex(new Vector3(1.5f, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03));

                    // The −z face copies of the four z = 1.5 points above.
                    addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * var03, -1.5f));
                    addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * var03,-1.5f));
                    addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03, -1.5f));  
                    addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03, -1.5f));

                    addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * var03, PIPELINE_EXTRA_VERTICES_RING_POS));
                    addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * var03,PIPELINE_EXTRA_VERTICES_RING_POS));
                    addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03, PIPELINE_EXTRA_VERTICES_RING_POS));  
                    addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03, PIPELINE_EXTRA_VERTICES_RING_POS));

                    addVertex(new Vector3(PIPELINE_EXTRA_VERTICES_RING_POS, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03));
                    addVertex(new Vector3(PIPELINE_EXTRA_VERTICES_RING_POS, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03));  
                    addVertex(new Vector3(PIPELINE_EXTRA_VERTICES_RING_POS, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03));
                    addVertex(new Vector3(PIPELINE_EXTRA_VERTICES_RING_POS, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03));


                    addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * var03, -PIPELINE_EXTRA_VERTICES_RING_POS));
                    addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * var03, -PIPELINE_EXTRA_VERTICES_RING_POS));
                    addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03, -PIPELINE_EXTRA_VERTICES_RING_POS));  
                    addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03, -PIPELINE_EXTRA_VERTICES_RING_POS));
                    
                }
            }

            for(int var03 = -1; var03 <= 1; var03 += 2){
                addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * var03, 1.5f));
                addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * var03, 1.5f));
                addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03, 1.5f));  
                addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03, 1.5f));
                
                addVertex(new Vector3(1.5f, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03));
                addVertex(new Vector3(1.5f, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03));  
                addVertex(new Vector3(1.5f, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03));
                addVertex(new Vector3(1.5f, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03));

                addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * var03, -1.5f));
                addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * var03,-1.5f));
                addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03, -1.5f));  
                addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03, -1.5f));

                addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * var03, PIPELINE_EXTRA_VERTICES_RING_POS));
                addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * var03,PIPELINE_EXTRA_VERTICES_RING_POS));
                addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03, PIPELINE_EXTRA_VERTICES_RING_POS));  
                addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03, PIPELINE_EXTRA_VERTICES_RING_POS));
                

                addVertex(new Vector3(PIPELINE_EXTRA_VERTICES_RING_POS, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03));
                addVertex(new Vector3(PIPELINE_EXTRA_VERTICES_RING_POS, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03));  
                addVertex(new Vector3(PIPELINE_EXTRA_VERTICES_RING_POS, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03));
                addVertex(new Vector3(PIPELINE_EXTRA_VERTICES_RING_POS, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03));


                addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * var03, -PIPELINE_EXTRA_VERTICES_RING_POS));
                addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * var03, -PIPELINE_EXTRA_VERTICES_RING_POS));
                addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03, -PIPELINE_EXTRA_VERTICES_RING_POS));  
                addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03, -PIPELINE_EXTRA_VERTICES_RING_POS));
            }

            // Side-bar arcs for x = ±1.2409, as in the curve piece. The R < 1.51 test keeps only
            // var01 = −1 (R = 0.2291, 4 points); var01 = +1 gives R = 2.7109 and is skipped,
            // although its rot_count is still computed first.
            for(int var01 = -1; var01 <= 1; var01 += 2){    
                float R = PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * var01 + PIPELINE_EXTRA_VERTICES_RING_POS;
                int rot_count = getCurvatureVerticesCount(R);

                if(R < 1.51f){
                    for(int var02 = -1; var02 <= 1; var02 += 2){ 
                        for(int i = 1; i <= rot_count; i++){
                            float min_angle = Mathf.Asin(0.01999998f) * Mathf.Rad2Deg;
                            angle02 = min_angle + ((90.0f - (2 * min_angle)) / ((float)rot_count + 1)) * i;

                            addVertex(new Vector3( Mathf.Cos(angle02 * Mathf.Deg2Rad) * R * -1f + PIPELINE_EXTRA_VERTICES_RING_POS, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * var02, Mathf.Sin(angle02 * Mathf.Deg2Rad) * R * -1f + PIPELINE_EXTRA_VERTICES_RING_POS));
                            // The −z copy: z = sin(angle02)·R − 1.47 is the negation of the z on
                            // the line above.
                            addVertex(new Vector3( Mathf.Cos(angle02 * Mathf.Deg2Rad) * R * -1f + PIPELINE_EXTRA_VERTICES_RING_POS, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * var02, Mathf.Sin(angle02 * Mathf.Deg2Rad) * R - PIPELINE_EXTRA_VERTICES_RING_POS));
                        }
                    }
                }
            }

            // The arc kept here is R = 0.5684 (7 points) at y = ±1.2409; R = 2.3716 is skipped.
            for(int var01 = -1; var01 <= 1; var01 += 2){    
                float R = PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * var01 + PIPELINE_EXTRA_VERTICES_RING_POS;
                int rot_count = getCurvatureVerticesCount(R);

                if(R < 1.51f){
                    for(int var02 = -1; var02 <= 1; var02 += 2){ 
                        for(int i = 1; i <= rot_count; i++){
                            float min_angle = Mathf.Asin(0.01999998f) * Mathf.Rad2Deg;
                            angle02 = min_angle + ((90.0f - (2 * min_angle)) / ((float)rot_count + 1)) * i;

                            addVertex(new Vector3( Mathf.Cos(angle02 * Mathf.Deg2Rad) * R * -1f + PIPELINE_EXTRA_VERTICES_RING_POS, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * var02, Mathf.Sin(angle02 * Mathf.Deg2Rad) * R * -1f + PIPELINE_EXTRA_VERTICES_RING_POS));
                            addVertex(new Vector3( Mathf.Cos(angle02 * Mathf.Deg2Rad) * R * -1f + PIPELINE_EXTRA_VERTICES_RING_POS, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * var02, Mathf.Sin(angle02 * Mathf.Deg2Rad) * R - PIPELINE_EXTRA_VERTICES_RING_POS));
                        }
                    }
                }
            }

            // The arc kept here is R = 0.2225 (4 points) at y = ±0.9668; R = 2.7175 is skipped.
            for(int var01 = -1; var01 <= 1; var01 += 2){    
                float R = PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * var01 + PIPELINE_EXTRA_VERTICES_RING_POS;
                int rot_count = getCurvatureVerticesCount(R);

                if(R < 1.51f){
                    for(int var02 = -1; var02 <= 1; var02 += 2){   
                        for(int i = 1; i <= rot_count; i++){
                            float min_angle = Mathf.Asin(0.01999998f) * Mathf.Rad2Deg;
                            angle02 = min_angle + ((90.0f - (2 * min_angle)) / ((float)rot_count + 1)) * i;

                            addVertex(new Vector3( Mathf.Cos(angle02 * Mathf.Deg2Rad) * R * -1f + PIPELINE_EXTRA_VERTICES_RING_POS, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * var02, Mathf.Sin(angle02 * Mathf.Deg2Rad) * R * -1f + PIPELINE_EXTRA_VERTICES_RING_POS));
                            addVertex(new Vector3( Mathf.Cos(angle02 * Mathf.Deg2Rad) * R * -1f + PIPELINE_EXTRA_VERTICES_RING_POS, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * var02, Mathf.Sin(angle02 * Mathf.Deg2Rad) * R - PIPELINE_EXTRA_VERTICES_RING_POS));
                        }
                    }
                }
            }
                

            
            // The arc kept here is R = 0.5032 (6 points) at y = ±1.2475; R = 2.4368 is skipped.
            for(int var01 = -1; var01 <= 1; var01 += 2){    
                float R = PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * var01 + PIPELINE_EXTRA_VERTICES_RING_POS;
                int rot_count = getCurvatureVerticesCount(R);

                if(R < 1.51f){
                    for(int var02 = -1; var02 <= 1; var02 += 2){   
                        for(int i = 1; i <= rot_count; i++){
                            float min_angle = Mathf.Asin(0.01999998f) * Mathf.Rad2Deg;
                            angle02 = min_angle + ((90.0f - (2 * min_angle)) / ((float)rot_count + 1)) * i;

                            addVertex(new Vector3( Mathf.Cos(angle02 * Mathf.Deg2Rad) * R * -1f + PIPELINE_EXTRA_VERTICES_RING_POS, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * var02, Mathf.Sin(angle02 * Mathf.Deg2Rad) * R * -1f + PIPELINE_EXTRA_VERTICES_RING_POS));
                            addVertex(new Vector3( Mathf.Cos(angle02 * Mathf.Deg2Rad) * R * -1f + PIPELINE_EXTRA_VERTICES_RING_POS, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * var02, Mathf.Sin(angle02 * Mathf.Deg2Rad) * R - PIPELINE_EXTRA_VERTICES_RING_POS));
                        }
                    }
                }
            }
        }else if(type == MeshType.Pipeline4Junction){

            // Four-way piece: the open faces are z = ±1.5 and x = ±1.5. Every x-face vertex and
            // every arc point also gets an x-negated copy, so all four quadrants of the XZ plane
            // get rings, rows and arcs, and no mid-plane row is written.
            float angle = 0;
            float angle02 = 0;
            float angle03 = 0;
            float angle_inc = (90f * Mathf.Deg2Rad - Mathf.Atan(1.3763794f)) / (DETAIL_LAYER_COUNT / 2);

            //curve
            {
                // Sixteen vertices per angle, 576 in all: each of the three rings on four faces,
                // plus four centre-line points.
                for(int n = 0; n < 9; n++){
                    for(int k = 0; k < DETAIL_EXTRA_LAYER_COUNT; k++){
     
                        angle = Mathf.Round((angle_inc * n + (10 * k + 6) * angle_inc) * Mathf.Rad2Deg);
                        addVertex(new Vector3( Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS, Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS, 1.5f));
                        addVertex(new Vector3( Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS, Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS, -1.5f));
                        addVertex(new Vector3( 1.5f, Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS, Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS));
                        // The −x face copy: the +x vertex with x negated.
                        addVertex(new Vector3( -1.5f, Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS, Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS));

                        addVertex(new Vector3( Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS_INNER_RING01, Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS_INNER_RING01, 1.5f));
                        addVertex(new Vector3( Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS_INNER_RING01, Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS_INNER_RING01, -1.5f));
                        addVertex(new Vector3( 1.5f, Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS_INNER_RING01, Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS_INNER_RING01));
                        addVertex(new Vector3( -1.5f, Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS_INNER_RING01, Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS_INNER_RING01));

                        addVertex(new Vector3( Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS_INNER_RING02, Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS_INNER_RING02, PIPELINE_INNER_RING_POS));
                        addVertex(new Vector3( Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS_INNER_RING02, Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS_INNER_RING02, -PIPELINE_INNER_RING_POS));
                        addVertex(new Vector3( PIPELINE_INNER_RING_POS, Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS_INNER_RING02, Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS_INNER_RING02));
                        addVertex(new Vector3( -PIPELINE_INNER_RING_POS, Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS_INNER_RING02, Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS_INNER_RING02));

                        addVertex(new Vector3( Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS_INNER_RING02, 0, PIPELINE_INNER_RING_POS));
                        addVertex(new Vector3( Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS_INNER_RING02, 0, -PIPELINE_INNER_RING_POS));
                        addVertex(new Vector3( PIPELINE_INNER_RING_POS, 0, Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS_INNER_RING02));
                        addVertex(new Vector3( -PIPELINE_INNER_RING_POS, 0, Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS_INNER_RING02));
                    }
                }

                // Second pass: four 1.47-row vertices per angle, then four arcs for each angle
                // with cos ≥ 0.
                for(int n = 0; n < 9; n++){
                    for(int k = 0; k < DETAIL_EXTRA_LAYER_COUNT; k++){
                        angle = Mathf.Round((angle_inc * n + (10 * k + 6) * angle_inc) * Mathf.Rad2Deg);

                        addVertex(new Vector3(Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS, Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS, PIPELINE_EXTRA_VERTICES_RING_POS));
                        addVertex(new Vector3(Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS, Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS, -PIPELINE_EXTRA_VERTICES_RING_POS));
                        addVertex(new Vector3(PIPELINE_EXTRA_VERTICES_RING_POS, Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS, Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS));
                        addVertex(new Vector3(-PIPELINE_EXTRA_VERTICES_RING_POS, Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS, Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS));
 
                        // Only angles with cos ≥ 0 run arcs, yet all quadrants are covered. The
                        // x-negated copy of angle a's arc starts at the ring vertex of angle 180 −
                        // a (same y, negated cosine). So 54–90 covers 90–126, 270–306 covers
                        // 234–270, and 324–396 covers 144–216.
                        if(angle < 90.1f || angle > 269.9f){
                            float r = Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS - PIPELINE_EXTRA_VERTICES_RING_POS;
                            int rot_count = getCurvatureVerticesCount(r);

                            for(int i = 1; i <= rot_count; i++){
                                float min_angle = Mathf.Asin(0.01999998f) * Mathf.Rad2Deg;
                                angle03 = min_angle + ((90.0f - (2 * min_angle)) / ((float)rot_count + 1)) * i;

                                addVertex(new Vector3( Mathf.Cos(angle03 * Mathf.Deg2Rad) * r + PIPELINE_EXTRA_VERTICES_RING_POS, Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS, Mathf.Sin(angle03 * Mathf.Deg2Rad) * r + PIPELINE_EXTRA_VERTICES_RING_POS));
                                // The x-negated copy of the +z arc. Together with the −z pair
                                // below, each angle adds 4 × rot_count points.
                                addVertex(new Vector3( -(Mathf.Cos(angle03 * Mathf.Deg2Rad) * r + PIPELINE_EXTRA_VERTICES_RING_POS), Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS, Mathf.Sin(angle03 * Mathf.Deg2Rad) * r + PIPELINE_EXTRA_VERTICES_RING_POS));
                            }

                            for(int i = 1; i <= rot_count; i++){
                                float min_angle = Mathf.Asin(0.01999998f) * Mathf.Rad2Deg;
                                angle03 = min_angle + ((90.0f - (2 * min_angle)) / ((float)rot_count + 1)) * i;

                                addVertex(new Vector3( Mathf.Cos(angle03 * Mathf.Deg2Rad) * r + PIPELINE_EXTRA_VERTICES_RING_POS, Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS, Mathf.Sin(angle03 * Mathf.Deg2Rad) * r * -1 - PIPELINE_EXTRA_VERTICES_RING_POS));
                                addVertex(new Vector3( -(Mathf.Cos(angle03 * Mathf.Deg2Rad) * r + PIPELINE_EXTRA_VERTICES_RING_POS), Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS, Mathf.Sin(angle03 * Mathf.Deg2Rad) * r * -1 - PIPELINE_EXTRA_VERTICES_RING_POS));
                            }
                        }
                    }
                }
            }

            //outer Sidebar
            {
                for(int var03 = -1; var03 <= 1; var03 += 2){
                    addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * var03, 1.5f));
                    addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * var03, 1.5f));
                    addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03, 1.5f));  
                    addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03, 1.5f));

                    addVertex(new Vector3(1.5f, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03));
                    addVertex(new Vector3(1.5f, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03));  
                    addVertex(new Vector3(1.5f, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03));
                    addVertex(new Vector3(1.5f, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03));

                    addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * var03, -1.5f));
                    addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * var03,-1.5f));
                    addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03, -1.5f));  
                    addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03, -1.5f));

                    addVertex(new Vector3(-1.5f, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03));
                    addVertex(new Vector3(-1.5f, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03));  
                    addVertex(new Vector3(-1.5f, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03));
                    addVertex(new Vector3(-1.5f, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03));

                    addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * var03, PIPELINE_EXTRA_VERTICES_RING_POS));
                    addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * var03,PIPELINE_EXTRA_VERTICES_RING_POS));
                    addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03, PIPELINE_EXTRA_VERTICES_RING_POS));  
                    addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03, PIPELINE_EXTRA_VERTICES_RING_POS));

                    addVertex(new Vector3(PIPELINE_EXTRA_VERTICES_RING_POS, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03));
                    addVertex(new Vector3(PIPELINE_EXTRA_VERTICES_RING_POS, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03));  
                    addVertex(new Vector3(PIPELINE_EXTRA_VERTICES_RING_POS, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03));
                    addVertex(new Vector3(PIPELINE_EXTRA_VERTICES_RING_POS, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03));


                    addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * var03, -PIPELINE_EXTRA_VERTICES_RING_POS));
                    addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * var03, -PIPELINE_EXTRA_VERTICES_RING_POS));
                    addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03, -PIPELINE_EXTRA_VERTICES_RING_POS));  
                    addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03, -PIPELINE_EXTRA_VERTICES_RING_POS));

                    // The literal −1.47f equals −PIPELINE_EXTRA_VERTICES_RING_POS. If the constant
                    // changes, these −x rows keep the old value, as do the matching rows in the
                    // top block and in the six-way piece.
                    addVertex(new Vector3(-1.47f, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03));
                    addVertex(new Vector3(-1.47f, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03));  
                    addVertex(new Vector3(-1.47f, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03));
                    addVertex(new Vector3(-1.47f, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03));
                    
                }
            }

            for(int var03 = -1; var03 <= 1; var03 += 2){
                addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * var03, 1.5f));
                addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * var03, 1.5f));
                addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03, 1.5f));  
                addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03, 1.5f));
                
                addVertex(new Vector3(1.5f, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03));
                addVertex(new Vector3(1.5f, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03));  
                addVertex(new Vector3(1.5f, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03));
                addVertex(new Vector3(1.5f, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03));

                addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * var03, -1.5f));
                addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * var03,-1.5f));
                addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03, -1.5f));  
                addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03, -1.5f));

                addVertex(new Vector3(-1.5f, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03));
                addVertex(new Vector3(-1.5f, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03));  
                addVertex(new Vector3(-1.5f, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03));
                addVertex(new Vector3(-1.5f, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03));

                addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * var03, PIPELINE_EXTRA_VERTICES_RING_POS));
                addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * var03,PIPELINE_EXTRA_VERTICES_RING_POS));
                addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03, PIPELINE_EXTRA_VERTICES_RING_POS));  
                addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03, PIPELINE_EXTRA_VERTICES_RING_POS));
                
                addVertex(new Vector3(PIPELINE_EXTRA_VERTICES_RING_POS, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03));
                addVertex(new Vector3(PIPELINE_EXTRA_VERTICES_RING_POS, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03));  
                addVertex(new Vector3(PIPELINE_EXTRA_VERTICES_RING_POS, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03));
                addVertex(new Vector3(PIPELINE_EXTRA_VERTICES_RING_POS, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03));

                addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * var03, -PIPELINE_EXTRA_VERTICES_RING_POS));
                addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * var03, -PIPELINE_EXTRA_VERTICES_RING_POS));
                addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03, -PIPELINE_EXTRA_VERTICES_RING_POS));  
                addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03, -PIPELINE_EXTRA_VERTICES_RING_POS));

                addVertex(new Vector3(-1.47f, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03));
                addVertex(new Vector3(-1.47f, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03));
                addVertex(new Vector3(-1.47f, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03));
                addVertex(new Vector3(-1.47f, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03));
            }

            // Side-bar arcs as in the T piece, with x-negated copies of both the +z and −z points,
            // so each step of a kept arc gives four points. Again only the R < 1.51 case (var01 =
            // −1) is built.
            for(int var01 = -1; var01 <= 1; var01 += 2){    
  
                float R = PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * var01 + PIPELINE_EXTRA_VERTICES_RING_POS;
                int rot_count = getCurvatureVerticesCount(R);

                if(R < 1.51f){
                    for(int var02 = -1; var02 <= 1; var02 += 2){ 
                        for(int i = 1; i <= rot_count; i++){
                            float min_angle = Mathf.Asin(0.01999998f) * Mathf.Rad2Deg;
                            angle02 = min_angle + ((90.0f - (2 * min_angle)) / ((float)rot_count + 1)) * i;

                            addVertex(new Vector3( Mathf.Cos(angle02 * Mathf.Deg2Rad) * R * -1f + PIPELINE_EXTRA_VERTICES_RING_POS, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * var02, Mathf.Sin(angle02 * Mathf.Deg2Rad) * R * -1f + PIPELINE_EXTRA_VERTICES_RING_POS));
                            addVertex(new Vector3( Mathf.Cos(angle02 * Mathf.Deg2Rad) * R * -1f + PIPELINE_EXTRA_VERTICES_RING_POS, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * var02, Mathf.Sin(angle02 * Mathf.Deg2Rad) * R - PIPELINE_EXTRA_VERTICES_RING_POS));
                            // The x-negated copies of the two points above.
                            addVertex(new Vector3(-(Mathf.Cos(angle02 * Mathf.Deg2Rad) * R * -1f + PIPELINE_EXTRA_VERTICES_RING_POS), PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * var02, Mathf.Sin(angle02 * Mathf.Deg2Rad) * R * -1f + PIPELINE_EXTRA_VERTICES_RING_POS));
                            addVertex(new Vector3(-(Mathf.Cos(angle02 * Mathf.Deg2Rad) * R * -1f + PIPELINE_EXTRA_VERTICES_RING_POS), PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * var02, Mathf.Sin(angle02 * Mathf.Deg2Rad) * R - PIPELINE_EXTRA_VERTICES_RING_POS));
                        }
                    }
                }
            }

            for(int var01 = -1; var01 <= 1; var01 += 2){    
                float R = PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * var01 + PIPELINE_EXTRA_VERTICES_RING_POS;
                int rot_count = getCurvatureVerticesCount(R);

                if(R < 1.51f){
                    for(int var02 = -1; var02 <= 1; var02 += 2){ 
                        for(int i = 1; i <= rot_count; i++){
                            float min_angle = Mathf.Asin(0.01999998f) * Mathf.Rad2Deg;
                            angle02 = min_angle + ((90.0f - (2 * min_angle)) / ((float)rot_count + 1)) * i;

                            addVertex(new Vector3( Mathf.Cos(angle02 * Mathf.Deg2Rad) * R * -1f + PIPELINE_EXTRA_VERTICES_RING_POS, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * var02, Mathf.Sin(angle02 * Mathf.Deg2Rad) * R * -1f + PIPELINE_EXTRA_VERTICES_RING_POS));
                            addVertex(new Vector3( Mathf.Cos(angle02 * Mathf.Deg2Rad) * R * -1f + PIPELINE_EXTRA_VERTICES_RING_POS, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * var02, Mathf.Sin(angle02 * Mathf.Deg2Rad) * R - PIPELINE_EXTRA_VERTICES_RING_POS));
                            addVertex(new Vector3(-(Mathf.Cos(angle02 * Mathf.Deg2Rad) * R * -1f + PIPELINE_EXTRA_VERTICES_RING_POS), PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * var02, Mathf.Sin(angle02 * Mathf.Deg2Rad) * R * -1f + PIPELINE_EXTRA_VERTICES_RING_POS));
                            addVertex(new Vector3(-(Mathf.Cos(angle02 * Mathf.Deg2Rad) * R * -1f + PIPELINE_EXTRA_VERTICES_RING_POS), PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * var02, Mathf.Sin(angle02 * Mathf.Deg2Rad) * R - PIPELINE_EXTRA_VERTICES_RING_POS));
                        }
                    }
                }
            }    

            for(int var01 = -1; var01 <= 1; var01 += 2){    

                float R = PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * var01 + PIPELINE_EXTRA_VERTICES_RING_POS;
                int rot_count = getCurvatureVerticesCount(R);

                if(R < 1.51f){
                    for(int var02 = -1; var02 <= 1; var02 += 2){   
                        for(int i = 1; i <= rot_count; i++){
                            float min_angle = Mathf.Asin(0.01999998f) * Mathf.Rad2Deg;
                            angle02 = min_angle + ((90.0f - (2 * min_angle)) / ((float)rot_count + 1)) * i;

                            addVertex(new Vector3( Mathf.Cos(angle02 * Mathf.Deg2Rad) * R * -1f + PIPELINE_EXTRA_VERTICES_RING_POS, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * var02, Mathf.Sin(angle02 * Mathf.Deg2Rad) * R * -1f + PIPELINE_EXTRA_VERTICES_RING_POS));
                            addVertex(new Vector3( Mathf.Cos(angle02 * Mathf.Deg2Rad) * R * -1f + PIPELINE_EXTRA_VERTICES_RING_POS, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * var02, Mathf.Sin(angle02 * Mathf.Deg2Rad) * R - PIPELINE_EXTRA_VERTICES_RING_POS));
                            addVertex(new Vector3(-(Mathf.Cos(angle02 * Mathf.Deg2Rad) * R * -1f + PIPELINE_EXTRA_VERTICES_RING_POS), PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * var02, Mathf.Sin(angle02 * Mathf.Deg2Rad) * R * -1f + PIPELINE_EXTRA_VERTICES_RING_POS));
                            addVertex(new Vector3(-(Mathf.Cos(angle02 * Mathf.Deg2Rad) * R * -1f + PIPELINE_EXTRA_VERTICES_RING_POS), PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * var02, Mathf.Sin(angle02 * Mathf.Deg2Rad) * R - PIPELINE_EXTRA_VERTICES_RING_POS));                        }
                    }
                }
            }
                
            
            for(int var01 = -1; var01 <= 1; var01 += 2){    
                float R = PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * var01 + PIPELINE_EXTRA_VERTICES_RING_POS;
                int rot_count = getCurvatureVerticesCount(R);

                if(R < 1.51f){
                    for(int var02 = -1; var02 <= 1; var02 += 2){   
                        for(int i = 1; i <= rot_count; i++){
                            float min_angle = Mathf.Asin(0.01999998f) * Mathf.Rad2Deg;
                            angle02 = min_angle + ((90.0f - (2 * min_angle)) / ((float)rot_count + 1)) * i;

                            addVertex(new Vector3( Mathf.Cos(angle02 * Mathf.Deg2Rad) * R * -1f + PIPELINE_EXTRA_VERTICES_RING_POS, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * var02, Mathf.Sin(angle02 * Mathf.Deg2Rad) * R * -1f + PIPELINE_EXTRA_VERTICES_RING_POS));
                            addVertex(new Vector3( Mathf.Cos(angle02 * Mathf.Deg2Rad) * R * -1f + PIPELINE_EXTRA_VERTICES_RING_POS, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * var02, Mathf.Sin(angle02 * Mathf.Deg2Rad) * R - PIPELINE_EXTRA_VERTICES_RING_POS));
                            addVertex(new Vector3(-(Mathf.Cos(angle02 * Mathf.Deg2Rad) * R * -1f + PIPELINE_EXTRA_VERTICES_RING_POS), PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * var02, Mathf.Sin(angle02 * Mathf.Deg2Rad) * R * -1f + PIPELINE_EXTRA_VERTICES_RING_POS));
                            addVertex(new Vector3(-(Mathf.Cos(angle02 * Mathf.Deg2Rad) * R * -1f + PIPELINE_EXTRA_VERTICES_RING_POS), PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * var02, Mathf.Sin(angle02 * Mathf.Deg2Rad) * R - PIPELINE_EXTRA_VERTICES_RING_POS));                        }
                    }
                }
                    
            }
        }else if(type == MeshType.Pipeline6Junction){

            // Six-way piece: the open faces are ±1.5 on all three axes. Rings on the y faces lie
            // in the XZ plane. Arcs run along all twelve edges of the cube, but only for the nine
            // angles from 324 to 396.
            float angle = 0;
            float angle02 = 0;
            float angle_inc = (90f * Mathf.Deg2Rad - Mathf.Atan(1.3763794f)) / (DETAIL_LAYER_COUNT / 2);

            //curve
            {
                // Twenty-four vertices per angle, 864 in all: each of the three rings on six
                // faces, plus six centre-line points.
                for(int n = 0; n < 9; n++){
                    for(int k = 0; k < DETAIL_EXTRA_LAYER_COUNT; k++){
     
                        angle = Mathf.Round((angle_inc * n + (10 * k + 6) * angle_inc) * Mathf.Rad2Deg);
                        addVertex(new Vector3( Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS, Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS, 1.5f));
                        addVertex(new Vector3( Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS, Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS, -1.5f));
                        addVertex(new Vector3( 1.5f, Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS, Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS));
                        addVertex(new Vector3( -1.5f, Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS, Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS));
                        // The y-face rings put the cosine on x and the sine on z.
                        addVertex(new Vector3( Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS, 1.5f, Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS));
                        addVertex(new Vector3( Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS, -1.5f, Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS));

                        addVertex(new Vector3( Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS_INNER_RING01, Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS_INNER_RING01, 1.5f));
                        addVertex(new Vector3( Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS_INNER_RING01, Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS_INNER_RING01, -1.5f));
                        addVertex(new Vector3( 1.5f, Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS_INNER_RING01, Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS_INNER_RING01));
                        addVertex(new Vector3( -1.5f, Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS_INNER_RING01, Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS_INNER_RING01));

                        addVertex(new Vector3( Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS_INNER_RING02, Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS_INNER_RING02, PIPELINE_INNER_RING_POS));
                        addVertex(new Vector3( Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS_INNER_RING02, Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS_INNER_RING02, -PIPELINE_INNER_RING_POS));
                        addVertex(new Vector3( PIPELINE_INNER_RING_POS, Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS_INNER_RING02, Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS_INNER_RING02));
                        addVertex(new Vector3( -PIPELINE_INNER_RING_POS, Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS_INNER_RING02, Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS_INNER_RING02));

                        addVertex(new Vector3( Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS_INNER_RING01, 1.5f, Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS_INNER_RING01));
                        addVertex(new Vector3( Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS_INNER_RING01, -1.5f, Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS_INNER_RING01));
                        addVertex(new Vector3( Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS_INNER_RING02, PIPELINE_INNER_RING_POS, Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS_INNER_RING02));
                        addVertex(new Vector3( Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS_INNER_RING02, -PIPELINE_INNER_RING_POS, Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS_INNER_RING02));

                        addVertex(new Vector3( Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS_INNER_RING02, 0, PIPELINE_INNER_RING_POS));
                        addVertex(new Vector3( Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS_INNER_RING02, 0, -PIPELINE_INNER_RING_POS));
                        addVertex(new Vector3( PIPELINE_INNER_RING_POS, 0, Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS_INNER_RING02));
                        addVertex(new Vector3( -PIPELINE_INNER_RING_POS, 0, Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS_INNER_RING02));
                        
                        // Centre-line points on the y-axis inset planes, along the line z = 0.
                        addVertex(new Vector3( Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS_INNER_RING02, PIPELINE_INNER_RING_POS, 0));
                        addVertex(new Vector3( Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS_INNER_RING02, -PIPELINE_INNER_RING_POS, 0));
                    }
                }

                // Second pass: six 1.47-row vertices per angle, then twelve arcs, but only for
                // angles from 324 to 396.
                for(int n = 0; n < 9; n++){
                    for(int k = 0; k < DETAIL_EXTRA_LAYER_COUNT; k++){
                        angle = Mathf.Round((angle_inc * n + (10 * k + 6) * angle_inc) * Mathf.Rad2Deg);

                        addVertex(new Vector3(Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS, Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS, PIPELINE_EXTRA_VERTICES_RING_POS));
                        addVertex(new Vector3(Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS, Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS, -PIPELINE_EXTRA_VERTICES_RING_POS));
                        addVertex(new Vector3(PIPELINE_EXTRA_VERTICES_RING_POS, Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS, Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS));
                        addVertex(new Vector3(-PIPELINE_EXTRA_VERTICES_RING_POS, Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS, Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS));

                        addVertex(new Vector3( Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS, PIPELINE_EXTRA_VERTICES_RING_POS, Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS));
                        addVertex(new Vector3( Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS, -PIPELINE_EXTRA_VERTICES_RING_POS, Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS));
 
                        // Computed for every angle but used only inside the test below. For the
                        // nine kept angles, |r| runs from about 0.045 to 0.318, so rot_count is 3
                        // to 5: 324 and 396 give 5, 333 and 387 give 4, and the rest give 3.
                        float r = Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS - PIPELINE_EXTRA_VERTICES_RING_POS;
                        int rot_count = getCurvatureVerticesCount(r);
                        // Only the k = 3 band, angles 324–396 (within 36 degrees of angle 0),
                        // passes. Each of those angles adds 12 × rot_count points, 396 in total.
                        if(angle > 323.9f){                   
                            for(int i = 1; i <= rot_count; i++){
                                float min_angle = Mathf.Asin(0.01999998f) * Mathf.Rad2Deg;
                                angle02 = min_angle + ((90.0f - (2 * min_angle)) / ((float)rot_count + 1)) * i;

                                // Four arcs in the XZ plane at height y = sin(angle)·1.42459,
                                // built as in the four-way piece.
                                addVertex(new Vector3( Mathf.Cos(angle02 * Mathf.Deg2Rad) * r + PIPELINE_EXTRA_VERTICES_RING_POS, Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS, Mathf.Sin(angle02 * Mathf.Deg2Rad) * r + PIPELINE_EXTRA_VERTICES_RING_POS));
                                addVertex(new Vector3( -(Mathf.Cos(angle02 * Mathf.Deg2Rad) * r + PIPELINE_EXTRA_VERTICES_RING_POS), Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS, Mathf.Sin(angle02 * Mathf.Deg2Rad) * r + PIPELINE_EXTRA_VERTICES_RING_POS));
                            }

                            for(int i = 1; i <= rot_count; i++){
                                float min_angle = Mathf.Asin(0.01999998f) * Mathf.Rad2Deg;
                                angle02 = min_angle + ((90.0f - (2 * min_angle)) / ((float)rot_count + 1)) * i;

                                addVertex(new Vector3( Mathf.Cos(angle02 * Mathf.Deg2Rad) * r + PIPELINE_EXTRA_VERTICES_RING_POS, Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS, Mathf.Sin(angle02 * Mathf.Deg2Rad) * r * -1 - PIPELINE_EXTRA_VERTICES_RING_POS));
                                addVertex(new Vector3( -(Mathf.Cos(angle02 * Mathf.Deg2Rad) * r + PIPELINE_EXTRA_VERTICES_RING_POS), Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS, Mathf.Sin(angle02 * Mathf.Deg2Rad) * r * -1 - PIPELINE_EXTRA_VERTICES_RING_POS));
                            }

                            for(int i = 1; i <= rot_count; i++){
                                float min_angle = Mathf.Asin(0.01999998f) * Mathf.Rad2Deg;
                                angle02 = min_angle + ((90.0f - (2 * min_angle)) / ((float)rot_count + 1)) * i;

                                // Arcs in the XY plane at depth z = sin(angle)·1.42459. At angle02
                                // = 0 one would meet (cos·1.42459, 1.47, sin·1.42459), the y =
                                // 1.47 row vertex of the same angle; the second point mirrors it
                                // to y < 0.
                                addVertex(new Vector3( Mathf.Cos(angle02 * Mathf.Deg2Rad) * r + PIPELINE_EXTRA_VERTICES_RING_POS, PIPELINE_EXTRA_VERTICES_RING_POS +  Mathf.Sin(angle02 * Mathf.Deg2Rad) * r, Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS));
                                addVertex(new Vector3( Mathf.Cos(angle02 * Mathf.Deg2Rad) * r + PIPELINE_EXTRA_VERTICES_RING_POS, -PIPELINE_EXTRA_VERTICES_RING_POS -  Mathf.Sin(angle02 * Mathf.Deg2Rad) * r, Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS));
                            }

                            for(int i = 1; i <= rot_count; i++){
                                float min_angle = Mathf.Asin(0.01999998f) * Mathf.Rad2Deg;
                                angle02 = min_angle + ((90.0f - (2 * min_angle)) / ((float)rot_count + 1)) * i;

                                // The −x copies: x = −(cos(angle02)·r + 1.47), with the same two y
                                // signs.
                                addVertex(new Vector3(-Mathf.Cos(angle02 * Mathf.Deg2Rad) * r - PIPELINE_EXTRA_VERTICES_RING_POS, PIPELINE_EXTRA_VERTICES_RING_POS + Mathf.Sin(angle02 * Mathf.Deg2Rad) * r, Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS));
                                addVertex(new Vector3(-Mathf.Cos(angle02 * Mathf.Deg2Rad) * r - PIPELINE_EXTRA_VERTICES_RING_POS, -PIPELINE_EXTRA_VERTICES_RING_POS -  Mathf.Sin(angle02 * Mathf.Deg2Rad) * r , Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS));
                            }

                            for(int i = 1; i <= rot_count; i++){
                                float min_angle = Mathf.Asin(0.01999998f) * Mathf.Rad2Deg;
                                angle02 = min_angle + ((90.0f - (2 * min_angle)) / ((float)rot_count + 1)) * i;

                                // Arcs in the YZ plane at x = sin(angle)·1.42459, on the +z side
                                // for both y signs. The next loop repeats them on the −z side.
                                addVertex(new Vector3(Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS, PIPELINE_EXTRA_VERTICES_RING_POS + Mathf.Sin(angle02 * Mathf.Deg2Rad) * r, Mathf.Cos(angle02 * Mathf.Deg2Rad) * r + PIPELINE_EXTRA_VERTICES_RING_POS));
                                addVertex(new Vector3(Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS, -PIPELINE_EXTRA_VERTICES_RING_POS -  Mathf.Sin(angle02 * Mathf.Deg2Rad) * r, Mathf.Cos(angle02 * Mathf.Deg2Rad) * r + PIPELINE_EXTRA_VERTICES_RING_POS));
                            }

                            for(int i = 1; i <= rot_count; i++){
                                float min_angle = Mathf.Asin(0.01999998f) * Mathf.Rad2Deg;
                                angle02 = min_angle + ((90.0f - (2 * min_angle)) / ((float)rot_count + 1)) * i;

                                addVertex(new Vector3(Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS, PIPELINE_EXTRA_VERTICES_RING_POS + Mathf.Sin(angle02 * Mathf.Deg2Rad) * r, -Mathf.Cos(angle02 * Mathf.Deg2Rad) * r - PIPELINE_EXTRA_VERTICES_RING_POS));
                                addVertex(new Vector3(Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS, -PIPELINE_EXTRA_VERTICES_RING_POS -  Mathf.Sin(angle02 * Mathf.Deg2Rad) * r, -Mathf.Cos(angle02 * Mathf.Deg2Rad) * r - PIPELINE_EXTRA_VERTICES_RING_POS));
                            }

                        }
                    }
                }
            }

            //outer Sidebar
            {
                // Bottom side-bar points on all six faces and all six 1.47 planes: ten groups of
                // four per pass, 80 vertices in all.
                for(int var03 = -1; var03 <= 1; var03 += 2){
                    addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * var03, 1.5f));
                    addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * var03, 1.5f));
                    addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03, 1.5f));  
                    addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03, 1.5f));

                    addVertex(new Vector3(1.5f, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03));
                    addVertex(new Vector3(1.5f, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03));  
                    addVertex(new Vector3(1.5f, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03));
                    addVertex(new Vector3(1.5f, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03));

                    addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * var03, -1.5f));
                    addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * var03,-1.5f));
                    addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03, -1.5f));  
                    addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03, -1.5f));

                    addVertex(new Vector3(-1.5f, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03));
                    addVertex(new Vector3(-1.5f, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03));  
                    addVertex(new Vector3(-1.5f, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03));
                    addVertex(new Vector3(-1.5f, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03));

                    // The y-face points place the mirrored pattern in x and z with y fixed at
                    // ±1.5, four per pass and eight per face over both passes.
                    addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * var03, 1.5f, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03));
                    addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * var03, 1.5f, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03));  
                    addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03, 1.5f, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03));
                    addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03, 1.5f, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03));

                    addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * var03, -1.5f, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03));
                    addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * var03, -1.5f, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03));  
                    addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03, -1.5f, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03));
                    addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03, -1.5f, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03));

                    addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * var03, PIPELINE_EXTRA_VERTICES_RING_POS));
                    addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * var03,PIPELINE_EXTRA_VERTICES_RING_POS));
                    addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03, PIPELINE_EXTRA_VERTICES_RING_POS));  
                    addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03, PIPELINE_EXTRA_VERTICES_RING_POS));

                    addVertex(new Vector3(PIPELINE_EXTRA_VERTICES_RING_POS, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03));
                    addVertex(new Vector3(PIPELINE_EXTRA_VERTICES_RING_POS, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03));  
                    addVertex(new Vector3(PIPELINE_EXTRA_VERTICES_RING_POS, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03));
                    addVertex(new Vector3(PIPELINE_EXTRA_VERTICES_RING_POS, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03));


                    addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * var03, -PIPELINE_EXTRA_VERTICES_RING_POS));
                    addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * var03, -PIPELINE_EXTRA_VERTICES_RING_POS));
                    addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03, -PIPELINE_EXTRA_VERTICES_RING_POS));  
                    addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03, -PIPELINE_EXTRA_VERTICES_RING_POS));

                    addVertex(new Vector3(-1.47f, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03));
                    addVertex(new Vector3(-1.47f, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03));  
                    addVertex(new Vector3(-1.47f, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03));
                    addVertex(new Vector3(-1.47f, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03));


                    addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * var03, PIPELINE_EXTRA_VERTICES_RING_POS, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03));
                    addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * var03, PIPELINE_EXTRA_VERTICES_RING_POS, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03));  
                    addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03, PIPELINE_EXTRA_VERTICES_RING_POS, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03));
                    addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03, PIPELINE_EXTRA_VERTICES_RING_POS, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03));


                    addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * var03, -PIPELINE_EXTRA_VERTICES_RING_POS, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03));
                    addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * var03, -PIPELINE_EXTRA_VERTICES_RING_POS, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03));  
                    addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03, -PIPELINE_EXTRA_VERTICES_RING_POS, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03));
                    addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var03, -PIPELINE_EXTRA_VERTICES_RING_POS, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var03));
                }
            }

            // Top side-bar points on the same twelve planes, in the same order as the bottom
            // block. This branch adds no side-bar arcs.
            for(int var03 = -1; var03 <= 1; var03 += 2){
                addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * var03, 1.5f));
                addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * var03, 1.5f));
                addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03, 1.5f));  
                addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03, 1.5f));
                
                addVertex(new Vector3(1.5f, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03));
                addVertex(new Vector3(1.5f, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03));  
                addVertex(new Vector3(1.5f, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03));
                addVertex(new Vector3(1.5f, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03));

                addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * var03, -1.5f));
                addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * var03,-1.5f));
                addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03, -1.5f));  
                addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03, -1.5f));

                addVertex(new Vector3(-1.5f, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03));
                addVertex(new Vector3(-1.5f, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03));  
                addVertex(new Vector3(-1.5f, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03));
                addVertex(new Vector3(-1.5f, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03));

                addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * var03, 1.5f, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03));
                addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * var03, 1.5f, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03));  
                addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03, 1.5f, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03));
                addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03, 1.5f, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03));

                addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * var03, -1.5f, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03));
                addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * var03, -1.5f, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03));  
                addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03, -1.5f, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03));
                addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03, -1.5f, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03));

                addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * var03, PIPELINE_EXTRA_VERTICES_RING_POS));
                addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * var03,PIPELINE_EXTRA_VERTICES_RING_POS));
                addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03, PIPELINE_EXTRA_VERTICES_RING_POS));  
                addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03, PIPELINE_EXTRA_VERTICES_RING_POS));
                

                addVertex(new Vector3(PIPELINE_EXTRA_VERTICES_RING_POS, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03));
                addVertex(new Vector3(PIPELINE_EXTRA_VERTICES_RING_POS, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03));  
                addVertex(new Vector3(PIPELINE_EXTRA_VERTICES_RING_POS, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03));
                addVertex(new Vector3(PIPELINE_EXTRA_VERTICES_RING_POS, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03));


                addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * var03, -PIPELINE_EXTRA_VERTICES_RING_POS));
                addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * var03, -PIPELINE_EXTRA_VERTICES_RING_POS));
                addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03, -PIPELINE_EXTRA_VERTICES_RING_POS));  
                addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03, -PIPELINE_EXTRA_VERTICES_RING_POS));

                addVertex(new Vector3(-1.47f, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03));
                addVertex(new Vector3(-1.47f, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03));
                addVertex(new Vector3(-1.47f, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03));
                addVertex(new Vector3(-1.47f, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03));


                addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * var03, PIPELINE_EXTRA_VERTICES_RING_POS, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03));
                addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * var03, PIPELINE_EXTRA_VERTICES_RING_POS, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03));  
                addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03, PIPELINE_EXTRA_VERTICES_RING_POS, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03));
                addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03, PIPELINE_EXTRA_VERTICES_RING_POS, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03));


                addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * var03, -PIPELINE_EXTRA_VERTICES_RING_POS, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03));
                addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * var03, -PIPELINE_EXTRA_VERTICES_RING_POS, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03));  
                addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03, -PIPELINE_EXTRA_VERTICES_RING_POS, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03));
                addVertex(new Vector3(PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var03, -PIPELINE_EXTRA_VERTICES_RING_POS, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var03));
            }
        }

        // Assigns only the arrayIdx vertices written by this call.
        Vector3[] writtenVertices = new Vector3[arrayIdx];
        System.Array.Copy(array_vertices, writtenVertices, arrayIdx);
        mesh.vertices = writtenVertices;
    }

    /// <summary>
    /// Chooses how many points an arc of the given radius gets, ignoring its sign. Radii under 0.07
    /// get 3. From 0.07 up to 1.4 it returns round(|radius| / 1.5 × 13) + 2, but at least 3. From
    /// 1.4 up it returns 13. For example, 0.7 gives 6.07, which rounds to 6, giving 8. Just under
    /// 1.4 the middle formula reaches 14 (1.39 gives 12.05, so 14), so results range from 3 to 14.
    /// </summary>
    private int getCurvatureVerticesCount(float radius){
        int count = PIPELINE_CURVE_CURVATURE_VERTICES_COUNT;
        // Callers pass signed radii (the ring arcs' r is always negative), so only the magnitude
        // matters.
        radius = Mathf.Abs(radius);

        if(radius < 0.070f)
            count = PIPLINE_CURVATURE_MIN_VERTICES_COUNT;
        else if(radius < 1.4f)
            count = Mathf.Max(Mathf.RoundToInt((radius / 1.5f) * PIPELINE_CURVE_CURVATURE_VERTICES_COUNT) + PIPLINE_CURVATURE_MIN_VERTICES_COUNT - 1, PIPLINE_CURVATURE_MIN_VERTICES_COUNT);
        
        
        return count;
    }

    /// <summary>
    /// Appends to array_vertices at arrayIdx. Each of the four shape branches writes well under
    /// 2,500 vertices in a build.
    /// </summary>
    private void addVertex(Vector3 vertexPos){
        // There is no bounds check. Once 10000 vertices have been written in one call, the
        // next write throws IndexOutOfRangeException.
        array_vertices[arrayIdx] = vertexPos;
        arrayIdx++;
    }

    /// <summary>
    /// Fills list_normals with the mesh's current normals. It also appends to list_idx the index of
    /// every vertex lying within 0.0004 on each axis of a face position from the curve piece. For
    /// any other MeshType the target list stays empty, so list_idx gets nothing while list_normals
    /// is still filled.
    /// </summary>
    private void getEdgeNormals (List<Vector3> list_normals, List<int> list_idx, Mesh mesh, MeshType type)
    {
        // Target positions rather than directions. The curve piece gives 176: 88 on each of the z
        // = 1.5 and x = 1.5 faces (36 outer, 36 ring01, 8 bottom and 8 top side-bar points each).
        List<Vector3> list_targetNormals = new List<Vector3>();

        if(type == MeshType.PipelineCurve){
            float angle = 0;
            float angle_inc = (90f * Mathf.Deg2Rad - Mathf.Atan(1.3763794f)) / (DETAIL_LAYER_COUNT / 2);

            //curve
            {
                for(int n = 0; n < 9; n++){
                    for(int k = 0; k < DETAIL_EXTRA_LAYER_COUNT; k++){
                        // Same angle sequence as createMeshVertices. The two loops must stay in
                        // step, or the targets stop matching the built vertices.
                        angle = Mathf.Round((angle_inc * n + (10 * k + 6) * angle_inc) * Mathf.Rad2Deg);
                        list_targetNormals.Add(new Vector3( Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS, Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS, 1.5f));
                        list_targetNormals.Add(new Vector3( 1.5f, Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS, Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS));

                        list_targetNormals.Add(new Vector3( Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS_INNER_RING01, Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS_INNER_RING01, 1.5f));
                        list_targetNormals.Add(new Vector3( 1.5f, Mathf.Sin(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS_INNER_RING01,Mathf.Cos(angle * Mathf.Deg2Rad) * PIPELINE_CURVE_RADIUS_INNER_RING01));
                    }
                }
            }

            //outer Sidebar
            {
                for(int var01 = -1; var01 <= 1; var01 += 2){
                    list_targetNormals.Add(new Vector3(PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var01, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * var01, 1.5f));
                    list_targetNormals.Add(new Vector3(PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var01, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * var01, 1.5f));
                    list_targetNormals.Add(new Vector3(PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var01, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var01, 1.5f));  
                    list_targetNormals.Add(new Vector3(PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var01, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var01, 1.5f));

                    list_targetNormals.Add(new Vector3(1.5f, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * var01, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var01));
                    list_targetNormals.Add(new Vector3(1.5f, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * var01, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var01));  
                    list_targetNormals.Add(new Vector3(1.5f, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var01, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var01));
                    list_targetNormals.Add(new Vector3(1.5f, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_X * -var01, PIPELINE_CURVE_SIDEBAR_BOTTOM_POINT_Y * -var01));
                }
            }

            for(int var01 = -1; var01 <= 1; var01 += 2){
                    list_targetNormals.Add(new Vector3(PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var01, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * var01, 1.5f));
                    list_targetNormals.Add(new Vector3(PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var01, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * var01, 1.5f));
                    list_targetNormals.Add(new Vector3(PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var01, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var01, 1.5f));  
                    list_targetNormals.Add(new Vector3(PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var01, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var01, 1.5f));
                    
                    list_targetNormals.Add(new Vector3(1.5f, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * var01, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var01));
                    list_targetNormals.Add(new Vector3(1.5f, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * var01, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var01));  
                    list_targetNormals.Add(new Vector3(1.5f, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var01, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var01));
                    list_targetNormals.Add(new Vector3(1.5f, PIPELINE_CURVE_SIDEBAR_TOP_POINT_X * -var01, PIPELINE_CURVE_SIDEBAR_TOP_POINT_Y * -var01));
            }  
        }

        // Requires a non-null mesh. The list holds one normal per vertex, so the indices collected
        // below can index it directly.
        mesh.GetNormals(list_normals);
        int normalIDX = 0;
        // Compares every vertex with every target, vertices × 176 tests. An index is added once
        // per matching target, and separate vertices at the same spot are each listed.
        foreach (var vert in mesh.vertices)
        {
            foreach (var nor in list_targetNormals)
            {
                if (compareVertexPos(nor, vert, 0.0004f))
                {  list_idx.Add(normalIDX); }
            }

            normalIDX++;
        }
    }

    /// <summary>
    /// Returns true when b lies strictly inside a box of half-width epsilon around a on every axis;
    /// this is a per-axis test, not a distance test. A value on the box border counts as different.
    /// With epsilon 0.0004 and a.x = 1.5, b.x = 1.5003 passes and 1.5005 fails.
    /// </summary>
    private bool compareVertexPos(Vector3 a, Vector3 b, float epsilon){

        float absX = Mathf.Abs(a.x);
        float absY = Mathf.Abs(a.y);
        float absZ = Mathf.Abs(a.z);

        if(a.x - epsilon < b.x && b.x < a.x + epsilon){

        }else
            return false;

        if(a.y - epsilon < b.y && b.y < a.y + epsilon){

        }else
            return false;

        if(a.z - epsilon < b.z && b.z < a.z + epsilon){

        }else
            return false;
        return true;
    }

    /// <summary>
    /// Recomputes normals in place on the shared mesh of meshToRecalculateNormals, so every object
    /// using that mesh sees the change, and returns that mesh. Returns null when no object is set.
    /// If the object has no MeshFilter, GetComponent returns null and the next line throws.
    /// </summary>
    public Mesh recalculateNormals(){
        if(meshToRecalculateNormals == null)
            return null;

        Mesh mesh = meshToRecalculateNormals.GetComponent<MeshFilter>().sharedMesh;

        mesh.RecalculateNormals();

        return mesh;
    }

    /// <summary>
    /// For the curve piece only: recalculates normals, finds the end-face vertices, and replaces
    /// their normals with vectors lying in the face plane, running radially from the face centre.
    /// Other types do nothing.
    /// </summary>
    public void fixEdgeNormals(MeshType type){
        if(type == MeshType.PipelineCurve){
            Mesh mesh = recalculateNormals();

            List<Vector3> newNormalsList = new List<Vector3>(); 
            List<int> list_idx = new List<int>();  

            getEdgeNormals(newNormalsList, list_idx, mesh, type);

            int outerRingIdx = 0;
            int innerRingIdx = 0;

            // list_idx is in ascending vertex order, so the counters below number the matched face
            // vertices by index.
            foreach(int idx in list_idx){
                // Selects vertices on the x = 1.5 face. The 1.49 cut excludes the 1.47 and
                // 1.389605 rows.
                if(mesh.vertices[idx].x > 1.49f){
                    outerRingIdx ++;

                    // Only matches numbered 1 to 87 on this face are rewritten. Later ones keep
                    // the recalculated normal but are still counted for the log.
                    if(outerRingIdx < 88)
                    {
                        // Distance from the face centre (1.5, 0, 0) within the face. The outer
                        // ring (1.42) and the side-bar points (about 1.53 and 1.58) exceed 1.2 and
                        // get outward vectors; ring01 (about 1.11) gets an inward one. Each
                        // vector's length equals that distance, not 1.
                        if(Mathf.Sqrt(mesh.vertices[idx].y * mesh.vertices[idx].y + mesh.vertices[idx].z * mesh.vertices[idx].z) > 1.2f){
                            newNormalsList[idx] = mesh.vertices[idx] - new Vector3(1.5f,0,0);
                        }else{
                            newNormalsList[idx] = new Vector3(1.5f,0,0) - mesh.vertices[idx];
                        }
                    }
                }

                // Same treatment for the z = 1.5 face around (0, 0, 1.5), with its own counter and
                // the same 87 limit.
                if(mesh.vertices[idx].z > 1.49f){
                    innerRingIdx ++;

                    if(innerRingIdx < 88)
                    {
                        if(Mathf.Sqrt(mesh.vertices[idx].y * mesh.vertices[idx].y + mesh.vertices[idx].x * mesh.vertices[idx].x) > 1.2f){
                            newNormalsList[idx] = mesh.vertices[idx] - new Vector3(0,0,1.5f);
                        }else{
                            newNormalsList[idx] = new Vector3(0,0,1.5f) - mesh.vertices[idx];
                        }
                    }
                }
            }

            // Logs how many matched indices fell on each face, including any past the 87 limit.
            Debug.Log("count01 " + outerRingIdx);
            Debug.Log("count02 " + innerRingIdx);

            // Writes the whole list back. Entries that were not matched keep the values from
            // RecalculateNormals.
            mesh.SetNormals(newNormalsList);
        }
    }

    /// <summary>
    /// Same search as fixEdgeNormals, but every matched vertex on the x = 1.5 or z = 1.5 face gets
    /// a zero normal, with no count limit. Other MeshTypes do nothing.
    /// </summary>
    public void setEdgeNormalstoZero(MeshType type){

        if(type == MeshType.PipelineCurve){
            Mesh mesh = recalculateNormals();

            List<Vector3> newNormalsList = new List<Vector3>(); 
            List<int> list_idx = new List<int>();  

            getEdgeNormals(newNormalsList, list_idx, mesh, type);

            int outerRingIdx = 0;
            int innerRingIdx = 0;

            foreach(int idx in list_idx){
                if(mesh.vertices[idx].x > 1.49f){
                    outerRingIdx ++;
                    newNormalsList[idx] = Vector3.zero;
                }

                if(mesh.vertices[idx].z > 1.49f){
                    innerRingIdx ++;
                    newNormalsList[idx] = Vector3.zero;
                }
            }

            Debug.Log("count01 " + outerRingIdx);
            Debug.Log("count02 " + innerRingIdx);

            mesh.SetNormals(newNormalsList);
        }
    }

    /// <summary>
    /// Builds the 150 × 150 grid as children of this object, one unit apart from (0, 0, 0) to (149,
    /// 0, 149). A second call replaces go_array with the new grid; cubes from the first call stay
    /// as children but are no longer in the array.
    /// </summary>
    public void initCubes()
    {
        go_array = new GameObject[150 * 150];

        transform.position = Vector3.zero;

        for (int i = 0; i < NUMBER_OF_CUBES; i++)
        {
            for (int j = 0; j < NUMBER_OF_CUBES; j++)
            {
                // Logs each index, 22500 lines per call.
                Debug.Log(i * NUMBER_OF_CUBES + j);

                // Each copy of the ResourceDB.terrainTestCube prefab is parented to this object's
                // transform.
                GameObject cube = Instantiate(ResourceDB.terrainTestCube, transform);

                // World position: column j on x, row i on z, y = 0. applyNoise later samples noise
                // at exactly these x and z.
                cube.transform.position = new Vector3(j, 0, i);

                go_array[i * NUMBER_OF_CUBES + j] = cube;
            }
        }
    }

    /// <summary>
    /// Sets each cube's height from two noise samples at its (x, z). It must follow initCubes. With
    /// unchanged settings, repeated calls give the same heights, because every cube is flattened
    /// first and x and z never change.
    /// </summary>
    public void applyNoise()
    {
        // Flattening first stops heights from stacking up across calls, since the offset below is
        // added to y.
        resetCubePos();

        // A new generator is built on every call, so edits to seed and the first noise settings
        // apply here.
        FastNoiseLite noise = new FastNoiseLite(seed);
        noise.SetNoiseType(noiseType);
        noise.SetFrequency(frequency);
        noise.SetFractalOctaves(octaves);

        FastNoiseLite noise01 = new FastNoiseLite(seed01);
        noise01.SetNoiseType(noiseType01);
        noise01.SetFrequency(frequency01);
        noise01.SetFractalOctaves(octaves01);

        foreach(GameObject go_cube in go_array)
        {
            float v = noise.GetNoise(go_cube.transform.position.x, go_cube.transform.position.z);
            // Remaps the sample so −0.9 becomes 0, 0 becomes 0.5 and 0.9 becomes 1, clamping
            // anything beyond. For example, 0.3 becomes 1.2 / 1.8 ≈ 0.667.
            v = Mathf.Clamp((v + 0.9f) / 1.8f, 0f, 1f);

            // Used raw, with no remapping or clamping.
            float v01 = noise01.GetNoise(go_cube.transform.position.x, go_cube.transform.position.z);

            // Height = round(v × 8) + round(v01 × 4), keeping x and z. For example, v = 0.667
            // gives 5.33, which rounds to 5, and v01 = −0.4 gives −1.6, which rounds to −2, so the
            // cube ends at y = 3.
            go_cube.transform.position = new Vector3(go_cube.transform.position.x, go_cube.transform.position.y + Mathf.RoundToInt(v * DETAIL_LAYER_COUNT) + Mathf.RoundToInt(v01 * DETAIL_EXTRA_LAYER_COUNT), go_cube.transform.position.z);
        
            // Tracks the remapped v, so the logged range always lies within [0, 1].
            if(v < minVal)
                minVal = v;
            if(v > maxVal)
                maxVal = v;
        }

        Debug.Log("[ " + minVal + " / " + maxVal + " ]");
    }

    /// <summary>
    /// Sets y to 0 on every cube, keeping x and z. It throws if initCubes has not filled go_array.
    /// </summary>
    public void resetCubePos()
    {
        foreach(GameObject go_cube in go_array)
        {
            go_cube.transform.position = new Vector3(go_cube.transform.position.x, 0, go_cube.transform.position.z);
        }
    }

    /// <summary>
    /// Selects the branch in createMeshVertices. getEdgeNormals, fixEdgeNormals and
    /// setEdgeNormalstoZero act only for PipelineCurve.
    /// </summary>
    public enum MeshType{
        PipelineCurve,
        PipelineTJunction,
        Pipeline4Junction,
        Pipeline6Junction
    }

     /// <summary>
     /// Unity calls this while the object is selected in the editor. It returns early when there is
     /// no mesh, and draws nothing in either case.
     /// </summary>
     public void OnDrawGizmosSelected() {
         if (meshFilter == null || meshFilter.sharedMesh == null)
             return;
     }
}
