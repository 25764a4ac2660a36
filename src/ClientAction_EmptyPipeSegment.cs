/// <summary>
/// Timed client action whose validateParams accepts only the entity id it was built with.
/// executeAction queues an EmptyPipeSegmentEvent for the local character and that entity.
/// abortAction is empty because nothing changes earlier.
/// </summary>
public class ClientAction_EmptyPipeSegment : ClientAction
{
    private ulong entityId;

    public ClientAction_EmptyPipeSegment(ulong entityId, float requiredProgressSec) : base(ClientAction.ActionType.EmptyPipeSegment, requiredProgressSec)
    {
        this.entityId = entityId;
    }

    public bool validateParams(ulong entityId)
    {
        if (this.entityId != entityId)
        {
            return false;
        }

        return true;
    }

    public override void executeAction()
    {
        GameRoot.addLockstepEvent(new EmptyPipeSegmentEvent(GameRoot.getClientCharacter().usernameHash, this.entityId));
    }

    public override void abortAction()
    {
    }
}
