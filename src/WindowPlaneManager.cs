/*
 * Groups mergeable windows into shared window planes and builds one draw call list per plane on a
 * job thread. Add and remove commands enter WindowChangeQueue; Update flushes its write side under
 * a lock and queues a job when planes are dirty or commands are pending, never while one is
 * running. The job executes the commands, which file each window into the plane keyed by its
 * rotated axes, batch and grid offsets, then rebuilds one dirty plane's draw calls and sends them
 * out. Emptied planes go back to a pool after a draw call removal is queued.
 */
using System.Collections.Generic;
using UnityEngine;
using RENMETIX;
using System.Runtime.CompilerServices;

public class WindowPlaneManager
{
    /// <summary>
    /// Receives add, remove and free-list commands; the constructor registers a handler for each,
    /// and UpdateMT executes them.
    /// </summary>
    public CommandQueue WindowChangeQueue { get; private set; }
    /// <summary>
    /// Outgoing queue for draw call add/update and remove commands; Update flushes its pending side
    /// and UpdateMT flushes its write side when it finishes.
    /// </summary>
    private CommandQueue windowPlaneDrawCallChangeQueue;

    // data for each window plane.
    private Dictionary<WindowPlaneId, WindowPlane> windowPlanesById = new Dictionary<WindowPlaneId, WindowPlane>();
    /// <summary>
    /// Maps each window id returned by WindowPlane.AddWindow to its plane, so removal can find the
    /// plane from the game object instance id and local window id alone.
    /// </summary>
    private Dictionary<ulong, WindowPlaneId> windowIdToWindowPlaneId = new Dictionary<ulong, WindowPlaneId>();
    // data to track window planes in a dirty state.
    private HashSet<WindowPlaneId> dirtyWindowPlanes = new HashSet<WindowPlaneId>();

    // Pools used to reduce GC activity
    private SimpleObjectPool<List<WindowPlaneDrawCall>> windowPlaneDrawCallListPool =
        new SimpleObjectPool<List<WindowPlaneDrawCall>>(() => new List<WindowPlaneDrawCall>());
    /// <summary>
    /// Planes emptied by HandleWindowRemove come back here and are re-initialised with Init when
    /// reused for a new plane id.
    /// </summary>
    private SimpleObjectPool<WindowPlane> windowPlanePool = new SimpleObjectPool<WindowPlane>(() => new WindowPlane());

    // shared between MT and main thread, WindowPlane is a complex object and shouldn't be shared
    private WindowPlane.TempBatchData windowPlaneTempBatchData = new WindowPlane.TempBatchData();

    /// <summary>
    /// Set when Update queues a job and cleared under the same lock at the end of UpdateMT, so
    /// Update queues a new job only after the previous one has finished.
    /// </summary>
    private bool isJobRunning;

    private JobSystem jobSystem;
    private WindowMergingProcessor processor;

    public WindowPlaneManager(JobSystem jobSystem, WindowMergingProcessor processor, CommandQueue windowPlaneDrawCallChangeQueue)
    {
        this.windowPlaneDrawCallChangeQueue = windowPlaneDrawCallChangeQueue;
        this.jobSystem = jobSystem;
        this.processor = processor;

        // Cached once so every QueueJob call passes the same delegate; the manager itself travels
        // as the job's state object.
        jobSystemCallback = new System.Action<object>(JobSystemCallback);

        // build all rotational equivalencies for each primary axis
        rotationalEquivalencyX = BuildRotationalEquivalencyTable(new Vector3Int(1, 0, 0));
        rotationalEquivalencyY = BuildRotationalEquivalencyTable(new Vector3Int(0, 1, 0));
        rotationalEquivalencyZ = BuildRotationalEquivalencyTable(new Vector3Int(0, 0, 1));

        // register the queue handlers
        WindowChangeQueue = new CommandQueue(4);
        WindowChangeQueue.RegisterCommandHandler((WindowCommand_AddWindow cmd) =>
        {
            HandleWindowAdd(cmd.goInstanceId, cmd.rootPosition, cmd.rootRotation, cmd.windowData);
        });

        WindowChangeQueue.RegisterCommandHandler((WindowCommand_RemoveWindow cmd) =>
        {
            HandleWindowRemove(cmd.goInstanceId, cmd.windowData);
        });

        WindowChangeQueue.RegisterCommandHandler((WindowCommand_FreeList cmd) =>
        {
            windowPlaneDrawCallListPool.returnObject(cmd.freeList);
        });
    }

