/*
 * Five formatters convert small per-character save-sync messages to and from MessagePack arrays.
 * Each array starts with a ulong characterHash and is followed by one payload field. Serialize
 * writes nil for a null message and otherwise writes a two-element array in a fixed order.
 * Deserialize reverses this by array position, so the field order on both sides must stay in step.
 * Each Deserialize brackets its reading with options.Security.DepthStep and reader.Depth--, skips
 * any extra elements, and builds the message through its constructor, which leaves absent trailing
 * fields at their defaults.
 */
namespace MessagePack.Formatters
{
/// <summary>
/// The camera-position payload is nested through whatever formatter the resolver supplies for
/// SavedCameraPos, so its wire shape is defined by that formatter rather than here.
/// </summary>
public sealed class Character_SaveSync_SavedCameraPosFormatter : MessagePack.Formatters.IMessagePackFormatter<global::Character.SaveSync_SavedCameraPos>, MessagePack.Formatters.IMessagePackFormatter {
public void Serialize(ref MessagePack.MessagePackWriter writer, global::Character.SaveSync_SavedCameraPos value, MessagePack.MessagePackSerializerOptions options) {
if (value == null) {
writer.WriteNil();
return;
}
MessagePack.IFormatterResolver formatterResolver = options.Resolver;
writer.WriteArrayHeader(2);
writer.Write(value.characterHash);
// GetFormatterWithVerify throws if the resolver has no formatter for SavedCameraPos, so the
// options passed in must carry a resolver that knows this type; Deserialize relies on the same
// formatter at index 1.
formatterResolver.GetFormatterWithVerify<global::Character.ClientData.CameraToolData.SavedCameraPos>().Serialize(ref writer, value.savedCameraPos, options);
}
public global::Character.SaveSync_SavedCameraPos Deserialize(ref MessagePack.MessagePackReader reader, MessagePack.MessagePackSerializerOptions options) {
if (reader.TryReadNil()) {
return null;
}
// DepthStep raises the reader's depth and throws once the configured maximum object graph depth is
// exceeded; the matching reader.Depth-- below undoes it, so the two must stay paired on every path
// that returns a value.
options.Security.DepthStep(ref reader);
MessagePack.IFormatterResolver formatterResolver = options.Resolver;
// The loop trusts the array length that was actually sent: a one-element array leaves
// savedCameraPos at its default, and a three-element array has its third element skipped by the
// default branch.
int num = reader.ReadArrayHeader();
ulong _characterHash = default(ulong);
global::Character.ClientData.CameraToolData.SavedCameraPos _savedCameraPos = default(global::Character.ClientData.CameraToolData.SavedCameraPos);
for (int i = 0; i < num; i++)
{
switch (i)
{
case 0:
_characterHash = reader.ReadUInt64();
break;
case 1:
_savedCameraPos = formatterResolver.GetFormatterWithVerify<global::Character.ClientData.CameraToolData.SavedCameraPos>().Deserialize(ref reader, options);
break;
default:
// Skip consumes one whole element, including any nested map or array, so the reader stays aligned
// on the next element.
reader.Skip();
break;
}
}
// The object is built only after the loop, from locals, so a missing field reaches the constructor
// as 0 or default rather than raising an exception.
var ____result = new global::Character.SaveSync_SavedCameraPos(_characterHash, _savedCameraPos);
reader.Depth--;
return ____result;
}
}
public sealed class Character_SaveSync_SeenRecipeFormatter : MessagePack.Formatters.IMessagePackFormatter<global::Character.SaveSync_SeenRecipe>, MessagePack.Formatters.IMessagePackFormatter {
public void Serialize(ref MessagePack.MessagePackWriter writer, global::Character.SaveSync_SeenRecipe value, MessagePack.MessagePackSerializerOptions options) {
if (value == null) {
writer.WriteNil();
return;
}
writer.WriteArrayHeader(2);
writer.Write(value.characterHash);
// Write(ulong) uses the shortest integer encoding the value fits, so a recipeId of 5 takes a
// single byte on the wire.
writer.Write(value.recipeId);
}
public global::Character.SaveSync_SeenRecipe Deserialize(ref MessagePack.MessagePackReader reader, MessagePack.MessagePackSerializerOptions options) {
if (reader.TryReadNil()) {
return null;
}
options.Security.DepthStep(ref reader);
int num = reader.ReadArrayHeader();
ulong _characterHash = default(ulong);
ulong _recipeId = default(ulong);
for (int i = 0; i < num; i++)
{
switch (i)
{
case 0:
// ReadUInt64 accepts any MessagePack integer encoding that fits a ulong, and it throws if the
// element is not an integer.
_characterHash = reader.ReadUInt64();
break;
case 1:
_recipeId = reader.ReadUInt64();
break;
default:
reader.Skip();
break;
}
}
var ____result = new global::Character.SaveSync_SeenRecipe(_characterHash, _recipeId);
reader.Depth--;
return ____result;
}
}
public sealed class Character_SaveSync_ToggleAutoClimbFormatter : MessagePack.Formatters.IMessagePackFormatter<global::Character.SaveSync_ToggleAutoClimb>, MessagePack.Formatters.IMessagePackFormatter {
public void Serialize(ref MessagePack.MessagePackWriter writer, global::Character.SaveSync_ToggleAutoClimb value, MessagePack.MessagePackSerializerOptions options) {
if (value == null) {
writer.WriteNil();
return;
}
writer.WriteArrayHeader(2);
writer.Write(value.characterHash);
// Here newState is an int, unlike the bool used by the sprint toggle, so ReadInt32 must stay at
// index 1 to match.
writer.Write(value.newState);
}
public global::Character.SaveSync_ToggleAutoClimb Deserialize(ref MessagePack.MessagePackReader reader, MessagePack.MessagePackSerializerOptions options) {
if (reader.TryReadNil()) {
return null;
}
options.Security.DepthStep(ref reader);
int num = reader.ReadArrayHeader();
ulong _characterHash = default(ulong);
int _newState = default(int);
for (int i = 0; i < num; i++)
{
switch (i)
{
case 0:
_characterHash = reader.ReadUInt64();
break;
case 1:
// ReadInt32 throws an OverflowException if the sender wrote an integer outside the int range.
_newState = reader.ReadInt32();
break;
default:
reader.Skip();
break;
}
}
var ____result = new global::Character.SaveSync_ToggleAutoClimb(_characterHash, _newState);
reader.Depth--;
return ____result;
}
}
public sealed class Character_SaveSync_ToggleSprintFormatter : MessagePack.Formatters.IMessagePackFormatter<global::Character.SaveSync_ToggleSprint>, MessagePack.Formatters.IMessagePackFormatter {
public void Serialize(ref MessagePack.MessagePackWriter writer, global::Character.SaveSync_ToggleSprint value, MessagePack.MessagePackSerializerOptions options) {
if (value == null) {
writer.WriteNil();
return;
}
writer.WriteArrayHeader(2);
writer.Write(value.characterHash);
// A bool is written as a MessagePack true or false marker.
writer.Write(value.newState);
}
public global::Character.SaveSync_ToggleSprint Deserialize(ref MessagePack.MessagePackReader reader, MessagePack.MessagePackSerializerOptions options) {
if (reader.TryReadNil()) {
return null;
}
options.Security.DepthStep(ref reader);
int num = reader.ReadArrayHeader();
ulong _characterHash = default(ulong);
bool _newState = default(bool);
for (int i = 0; i < num; i++)
{
switch (i)
{
case 0:
_characterHash = reader.ReadUInt64();
break;
case 1:
// ReadBoolean throws if index 1 holds an integer instead of a true or false marker.
_newState = reader.ReadBoolean();
break;
default:
reader.Skip();
break;
}
}
var ____result = new global::Character.SaveSync_ToggleSprint(_characterHash, _newState);
reader.Depth--;
return ____result;
}
}
public sealed class Character_SaveSync_UnlockedPerCharacterInfoDbPageFormatter : MessagePack.Formatters.IMessagePackFormatter<global::Character.SaveSync_UnlockedPerCharacterInfoDbPage>, MessagePack.Formatters.IMessagePackFormatter {
public void Serialize(ref MessagePack.MessagePackWriter writer, global::Character.SaveSync_UnlockedPerCharacterInfoDbPage value, MessagePack.MessagePackSerializerOptions options) {
if (value == null) {
writer.WriteNil();
return;
}
writer.WriteArrayHeader(2);
writer.Write(value.characterHash);
// Index 1 carries pageTempalteId as a ulong, and ReadUInt64 reads it back at the same position.
writer.Write(value.pageTempalteId);
}
public global::Character.SaveSync_UnlockedPerCharacterInfoDbPage Deserialize(ref MessagePack.MessagePackReader reader, MessagePack.MessagePackSerializerOptions options) {
if (reader.TryReadNil()) {
return null;
}
options.Security.DepthStep(ref reader);
int num = reader.ReadArrayHeader();
ulong _characterHash = default(ulong);
ulong _pageTempalteId = default(ulong);
for (int i = 0; i < num; i++)
{
switch (i)
{
case 0:
_characterHash = reader.ReadUInt64();
break;
case 1:
_pageTempalteId = reader.ReadUInt64();
break;
default:
reader.Skip();
break;
}
}
var ____result = new global::Character.SaveSync_UnlockedPerCharacterInfoDbPage(_characterHash, _pageTempalteId);
reader.Depth--;
return ____result;
}
}
}
