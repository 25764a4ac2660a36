/// <summary>
/// Pre-tick event with the lockstep tick number and a DesyncHasher.
/// </summary>
public struct OnLockstepPreTick : IEvent
{
    public ulong tick;

    public DesyncHasher hasher;
}
