/*
 * Converts a ToggleGlobalWaypointVisibility message to and from a three-element MessagePack array
 * of characterHash, type and newState, with nil standing for null.
 */
namespace MessagePack.Formatters
{
public sealed class Character_ToggleGlobalWaypointVisibilityFormatter : MessagePack.Formatters.IMessagePackFormatter<global::Character.ToggleGlobalWaypointVisibility>, MessagePack.Formatters.IMessagePackFormatter {
public void Serialize(ref MessagePack.MessagePackWriter writer, global::Character.ToggleGlobalWaypointVisibility value, MessagePack.MessagePackSerializerOptions options) {
if (value == null) {
writer.WriteNil();
return;
}
writer.WriteArrayHeader(3);
writer.Write(value.characterHash);
writer.Write(value.type);
writer.Write(value.newState);
}
public global::Character.ToggleGlobalWaypointVisibility Deserialize(ref MessagePack.MessagePackReader reader, MessagePack.MessagePackSerializerOptions options) {
if (reader.TryReadNil()) {
return null;
}
options.Security.DepthStep(ref reader);
int num = reader.ReadArrayHeader();
ulong _characterHash = default(ulong);
int _type = default(int);
bool _newState = default(bool);
for (int i = 0; i < num; i++)
{
switch (i)
{
case 0:
_characterHash = reader.ReadUInt64();
break;
case 1:
// type travels as a plain int, and ReadInt32 throws if the sender wrote a value outside the int
// range.
_type = reader.ReadInt32();
break;
case 2:
_newState = reader.ReadBoolean();
break;
default:
reader.Skip();
break;
}
}
// Elements missing from a short array reach the constructor as defaults, so a two-element array
// gives newState false.
var ____result = new global::Character.ToggleGlobalWaypointVisibility(_characterHash, _type, _newState);
reader.Depth--;
return ____result;
}
}
}
