/*
 * Converts a SetCharacterSkinDataEvent to and from a four-element MessagePack array holding
 * characterHash, skinGroupTemplateId, skinTemplateId and then colorVariationArrayIdx. Nil maps to
 * null in both directions, and Deserialize rebuilds the event through its constructor after
 * reading each element by position.
 */
namespace MessagePack.Formatters
{
public sealed class Character_SetCharacterSkinDataEventFormatter : MessagePack.Formatters.IMessagePackFormatter<global::Character.SetCharacterSkinDataEvent>, MessagePack.Formatters.IMessagePackFormatter {
public void Serialize(ref MessagePack.MessagePackWriter writer, global::Character.SetCharacterSkinDataEvent value, MessagePack.MessagePackSerializerOptions options) {
if (value == null) {
writer.WriteNil();
return;
}
writer.WriteArrayHeader(4);
writer.Write(value.characterHash);
writer.Write(value.skinGroupTemplateId);
writer.Write(value.skinTemplateId);
writer.Write(value.colorVariationArrayIdx);
}
public global::Character.SetCharacterSkinDataEvent Deserialize(ref MessagePack.MessagePackReader reader, MessagePack.MessagePackSerializerOptions options) {
if (reader.TryReadNil()) {
return null;
}
options.Security.DepthStep(ref reader);
var length = reader.ReadArrayHeader();
ulong _characterHash = default(ulong);
ulong _skinGroupTemplateId = default(ulong);
ulong _skinTemplateId = default(ulong);
uint _colorVariationArrayIdx = default(uint);
for (int i = 0; i < length; i++)
{
switch (i)
{
case 0:
_characterHash = reader.ReadUInt64();
break;
case 1:
_skinGroupTemplateId = reader.ReadUInt64();
break;
case 2:
_skinTemplateId = reader.ReadUInt64();
break;
case 3:
// colorVariationArrayIdx is a uint, so ReadUInt32 throws on a value above 4294967295; an array of
// only three elements leaves it at 0.
_colorVariationArrayIdx = reader.ReadUInt32();
break;
default:
reader.Skip();
break;
}
}
var ____result = new global::Character.SetCharacterSkinDataEvent(_characterHash, _skinGroupTemplateId, _skinTemplateId, _colorVariationArrayIdx);
reader.Depth--;
return ____result;
}
}
}
