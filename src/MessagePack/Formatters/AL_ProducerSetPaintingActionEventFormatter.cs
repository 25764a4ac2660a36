/*
 * Converts AL_ProducerSetPaintingActionEvent to and from a four-element MessagePack array. Three
 * unsigned 64-bit values come first and are passed to the constructor. The fourth element, the
 * dict_colorVariantByObjectPart dictionary, is handled by the resolver's formatter and assigned to
 * the event afterwards. Because of this split, an array that stops before the dictionary leaves
 * that field as the constructor set it.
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
    public sealed class AL_ProducerSetPaintingActionEventFormatter : IMessagePackFormatter<global::AL_ProducerSetPaintingActionEvent>
    {

        public void Serialize(ref MessagePackWriter writer, global::AL_ProducerSetPaintingActionEvent value, MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            IFormatterResolver formatterResolver = options.Resolver;
            // The header promises four elements: three scalars and the dictionary.
            writer.WriteArrayHeader(4);
            writer.Write(value.characterHash);
            writer.Write(value.producerEntityId);
            writer.Write(value.alotId);
            // The dictionary is written last, so a reader that expects only the first three
            // elements can skip it.
            formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.Dictionary<ulong, ulong>>().Serialize(ref writer, value.dict_colorVariantByObjectPart, options);
        }

        public global::AL_ProducerSetPaintingActionEvent Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            IFormatterResolver formatterResolver = options.Resolver;
            var length = reader.ReadArrayHeader();
            var __characterHash__ = default(ulong);
            var __producerEntityId__ = default(ulong);
            var __alotId__ = default(ulong);
            // Defaults to null; it reaches the result only when the array actually has a fourth
            // element.
            var __dict_colorVariantByObjectPart__ = default(global::System.Collections.Generic.Dictionary<ulong, ulong>);

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __characterHash__ = reader.ReadUInt64();
                        break;
                    case 1:
                        __producerEntityId__ = reader.ReadUInt64();
                        break;
                    case 2:
                        __alotId__ = reader.ReadUInt64();
                        break;
                    case 3:
                        // The dictionary formatter reads the keys and values and adds its own
                        // nesting level to the depth count.
                        __dict_colorVariantByObjectPart__ = formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.Dictionary<ulong, ulong>>().Deserialize(ref reader, options);
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            // Only the three scalars go through the constructor; the dictionary is not one of its
            // parameters.
            var ____result = new global::AL_ProducerSetPaintingActionEvent(__characterHash__, __producerEntityId__, __alotId__);
            // With length 3 the assignment is skipped, so the event keeps whatever dictionary
            // value its constructor left. With length 4 or more, even a nil dictionary (null)
            // overwrites that value.
            if (length > 3)
            {
                ____result.dict_colorVariantByObjectPart = __dict_colorVariantByObjectPart__;
            }

            // Balances DepthStep before the result is handed back.
            reader.Depth--;
            return ____result;
        }
    }
}
