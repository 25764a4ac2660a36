/*
 * Converts BuildEntityEvent to and from a fifteen-element MessagePack array. worldBuildPos (an int
 * array) and orientationUnlocked (a Quaternion) go through the resolver's formatters, dcsData is
 * written as binary, and every other field is a plain scalar. Deserialize collects all fifteen
 * values into locals. The first fourteen are passed to the constructor, while dcsData is assigned
 * afterwards, and only when the array actually contains it. The element order in Serialize, the
 * case numbers and the constructor argument order must all stay in step.
 */
using System.Buffers;
using MessagePack;

#pragma warning disable 618
#pragma warning disable 612
#pragma warning disable 414
#pragma warning disable 168
#pragma warning disable CS1591 

namespace MessagePack.Formatters
{
    public sealed class BuildEntityEventFormatter : IMessagePackFormatter<global::BuildEntityEvent>
    {

        public void Serialize(ref MessagePackWriter writer, global::BuildEntityEvent value, MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            IFormatterResolver formatterResolver = options.Resolver;
            // The header must count exactly the fifteen writes below, from characterHash at index
            // 0 to dcsData at index 14.
            writer.WriteArrayHeader(15);
            writer.Write(value.characterHash);
            writer.Write(value.itemTemplateId);
            writer.Write(value.itemMode);
            // The int array is written by the resolver's formatter, which also decides how a null
            // array is encoded.
            formatterResolver.GetFormatterWithVerify<int[]>().Serialize(ref writer, value.worldBuildPos, options);
            writer.Write(value.orientationY);
            // The Quaternion is written as a nested value through its resolved formatter rather
            // than as separate floats.
            formatterResolver.GetFormatterWithVerify<global::UnityEngine.Quaternion>().Serialize(ref writer, value.orientationUnlocked, options);
            writer.Write(value.requiredItems);
            writer.Write(value.clientPlaceholderId);
            writer.Write(value.playSound);
            writer.Write(value.additionalData_ulong_01);
            writer.Write(value.additionalData_ulong_02);
            writer.Write(value.usePasteConfigSettings);
            writer.Write(value.pasteConfigSettings_01);
            writer.Write(value.pasteConfigSettings_02);
            // dcsData is last, so a reader that knows only the first fourteen elements can skip
            // it.
            writer.Write(value.dcsData);
        }

        public global::BuildEntityEvent Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            IFormatterResolver formatterResolver = options.Resolver;
            var length = reader.ReadArrayHeader();
            var __characterHash__ = default(ulong);
            var __itemTemplateId__ = default(ulong);
            var __itemMode__ = default(int);
            // worldBuildPos stays null if the array ends before index 3.
            var __worldBuildPos__ = default(int[]);
            var __orientationY__ = default(int);
            // orientationUnlocked starts as the all-zero Quaternion when it is absent.
            var __orientationUnlocked__ = default(global::UnityEngine.Quaternion);
            var __requiredItems__ = default(int);
            var __clientPlaceholderId__ = default(int);
            var __playSound__ = default(bool);
            var __additionalData_ulong_01__ = default(ulong);
            var __additionalData_ulong_02__ = default(ulong);
            var __usePasteConfigSettings__ = default(bool);
            var __pasteConfigSettings_01__ = default(ulong);
            var __pasteConfigSettings_02__ = default(ulong);
            // dcsData starts as null and reaches the event only through the length check further
            // down.
            var __dcsData__ = default(byte[]);

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __characterHash__ = reader.ReadUInt64();
                        break;
                    case 1:
                        __itemTemplateId__ = reader.ReadUInt64();
                        break;
                    case 2:
                        __itemMode__ = reader.ReadInt32();
                        break;
                    case 3:
                        // The resolved int array formatter adds one level of depth while it reads.
                        __worldBuildPos__ = formatterResolver.GetFormatterWithVerify<int[]>().Deserialize(ref reader, options);
                        break;
                    case 4:
                        __orientationY__ = reader.ReadInt32();
                        break;
                    case 5:
                        // The Quaternion formatter reads one nested value at this position.
                        __orientationUnlocked__ = formatterResolver.GetFormatterWithVerify<global::UnityEngine.Quaternion>().Deserialize(ref reader, options);
                        break;
                    case 6:
                        __requiredItems__ = reader.ReadInt32();
                        break;
                    case 7:
                        __clientPlaceholderId__ = reader.ReadInt32();
                        break;
                    case 8:
                        __playSound__ = reader.ReadBoolean();
                        break;
                    case 9:
                        __additionalData_ulong_01__ = reader.ReadUInt64();
                        break;
                    case 10:
                        __additionalData_ulong_02__ = reader.ReadUInt64();
                        break;
                    case 11:
                        // usePasteConfigSettings is read as a boolean, while the two
                        // pasteConfigSettings values that follow are unsigned 64-bit integers.
                        __usePasteConfigSettings__ = reader.ReadBoolean();
                        break;
                    case 12:
                        __pasteConfigSettings_01__ = reader.ReadUInt64();
                        break;
                    case 13:
                        __pasteConfigSettings_02__ = reader.ReadUInt64();
                        break;
                    case 14:
                        // ReadBytes yields either binary content or nothing for nil, and the
                        // helper turns that into a byte array or null, so a nil at this position
                        // gives a null dcsData.
                        __dcsData__ = MessagePack.Internal.CodeGenHelpers.GetArrayFromNullableSequence(reader.ReadBytes());
                        break;
                    default:
                        // Elements past index 14 are skipped.
                        reader.Skip();
                        break;
                }
            }

            // The constructor takes fourteen arguments, covering indices 0 to 13; dcsData is not
            // one of them.
            var ____result = new global::BuildEntityEvent(__characterHash__, __itemTemplateId__, __itemMode__, __worldBuildPos__, __orientationY__, __orientationUnlocked__, __requiredItems__, __clientPlaceholderId__, __playSound__, __additionalData_ulong_01__, __additionalData_ulong_02__, __usePasteConfigSettings__, __pasteConfigSettings_01__, __pasteConfigSettings_02__);
            // With 14 elements the assignment is skipped and dcsData keeps the constructor's
            // value. With 15 or more, even a null from a nil element replaces it.
            if (length > 14)
            {
                ____result.dcsData = __dcsData__;
            }

            // Undoes DepthStep.
            reader.Depth--;
            return ____result;
        }
    }
}