    /// <summary>
    /// For each window, works out the plane it lies in and its integer coordinates there, creates a
    /// pooled plane on the first use of that id, adds the window and marks the plane dirty so the
    /// next job rebuilds its draw calls.
    /// </summary>
    private void HandleWindowAdd(int goInstanceId, Vector3 rootPosition, Quaternion rootRotation, MergeableWindowData[] windowData)
    {
        foreach (var window in windowData)
        {
            GetWindowPlaneAxisAndSlice(rootPosition, rootRotation, window,
                out var planeAxisX, out var planeAxisY, out var planeScaleX, out var planeScaleY,
                out var axisOffsetX, out var axisOffsetY, out var axisOffsetZ,
                out var planeCoordinates,
                out var localToWorldMatrix);

            // Windows share a plane only when axes, batch and all three offsets match. Example:
            // with a width of 3, positions 1 and 7 along that axis both give offset 1, at plane
            // coordinates 0 and 2.
            var windowPlaneId = new WindowPlaneId(planeAxisX, planeAxisY,
                window.batchId, axisOffsetX, axisOffsetY, axisOffsetZ);

            WindowPlane windowPlane;
            if (!windowPlanesById.TryGetValue(windowPlaneId, out windowPlane))
            {
                windowPlane = windowPlanePool.getObject();
                windowPlane.Init(windowPlaneId, planeAxisX, planeAxisY, planeScaleX, planeScaleY);
                windowPlanesById[windowPlaneId] = windowPlane;

                dirtyWindowPlanes.Add(windowPlaneId);
            }

            // HandleWindowRemove recomputes this id with CreateWindowId from the same instance id
            // and localWindowId, so the two must agree.
            var windowId = windowPlane.AddWindow(goInstanceId, localToWorldMatrix, planeCoordinates, window);
            windowIdToWindowPlaneId[windowId] = windowPlaneId;
            dirtyWindowPlanes.Add(windowPlane.Id);
        }
    }

    /// <summary>
    /// Undoes HandleWindowAdd for each window of one game object: it detaches the window, then
    /// either marks the plane dirty or, when that was its last window, retires the plane.
    /// </summary>
    private void HandleWindowRemove(int goInstanceId, MergeableWindowData[] windowData)
    {
        foreach (var window in windowData)
        {
            var windowId = WindowPlane.CreateWindowId(goInstanceId, window.localWindowId);

            // Both lookups use the indexer, so removing a window that was never added throws
            // KeyNotFoundException.
            var windowPlaneId = windowIdToWindowPlaneId[windowId];
            var windowPlane = windowPlanesById[windowPlaneId];

            windowPlane.RemoveWindow(windowId);
            windowIdToWindowPlaneId.Remove(windowId);
            if (windowPlane.Count == 0)
            {
                windowPlanesById.Remove(windowPlane.Id);
                // Dropping the id from the dirty set before the plane returns to the pool keeps
                // UpdateMT from looking up an id that is no longer in windowPlanesById.
                dirtyWindowPlanes.Remove(windowPlane.Id);

                // Draw calls already published for this plane are withdrawn through the outgoing
                // queue; clearing the flag keeps it from carrying over when the pooled object is
                // reused.
                if (windowPlane.HasActiveDrawCalls)
                {
                    windowPlaneDrawCallChangeQueue.Enqueue(
                        new WindowCommand_RemoveDrawCall() { windowPlaneId = windowPlane.Id });
                    windowPlane.HasActiveDrawCalls = false;
                }

                windowPlanePool.returnObject(windowPlane);
            }
            else
            {
                dirtyWindowPlanes.Add(windowPlane.Id);
            }
        }
    }

    

