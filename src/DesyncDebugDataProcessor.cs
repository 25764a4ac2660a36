/*
 * Walks paired client and server values through a fluent chain of BeginSection, Process and
 * EndSection calls that forward to virtual hooks. Process calls both the single-value and the
 * paired hook, so each subclass overrides only the one it needs. The comparer writes text where
 * matching values appear plainly and mismatches are wrapped in __** **__. The writer records
 * client values only. Results are read through ToString, which returns null if nothing was
 * processed.
 */
using System.Collections.Generic;

public class DesyncDebugDataProcessor {
    public DesyncHasher hasher { get; private set; }
    public DesyncDebugDataProcessor(DesyncHasher hasher) {
        this.hasher = hasher;
    }

    public virtual void OnProcess<T>(string dataId, T data) { }
    public virtual void OnProcess<T>(string dataId, T clientData, T serverData) { }

    public virtual void OnBeginSection(string sectionName) { }
    public virtual void OnEndSection() { }

    public DesyncDebugDataProcessor BeginSection(string sectionId) {
        OnBeginSection(sectionId);
        return this;
    }

    public DesyncDebugDataProcessor EndSection() {
        OnEndSection();
        return this;
    }

    public DesyncDebugDataProcessor Process<T>(string dataId, T clientData, T serverData) {
        OnProcess(dataId, clientData);
        OnProcess(dataId, clientData, serverData);
        return this;
    }
}

public class DesyncDebugDataComparer : DesyncDebugDataProcessor {
    private string message;
    public DesyncDebugDataComparer(DesyncHasher hasher) : base(hasher){}

    public override void OnProcess<T>(string dataId, T clientData, T serverData) {
        // Comparer<T>.Default throws ArgumentException for non-null values of a type with no
        // IComparable implementation, so every T passed here must be comparable. Two nulls count
        // as a match.
        bool match = Comparer<T>.Default.Compare(clientData, serverData) == 0;
        if (match)
        {
            message += $"{dataId}: {clientData}\n";
        }
        else
        {
            // For dataId "tick" with client 5 and server 6 this appends "__**tick: 5 != 6**__".
            message += $"__**{dataId}: {clientData} != {serverData}**__\n";
        }
    }

    public override void OnBeginSection(string sectionName)
    {
        message += $"\n**{sectionName}:**\n";
    }

    public override void OnEndSection()
    {
        
    }

    public override string ToString()
    {
        return message;
    }
}

public class DesyncDebugDataWriter : DesyncDebugDataProcessor {
    private string message;
    public DesyncDebugDataWriter(DesyncHasher hasher) : base(hasher){}

    public override void OnProcess<T>(string dataId, T data) {
        message += $"{dataId}: {data}\n";
    }

    public override void OnBeginSection(string sectionName)
    {
        message += $"\n**{sectionName}:**\n";
    }

    public override void OnEndSection()
    {
        
    }

    public override string ToString()
    {
        return message;
    }
}
