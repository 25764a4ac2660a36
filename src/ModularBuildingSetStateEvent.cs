/*
 * Lockstep event that asks the native library to switch a modular building on or off on behalf of
 * a character. If the request fails, the resulting error is shown to that character. The
 * MessagePack keys 0 to 2 fix the serialized field order.
 */
using System.Runtime.InteropServices;
using MessagePack;

[MessagePackObject(false)]
public class ModularBuildingSetStateEvent : GameRoot.LockstepEvent {
  [DllImport(NativeDLL.DLL_NAME, EntryPoint = nameof(modularEntityBase_setState))]
  public static extern IOBool modularEntityBase_setState(ulong entityId, IOBool desiredState, ulong characterId, ref ushort ec_out, ref ulong out_ecData01, ref ulong out_ecData02, ref ulong out_ecData03, ref ulong out_ecData04);

  [Key(0)]
  public ulong characterHash;
  [Key(1)]
  public ulong bfEntityId;

  [Key(2)]
  public bool desiredState;

  public ModularBuildingSetStateEvent(ulong characterHash, ulong bfEntityId, bool desiredState) {
    this.characterHash = characterHash;
    this.bfEntityId = bfEntityId;
    this.desiredState = desiredState;
  }

  public override void processEvent() {
    // Out-buffers for the native call, zeroed before it runs: one error code and four data values.
    ushort ec = 0;
    ulong ec01 = 0;
    ulong ec02 = 0;
    ulong ec03 = 0;
    ulong ec04 = 0;

    if (modularEntityBase_setState(bfEntityId, desiredState ? IOBool.iotrue : IOBool.iofalse, characterHash, ref ec, ref ec01, ref ec02, ref ec03, ref ec04).IsFalse()) {
      // Error code 3002 ends processing without showing any message.
      if (ec == 3002) {
        return;
      }

      Character character = CharacterManager.getByUsernameHash(characterHash);
      // If no character matches the hash, no message is shown.
      if(character == null) {
        return;
      }

      // Only codes 3013 and 3014 pass the first two data values, as decimal text. Every other code
      // gets empty arguments.
      if (ec == 3013 || ec == 3014) {
        ErrorMessageSystem.showCharacterErrorMessage(ec, character, ec01.ToString(), ec02.ToString());
      } else {
        ErrorMessageSystem.showCharacterErrorMessage(ec, character, "", "");
      }
    }
  }
}