    public void Update()
    {
        // This lock pairs with the two locked blocks in UpdateMT, so queue flushes on either side
        // do not interleave.
        lock (this)
        {
            WindowChangeQueue.FlushWriteQueue();
            windowPlaneDrawCallChangeQueue.FlushPendingQueue();

            if (!isJobRunning)
            {
                // A job is needed even with no dirty plane while commands are pending, because
                // only UpdateMT executes them.
                if (dirtyWindowPlanes.Count > 0 || !WindowChangeQueue.IsPendingQueueEmpty())
                {
                    isJobRunning = true;
                    jobSystem.QueueJob(2u, 0, jobSystemCallback, this);
                }
            }
        }
    }

    static System.Action<System.Object> jobSystemCallback;

    private static void JobSystemCallback(System.Object obj)
    {
        ((WindowPlaneManager)obj).UpdateMT();
    }

    /// <summary>
    /// Job body: it executes pending window commands, then rebuilds and publishes the draw calls of
    /// a single dirty plane. Planes left dirty make the next Update queue another run, so N dirty
    /// planes take at least N jobs.
    /// </summary>
    public void UpdateMT()
    {
        WindowPlane windowPlane = null;
        List<WindowPlaneDrawCall> drawCallList = null;

        lock (this)
        {
            WindowChangeQueue.FlushPendingQueue();
        }

        // Executed outside the lock; only the queue flushes are guarded.
        WindowChangeQueue.Execute();

        // Takes whichever id the set enumerates first; one plane is rebuilt per job.
        foreach (var windowPlaneId in dirtyWindowPlanes)
        {
            windowPlane = windowPlanesById[windowPlaneId];
            break;
        }

        if (windowPlane != null)
        {
            dirtyWindowPlanes.Remove(windowPlane.Id);
            // grab this before we go to the write queue and break the MT boundary.
            drawCallList = windowPlaneDrawCallListPool.getObject();
        }

        if (windowPlane != null)
        {
            // The list leaves with the command; WindowCommand_FreeList on WindowChangeQueue is the
            // route that returns such lists to windowPlaneDrawCallListPool.
            windowPlane.GatherWindowPlaneDrawCalls(windowPlaneTempBatchData, drawCallList);
            windowPlaneDrawCallChangeQueue.Enqueue(new WindowCommand_AddOrUpdateDrawCall()
            {
                windowPlaneId = windowPlane.Id,
                drawCalls = drawCallList
            });
        }

        // The flag reset and the outgoing flush share the lock Update takes, so Update never sees
        // the job as finished while that flush is under way.
        lock (this)
        {
            isJobRunning = false;
            windowPlaneDrawCallChangeQueue.FlushWriteQueue();
        }
    }
    /// <summary>
    /// The zero component of windowSize picks the plane normal and the other two sizes become
    /// in-plane axes. The rotation turns both into integer world-space plane axes, and then the
    /// grid coordinates and offsets are computed.
    /// </summary>
    private void GetWindowPlaneAxisAndSlice(Vector3 position_f, Quaternion rotation, MergeableWindowData window,
        out Vector3Int planeAxisX, out Vector3Int planeAxisY, 
        out Vector3Int planeScaleX, out Vector3Int planeScaleY, 
        out int axisOffsetX, out int axisOffsetY, out int axisOffsetZ,
        out Vector2Int planeCoordinates,
        out Matrix4x4 localToWorldMatrix)
    {
        // determine the plane axis
        var windowSize = window.windowSize;

        Vector3 windowAxisX;
        Vector3 windowAxisY;
        Vector3 offsetAxisX_f;
        Vector3 offsetAxisY_f;
        Vector3 offsetAxisZ_f;

        // Example: windowSize (0, 2, 3) takes this branch, giving in-plane axes (0,2,0) and
        // (0,0,3) before rotation, with X as the depth axis.
        if (windowSize.x == 0)
        {
            // True only when both in-plane sizes are odd; the rotation is then replaced by the
            // canonical one from the X table, so rotations that keep the normal on the same world
            // axis produce identical plane axes.
            bool divisibleByTwo = (windowSize.y % 2 == 1) && (windowSize.z % 2 == 1);
            windowAxisX = new Vector3(0, windowSize.y, 0);
            windowAxisY = new Vector3(0, 0, windowSize.z);

            offsetAxisX_f = new Vector3(0, 1, 0);
            offsetAxisY_f = new Vector3(0, 0, 1);
            offsetAxisZ_f = new Vector3(1, 0, 0);

            planeScaleX = new Vector3Int(0, 1, 0);
            planeScaleY = new Vector3Int(0, 0, 1);

            if (divisibleByTwo)
            {
                rotation = GetEquivalentRotation(rotationalEquivalencyX, rotation);
            }

        }
        else if (windowSize.y == 0)
        {
            bool divisibleByTwo = (windowSize.x % 2 == 1) && (windowSize.z % 2 == 1);
            windowAxisX = new Vector3(windowSize.x, 0, 0);
            windowAxisY = new Vector3(0, 0, windowSize.z);

            offsetAxisX_f = new Vector3(1, 0, 0);
            offsetAxisY_f = new Vector3(0, 0, 1);
            offsetAxisZ_f = new Vector3(0, 1, 0);

            planeScaleX = new Vector3Int(1, 0, 0);
            planeScaleY = new Vector3Int(0, 0, 1);

            if (divisibleByTwo)
            {
                rotation = GetEquivalentRotation(rotationalEquivalencyY, rotation);
            }

        }
        else if (windowSize.z == 0)
        {

            bool divisibleByTwo = (windowSize.x % 2 == 1) && (windowSize.y % 2 == 1);
            windowAxisX = new Vector3(windowSize.x, 0, 0);
            windowAxisY = new Vector3(0, windowSize.y, 0);

            offsetAxisX_f = new Vector3(1, 0, 0);
            offsetAxisY_f = new Vector3(0, 1, 0);
            offsetAxisZ_f = new Vector3(0, 0, 1);

            planeScaleX = new Vector3Int(1, 0, 0);
            planeScaleY = new Vector3Int(0, 1, 0);

            if (divisibleByTwo)
            {
                rotation = GetEquivalentRotation(rotationalEquivalencyZ, rotation);
            }
        }
        else
        {
            // here there's an issue where no axes are divisible by 2, so we don't know which one is the plane normal.

            windowAxisX = new Vector3(0, 0, windowSize.z);
            // The x and y sizes are combined into one diagonal Y axis, and no rotation is
            // substituted in this branch.
            windowAxisY = new Vector3(windowSize.x, windowSize.y, 0);

            offsetAxisX_f = new Vector3(0, 0, 1);
            offsetAxisY_f = new Vector3(0, 1, 0);
            offsetAxisZ_f = new Vector3(1, 0, 0);

            planeScaleX = new Vector3Int(0, 0, 1);
            planeScaleY = new Vector3Int(1, 1, 0);
        }

        // The position and the rotated axes are snapped with RoundFloatToInt, so all later offset
        // math is integer.
        var position = ToVector3Int(position_f);

        planeAxisX = ToVector3Int(rotation * windowAxisX);
        planeAxisY = ToVector3Int(rotation * windowAxisY);
        CalculatePlaneOffset(planeAxisX, planeAxisY, offsetAxisX_f, offsetAxisY_f, offsetAxisZ_f, position, rotation,
            out int coordX, out int coordY, 
            out axisOffsetX, out axisOffsetY, out axisOffsetZ);
        planeCoordinates = new Vector2Int(coordX, coordY);
        // Built from the unrounded position and the possibly substituted rotation.
        localToWorldMatrix = Matrix4x4.TRS(position_f, rotation, Vector3.one);
    }

