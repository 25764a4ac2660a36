/*
 * Converts DroneTransportSetNameEvent to and from a four-element array: a 64-bit value, a string
 * handled by the resolver, another 64-bit value and a byte. Null and nil map to each other, and
 * reading gathers values into locals before calling the four-argument constructor once.
 */
using System;
using System.Buffers;
using MessagePack;

namespace MessagePack.Formatters {
    
    public sealed class DroneTransportSetNameEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::DroneTransportSetNameEvent>
    {

        public void Serialize(ref MessagePackWriter writer, global::DroneTransportSetNameEvent value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            IFormatterResolver formatterResolver = options.Resolver;
            writer.WriteArrayHeader(4);
            writer.Write(value.characterHash);
            // The string goes through the resolver's string formatter, which writes nil for a null
            // stationName.
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.stationName, options);
            writer.Write(value.entityId);
            writer.Write(value.type);
        }

        public global::DroneTransportSetNameEvent Deserialize(ref MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            IFormatterResolver formatterResolver = options.Resolver;
            var length = reader.ReadArrayHeader();
            var __characterHash__ = default(System.UInt64);
            // stationName starts as null, so an array with fewer than two elements passes null to
            // the constructor.
            var __stationName__ = default(string);
            var __entityId__ = default(System.UInt64);
            var __type__ = default(System.Byte);
            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __characterHash__ = reader.ReadUInt64();
                        break;
                    case 1:
                        __stationName__ = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                        break;
                    case 2:
                        __entityId__ = reader.ReadUInt64();
                        break;
                    case 3:
                        // ReadByte throws when the stored type value is above 255.
                        __type__ = reader.ReadByte();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            // The event is built after the loop because the constructor needs all four values.
            // Extra elements have already been skipped, so the reader sits just past this object.
            var ____result = new DroneTransportSetNameEvent(__characterHash__, __stationName__, __entityId__, __type__);
            // Pairs with DepthStep so reads that follow are not counted one level deeper.
            reader.Depth--;
            return ____result;
        }
    }

}
