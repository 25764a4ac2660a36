/// <summary>
/// Gives access to the ParticleSystemManager that belongs to an object.
/// </summary>
public interface IHasParticleSystemManager
{
    ParticleSystemManager ParticleSystemManager { get; }
}
