/// <summary>
/// Post-tick event with the lockstep tick number and a DesyncHasher.
/// </summary>
public struct OnLockstepPstTick : IEvent
{
    public ulong tick;

    public DesyncHasher hasher;
}
