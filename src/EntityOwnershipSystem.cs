/*
 * The server system keeps the set of characters in the world from join and leave events, and lists
 * them and its owned-entity entries in the editor view. The client system has no members.
 */
using System.Collections.Generic;
using RENMETIX;


public class EntityOwnershipClientSystem : RENMETIX.SystemManager.System
{
}

public class EntityOwnershipServerSystem : RENMETIX.SystemManager.System
{
  private struct OwnedEntity
  {
    public int handle;
    public ulong ownerRpcId;
  }

  [EventHandler]
  private void Handle(OnCharacterJoinedWorld evt)
  {
    // A HashSet ignores a repeated join, and removing a character that isn't present does nothing.
    characters.Add(evt.character);
  }

  [EventHandler]
  private void Handle(OnCharacterLeftWorld evt)
  {
    characters.Remove(evt.character);
  }

  public override void DrawEditor(EditorGUI gui)
  {
    gui.TreeNode($"Characters({characters.Count}):", () =>
    {
      foreach (var character in characters)
        gui.Text($"user={character.username}, id={character.ServerOnly_rpcId}");
    });
    gui.TreeNode($"Entities({entities.Count}):", () =>
    {
      foreach (var ent in entities.Items)
        gui.Text($"handle={ent.handle}, ownerRpcId={ent.ownerRpcId}");
    });
  }

  [FoundryRPC]
  private void TestRPC()
  {
    UnityEngine.Debug.Log("Hello!");
  }

  private HashSet<Character> characters = new HashSet<Character>();
  private PackedHandleArray<OwnedEntity> entities = new PackedHandleArray<OwnedEntity>(4);
}
