using System;
using System.Collections.Generic;
using System.Threading;
using RENMETIX;

/// <summary>
/// Priority classes of the jobs; a lower class runs first.
/// </summary>
public enum JobPriorities : uint
{
    high = 0,
    normal = 1,
    low = 2,
}

/// <summary>
/// Runs queued jobs on background worker threads. A job is a callback with its data object; it
/// runs off the main thread, so it hands its results back under a lock of its own. Jobs run by
/// priority class (lowest first), within a class by sub-priority (highest first), and otherwise in
/// the order they were queued.
/// </summary>
public sealed class JobSystem : SystemManager.System
{
    public static class JobType
    {
        public const uint PHYSICS_BAKE = (uint)JobPriorities.high;
    }

    private struct Job
    {
        public uint priority;
        public int subPriority;
        public long sequence;
        public Action<object> callback;
        public object data;
    }

    private readonly List<Job> queuedJobs = new List<Job>();
    private long nextSequence;
    private Thread[] workers;

    public void QueueJob(uint priority, int subPriority, Action<object> callback, object data = null)
    {
        lock (queuedJobs)
        {
            if (workers == null)
            {
                startWorkers();
            }
            queuedJobs.Add(new Job { priority = priority, subPriority = subPriority, sequence = nextSequence++, callback = callback, data = data });
            Monitor.Pulse(queuedJobs);
        }
    }

    private void startWorkers()
    {
        workers = new Thread[Math.Max(1, Environment.ProcessorCount - 1)];
        for (int i = 0; i < workers.Length; i++)
        {
            workers[i] = new Thread(workerLoop) { IsBackground = true, Name = "JobSystem worker " + i };
            workers[i].Start();
        }
    }

    private void workerLoop()
    {
        while (true)
        {
            Job job;
            lock (queuedJobs)
            {
                while (queuedJobs.Count == 0)
                {
                    Monitor.Wait(queuedJobs);
                }
                int best = 0;
                for (int i = 1; i < queuedJobs.Count; i++)
                {
                    if (runsBefore(queuedJobs[i], queuedJobs[best]))
                    {
                        best = i;
                    }
                }
                job = queuedJobs[best];
                queuedJobs.RemoveAt(best);
            }

            try
            {
                job.callback(job.data);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
            }
        }
    }

    private static bool runsBefore(Job a, Job b)
    {
        if (a.priority != b.priority)
        {
            return a.priority < b.priority;
        }
        if (a.subPriority != b.subPriority)
        {
            return a.subPriority > b.subPriority;
        }
        return a.sequence < b.sequence;
    }
}
