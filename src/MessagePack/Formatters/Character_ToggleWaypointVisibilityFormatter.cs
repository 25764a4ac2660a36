/*
 * Converts a ToggleWaypointVisibility message to and from a three-element MessagePack array of
 * characterHash, waypointId and newState, mapping nil to null.
 */
namespace MessagePack.Formatters
{
public sealed class Character_ToggleWaypointVisibilityFormatter : MessagePack.Formatters.IMessagePackFormatter<global::Character.ToggleWaypointVisibility>, MessagePack.Formatters.IMessagePackFormatter {
public void Serialize(ref MessagePack.MessagePackWriter writer, global::Character.ToggleWaypointVisibility value, MessagePack.MessagePackSerializerOptions options) {
if (value == null) {
writer.WriteNil();
return;
}
writer.WriteArrayHeader(3);
writer.Write(value.characterHash);
// Unlike the global toggle, index 1 here is a ulong waypointId rather than an int type, so the two
// message layouts are not interchangeable on the wire.
writer.Write(value.waypointId);
writer.Write(value.newState);
}
public global::Character.ToggleWaypointVisibility Deserialize(ref MessagePack.MessagePackReader reader, MessagePack.MessagePackSerializerOptions options) {
if (reader.TryReadNil()) {
return null;
}
options.Security.DepthStep(ref reader);
int num = reader.ReadArrayHeader();
ulong _characterHash = default(ulong);
ulong _waypointId = default(ulong);
bool _newState = default(bool);
for (int i = 0; i < num; i++)
{
switch (i)
{
case 0:
_characterHash = reader.ReadUInt64();
break;
case 1:
_waypointId = reader.ReadUInt64();
break;
case 2:
_newState = reader.ReadBoolean();
break;
default:
// Elements past index 2 are skipped, so a longer array from a sender with extra fields can still
// be read.
reader.Skip();
break;
}
}
var ____result = new global::Character.ToggleWaypointVisibility(_characterHash, _waypointId, _newState);
reader.Depth--;
return ____result;
}
}
}
