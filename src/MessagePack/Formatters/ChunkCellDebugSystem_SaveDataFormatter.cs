/*
 * Converts ChunkCellDebugSystem.SaveData to and from a two-element MessagePack array: first the
 * isDebugCellSet flag, then a UnityEngine.Vector3 cellCenter that is written and read through the
 * resolver's Vector3 formatter.
 */
using MessagePack;
using UnityEngine;

namespace MessagePack.Formatters
{
public sealed class ChunkCellDebugSystem_SaveDataFormatter : MessagePack.Formatters.IMessagePackFormatter<global::ChunkCellDebugSystem.SaveData>, MessagePack.Formatters.IMessagePackFormatter
{
public void Serialize(ref MessagePack.MessagePackWriter writer, global::ChunkCellDebugSystem.SaveData value, MessagePack.MessagePackSerializerOptions options) {
if (value == null) {
writer.WriteNil();
return;
}
MessagePack.IFormatterResolver formatterResolver = options.Resolver;
writer.WriteArrayHeader(2);
writer.Write(value.isDebugCellSet);
// The options' resolver must supply a Vector3 formatter, or GetFormatterWithVerify throws;
// Deserialize uses the same formatter at index 1.
formatterResolver.GetFormatterWithVerify<UnityEngine.Vector3>().Serialize(ref writer, value.cellCenter, options);
}
public global::ChunkCellDebugSystem.SaveData Deserialize(ref MessagePack.MessagePackReader reader, MessagePack.MessagePackSerializerOptions options) {
if (reader.TryReadNil()) {
return null;
}
options.Security.DepthStep(ref reader);
MessagePack.IFormatterResolver formatterResolver = options.Resolver;
int num = reader.ReadArrayHeader();
// Unlike the constructor-based formatters, this one creates the result first and assigns fields as
// they are read, so a field absent from a short array keeps whatever value the parameterless
// constructor gives it.
global::ChunkCellDebugSystem.SaveData _result = new global::ChunkCellDebugSystem.SaveData();
for (int i = 0; i < num; i++)
{
switch (i)
{
case 0:
_result.isDebugCellSet = reader.ReadBoolean();
break;
case 1:
_result.cellCenter = formatterResolver.GetFormatterWithVerify<UnityEngine.Vector3>().Deserialize(ref reader, options);
break;
default:
reader.Skip();
break;
}
}
reader.Depth--;
return _result;
}
}
}
