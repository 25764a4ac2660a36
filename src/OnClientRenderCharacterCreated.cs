/// <summary>
/// Event carrying a newly created RenderCharacter.
/// </summary>
public struct OnClientRenderCharacterCreated : IEvent
{
    public RenderCharacter renderCharacter;
}