    /// <summary>
    /// Projects position and planeAxis onto the world axis that planeOffsetAxis_f maps to under
    /// rotation. It then splits the projected position into whole axis steps (planeCoordinate) and
    /// a remainder (offset) with the sign of the position. Example: projection 7, divisor 3 gives
    /// offset 1, coordinate 2; projection -7 gives offset -1, coordinate -2.
    /// </summary>
    private static void CalculatePlaneOffsetXY(Vector3Int planeAxis, Vector3 planeOffsetAxis_f, Vector3Int position, Quaternion rotation, out int planeCoordinate, out int offset)
    {
        Vector3Int planeOffsetAxis = ToVector3Int(Abs(rotation * planeOffsetAxis_f));

        int minValue = Dot(planeOffsetAxis, position);

        // Signed length of planeAxis along that world axis; it must be nonzero, since integer
        // division by zero throws.
        int divisor = Dot(planeOffsetAxis, planeAxis);
        int minPlaneCoordinate = minValue / divisor;
        offset = minValue - minPlaneCoordinate * divisor;

        bool adjustOffset = offset != 0 && (Mathf.Sign(offset) != Mathf.Sign(minValue));
        minValue -= offset;
        if (adjustOffset)
        {
            offset += divisor;
        }

        planeCoordinate = minValue / divisor;
    }

