/*
 * One pipe entity's flow visual update: the element running index, the world flow direction and
 * the FPM speed.
 */
using System.Runtime.CompilerServices;

public struct PipeFlowVisualChange
{
    public ulong entityId;

    public int elementTemplateRunningIdx;

    public int flowDirectionWorld;

    public long flowSpeedFPM;
}
