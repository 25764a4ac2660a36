/// <summary>
/// Timed client action that checks validateParams against the entity id given at construction and,
/// when executed, queues an EmptyPipeEvent for the local character and that entity. It has nothing
/// to undo on abort.
/// </summary>
public class ClientAction_EmptyPipe : ClientAction
{
    private ulong entityId;

    public ClientAction_EmptyPipe(ulong entityId, float requiredProgressSec) : base(ClientAction.ActionType.EmptyPipe, requiredProgressSec)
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
        GameRoot.addLockstepEvent(new EmptyPipeEvent(GameRoot.getClientCharacter().usernameHash, this.entityId));
    }

    public override void abortAction()
    {
    }
}