    /// <summary>
    /// Depth of the plane along its normal axis, after removing planeCoordinateY steps of
    /// planeAxisY; when planeAxisY has no component along that axis, the subtraction leaves the
    /// result unchanged.
    /// </summary>
    private static void CalculatePlaneOffsetZ(int planeCoordinateY, Vector3Int planeAxisY, Vector3 planeOffsetAxisZ_f, Vector3Int position,
        Quaternion rotation, out int planeAxisOffsetZ)
    {
        Vector3Int planeOffsetAxisZ = ToVector3Int(Abs(rotation * planeOffsetAxisZ_f));

        position = position - (planeAxisY * planeCoordinateY);
        planeAxisOffsetZ = Dot(planeOffsetAxisZ, position);
    }

    private static void CalculatePlaneOffset(Vector3Int planeAxisX, Vector3Int planeAxisY, Vector3 planeOffsetAxisX_f, Vector3 planeOffsetAxisY_f, Vector3 planeOffsetAxisZ_f, Vector3Int position, Quaternion rotation, out int planeCoordinateX, out int planeCoordinateY, out int planeAxisOffsetX, out int planeAxisOffsetY, out int planeAxisOffsetZ)
    {
        // X and Y must run first, since the Z offset uses planeCoordinateY.
        CalculatePlaneOffsetXY(planeAxisX, planeOffsetAxisX_f, position, rotation, out planeCoordinateX, out planeAxisOffsetX);
        CalculatePlaneOffsetXY(planeAxisY, planeOffsetAxisY_f, position, rotation, out planeCoordinateY, out planeAxisOffsetY);
        CalculatePlaneOffsetZ(planeCoordinateY, planeAxisY, planeOffsetAxisZ_f, position, rotation, out planeAxisOffsetZ);
    }

    private static Vector3 Abs(Vector3 v)
    {
        v.x = Mathf.Abs(v.x);
        v.y = Mathf.Abs(v.y);
        v.z = Mathf.Abs(v.z);
        return v;
    }

    private static int Dot(Vector3Int a, Vector3Int b)
    {
        return a.x * b.x + a.y * b.y + a.z * b.z;
    }

    private static Vector3Int ToVector3Int(Vector3 v)
    {
        return new Vector3Int(
            RoundFloatToInt(v.x),
            RoundFloatToInt(v.y),
            RoundFloatToInt(v.z));
    }

    /// <summary>
    /// Rounds half away from zero: 2.5 gives 3, -2.5 gives -3, and 0 gives 0 because the cast
    /// truncates toward zero.
    /// </summary>
    private static int RoundFloatToInt(float f)
    {
        if (f > 0)
        {
            return (int)(f + 0.5f);
        }
        else
        {
            return (int)(f - 0.5f);
        }
    }

    #region Rotational Equivalency
    /// <summary>
    /// The four quarter-turn angles per Euler axis; each equivalency table holds 4 x 4 x 4 = 64
    /// entries.
    /// </summary>
    static int[] equivalencyAngles = { 0, 90, 180, 270 };

    private Quaternion GetEquivalentRotation(Quaternion[] equivalencyTable, Quaternion quat)
    {
        return equivalencyTable[GetEquivalencyTableIdx(quat)];
    }

    /// <summary>
    /// Example: -90 wraps to 270 and returns 3; 359.6 rounds to 360, wraps to 0 and returns 0.
    /// </summary>
    static int GetEquivalencyAngleIdx(float angle_f)
    {
        // round the angle to a multiple of 90
        int angle = RoundFloatToInt(angle_f);

        // wrap
        while (angle < 0) angle += 360;
        while (angle >= 360) angle -= 360;

        // return the index as the angle divided by 90.
        return angle / 90;
    }

    /// <summary>
    /// Packs the three axis indices in base 4 with x lowest: indices 1, 2 and 0 give 1 + 2*4 + 0*16
    /// = 9.
    /// </summary>
    static int GetEquivalencyTableIdx(Quaternion quat)
    {
        var euler = quat.eulerAngles;
        int anglesIdx_x = GetEquivalencyAngleIdx(euler.x);
        int anglesIdx_y = GetEquivalencyAngleIdx(euler.y);
        int anglesIdx_z = GetEquivalencyAngleIdx(euler.z);

        return anglesIdx_x
            + (anglesIdx_y * equivalencyAngles.Length)
            + (anglesIdx_z * equivalencyAngles.Length * equivalencyAngles.Length);
    }

    /// <summary>
    /// For each of the 64 quarter-turn rotations, stores the first rotation met (x outermost, then
    /// y, then z) that sends normal to the same world axis, ignoring sign. The index comes from the
    /// quaternion's own eulerAngles, so Euler triples describing one rotation write the same slot.
    /// </summary>
    Quaternion[] BuildRotationalEquivalencyTable(Vector3Int normal)
    {
        var rotationalEquivalencies = new Quaternion[equivalencyAngles.Length * equivalencyAngles.Length * equivalencyAngles.Length];
        var axisToQuaternionMap = new Dictionary<Vector3Int,Quaternion>();

        foreach (var x in equivalencyAngles)
        {
            foreach (var y in equivalencyAngles)
            {
                foreach (var z in equivalencyAngles)
                {
                    var quat = Quaternion.Euler(x, y, z);
                    var idx = GetEquivalencyTableIdx(quat);

                    var transformedVec = ToVector3Int(Abs(quat * normal));

                    if(!axisToQuaternionMap.TryGetValue(transformedVec, out var axisRot))
                    {
                        axisRot = quat;
                        axisToQuaternionMap[transformedVec] = axisRot;
                    }

                    rotationalEquivalencies[idx] = axisRot;
                }
            }
        }

        return rotationalEquivalencies;
    }

    /// <summary>
    /// One table per normal axis, indexed by GetEquivalencyTableIdx and built in the constructor.
    /// </summary>
    Quaternion[] rotationalEquivalencyX;
    Quaternion[] rotationalEquivalencyY;
    Quaternion[] rotationalEquivalencyZ;
    #endregion

    #region DrawEditor
    /// <summary>
    /// Shows the window and plane counts and each plane's own editor view, holding the same lock as
    /// Update.
    /// </summary>
    public void DrawEditor(EditorGUI gui)
    {
        lock (this)
        {
            gui.Text($"Windows: {windowIdToWindowPlaneId.Count}");
            gui.TreeNode($"Window Planes({windowPlanesById.Count})", () =>
            {
                foreach (var keyValue in windowPlanesById)
                {
                    keyValue.Value.DrawEditor(gui);
                }
            });
        }
    }
    #endregion
}
