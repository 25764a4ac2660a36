/*
 * Converts a set of game event objects to and from MessagePack, with one IMessagePackFormatter<T>
 * class per type. Each Serialize writes the object as a MessagePack array whose element positions
 * follow the field order. Each Deserialize, except the one for the field-less autosave event,
 * reads that array back by index into locals and then passes them to the type's constructor. A
 * null reference is written as nil and read back as null; the nested station-data struct instead
 * rejects nil. Reads are bracketed by options.Security.DepthStep and reader.Depth--, elements past
 * the known count are skipped, and missing ones keep their defaults.
 */
using MessagePack;
using MessagePack.Formatters;
using System;

namespace MessagePack.Formatters {
/// <summary>
/// Encodes DroppedItemInteractionEvent as the three-element array [characterHash, itemId,
/// relatedChunkId]. The position of each value in the array is the whole contract, because no field
/// names are written.
/// </summary>
public sealed class DroppedItemInteractionEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::DroppedItemInteractionEvent>
{

    /// <summary>
    /// For characterHash 5, itemId 7 and relatedChunkId 9, the output is the four bytes 0x93 0x05
    /// 0x07 0x09: a fixarray header for three elements followed by three positive fixints.
    /// </summary>
    public void Serialize(ref MessagePackWriter writer, global::DroppedItemInteractionEvent value, global::MessagePack.MessagePackSerializerOptions options)
    {
        // A null event becomes the single nil byte, which TryReadNil in Deserialize turns back
        // into null, so null round-trips without an array header.
        if (value == null)
        {
            writer.WriteNil();
            return;
        }

        // The header count must equal the number of Write calls below. The reading side uses it to
        // drive its loop, so a mismatch shifts or drops values.
        writer.WriteArrayHeader(3);
        writer.Write(value.characterHash);
        writer.Write(value.itemId);
        writer.Write(value.relatedChunkId);
    }

    public global::DroppedItemInteractionEvent Deserialize(ref MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
    {
        // TryReadNil consumes the token only when it is nil; otherwise the reader stays positioned
        // on the array header read next.
        if (reader.TryReadNil())
        {
            return null;
        }

        // DepthStep raises reader.Depth and throws once it passes the maximum object graph depth
        // in the security options. It must be balanced by the reader.Depth-- before the return.
        options.Security.DepthStep(ref reader);
        // ReadArrayHeader throws if the next token is not an array, for example a map, so only the
        // positional layout written by Serialize is accepted.
        var length = reader.ReadArrayHeader();
        // The locals start at 0 so that a shorter array still decodes: the two-element array [5,
        // 7] yields relatedChunkId 0.
        var __characterHash__ = default(ulong);
        var __itemId__ = default(ulong);
        var __relatedChunkId__ = default(ulong);

        // The loop runs to the count actually received, not to 3, so arrays with more or fewer
        // elements than this type expects both decode without error.
        for (int i = 0; i < length; i++)
        {
            switch (i)
            {
                case 0:
                    // ReadUInt64 accepts any MessagePack integer encoding whose value fits; a
                    // negative integer in this slot throws instead of wrapping around.
                    __characterHash__ = reader.ReadUInt64();
                    break;
                case 1:
                    __itemId__ = reader.ReadUInt64();
                    break;
                case 2:
                    __relatedChunkId__ = reader.ReadUInt64();
                    break;
                default:
                    // Skip consumes the whole next element, including any nested arrays or maps,
                    // which keeps the reader aligned for the next index or for whatever follows
                    // the array.
                    reader.Skip();
                    break;
            }
        }

        // The object is built only after every element has been read, because its values are
        // passed through the constructor rather than assigned one by one.
        var ____result = new global::DroppedItemInteractionEvent(__characterHash__, __itemId__, __relatedChunkId__);
        // This undoes the DepthStep above. It runs after the last read so that the depth seen by
        // nested reads includes this level.
        reader.Depth--;
        return ____result;
    }
}


/// <summary>
/// Encodes Dynamite3rdPersonThrowAnimationEvent as a one-element array [characterHash] rather than
/// as a bare integer, so the same index-based reading applies. For characterHash 300 the bytes are
/// 0x91 0xCD 0x01 0x2C.
/// </summary>
public sealed class Dynamite3rdPersonThrowAnimationEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Dynamite3rdPersonThrowAnimationEvent>
{

    /// <summary>
    /// The value is wrapped in an array even though it is a single field, which lets Deserialize
    /// skip any extra elements at index 1 and beyond.
    /// </summary>
    public void Serialize(ref MessagePackWriter writer, global::Dynamite3rdPersonThrowAnimationEvent value, global::MessagePack.MessagePackSerializerOptions options)
    {
        if (value == null)
        {
            writer.WriteNil();
            return;
        }

        writer.WriteArrayHeader(1);
        writer.Write(value.characterHash);
    }

    public global::Dynamite3rdPersonThrowAnimationEvent Deserialize(ref MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
    {
        if (reader.TryReadNil())
        {
            return null;
        }

        options.Security.DepthStep(ref reader);
        // A zero-length array is accepted and produces an event with characterHash 0.
        var length = reader.ReadArrayHeader();
        var __characterHash__ = default(ulong);

        for (int i = 0; i < length; i++)
        {
            switch (i)
            {
                case 0:
                    __characterHash__ = reader.ReadUInt64();
                    break;
                default:
                    reader.Skip();
                    break;
            }
        }

        var ____result = new global::Dynamite3rdPersonThrowAnimationEvent(__characterHash__);
        reader.Depth--;
        return ____result;
    }
}


/// <summary>
/// Encodes DynamiteLandingEvent as a ten-element array: characterHash, itemTemplateId, three long
/// position values, four float rotation components, then originDynamiteGO_placeholderId. Serialize
/// and Deserialize must agree on this order.
/// </summary>
public sealed class DynamiteLandingEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::DynamiteLandingEvent>
{

    public void Serialize(ref MessagePackWriter writer, global::DynamiteLandingEvent value, global::MessagePack.MessagePackSerializerOptions options)
    {
        if (value == null)
        {
            writer.WriteNil();
            return;
        }

        // If a field is added, this count, a Write call, a local and a switch case must all change
        // together, and the new element must go at the end so that readers keyed on indices 0–9
        // stay valid.
        writer.WriteArrayHeader(10);
        writer.Write(value.characterHash);
        writer.Write(value.itemTemplateId);
        // Long values use the smallest integer encoding that fits: 0 takes one byte, -1 is the
        // single byte 0xFF, and only large magnitudes take the full nine bytes.
        writer.Write(value.positionX_fpm);
        writer.Write(value.positionY_fpm);
        writer.Write(value.positionZ_fpm);
        // Each float is written as a 32-bit float token, five bytes regardless of value, so the
        // four rotation components always cost twenty bytes.
        writer.Write(value.rotation_x);
        writer.Write(value.rotation_y);
        writer.Write(value.rotation_z);
        writer.Write(value.rotation_w);
        writer.Write(value.originDynamiteGO_placeholderId);
    }

    public global::DynamiteLandingEvent Deserialize(ref MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
    {
        if (reader.TryReadNil())
        {
            return null;
        }

        options.Security.DepthStep(ref reader);
        var length = reader.ReadArrayHeader();
        var __characterHash__ = default(ulong);
        var __itemTemplateId__ = default(ulong);
        var __positionX_fpm__ = default(long);
        var __positionY_fpm__ = default(long);
        var __positionZ_fpm__ = default(long);
        // If the array stops before index 5, the rotation locals stay at 0f and the constructor
        // receives them as they are; nothing here fills in other values.
        var __rotation_x__ = default(float);
        var __rotation_y__ = default(float);
        var __rotation_z__ = default(float);
        var __rotation_w__ = default(float);
        var __originDynamiteGO_placeholderId__ = default(ulong);

        for (int i = 0; i < length; i++)
        {
            // Each case index must mirror the order of the Write calls. Because the three
            // positions share the type long, swapping two Write lines without swapping the
            // matching cases would misplace values silently instead of failing.
            switch (i)
            {
                case 0:
                    __characterHash__ = reader.ReadUInt64();
                    break;
                case 1:
                    __itemTemplateId__ = reader.ReadUInt64();
                    break;
                case 2:
                    __positionX_fpm__ = reader.ReadInt64();
                    break;
                case 3:
                    __positionY_fpm__ = reader.ReadInt64();
                    break;
                case 4:
                    __positionZ_fpm__ = reader.ReadInt64();
                    break;
                case 5:
                    __rotation_x__ = reader.ReadSingle();
                    break;
                case 6:
                    __rotation_y__ = reader.ReadSingle();
                    break;
                case 7:
                    __rotation_z__ = reader.ReadSingle();
                    break;
                case 8:
                    __rotation_w__ = reader.ReadSingle();
                    break;
                case 9:
                    __originDynamiteGO_placeholderId__ = reader.ReadUInt64();
                    break;
                default:
                    reader.Skip();
                    break;
            }
        }

        // The constructor arguments follow the same order as the array indices, so a reordering in
        // the constructor also has to be applied here.
        var ____result = new global::DynamiteLandingEvent(__characterHash__, __itemTemplateId__, __positionX_fpm__, __positionY_fpm__, __positionZ_fpm__, __rotation_x__, __rotation_y__, __rotation_z__, __rotation_w__, __originDynamiteGO_placeholderId__);
        reader.Depth--;
        return ____result;
    }
}


/// <summary>
/// Encodes DynamitePickupEvent as [clientCharacterHash, dynamiteOwnerCharacterHash, dynamiteId],
/// all unsigned 64-bit integers.
/// </summary>
public sealed class DynamitePickupEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::DynamitePickupEvent>
{

    public void Serialize(ref MessagePackWriter writer, global::DynamitePickupEvent value, global::MessagePack.MessagePackSerializerOptions options)
    {
        if (value == null)
        {
            writer.WriteNil();
            return;
        }

        writer.WriteArrayHeader(3);
        // The two character hashes differ only by position. Both are ulong, so exchanging these
        // two lines would swap them on the other side without any decoding error.
        writer.Write(value.clientCharacterHash);
        writer.Write(value.dynamiteOwnerCharacterHash);
        writer.Write(value.dynamiteId);
    }

    public global::DynamitePickupEvent Deserialize(ref MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
    {
        if (reader.TryReadNil())
        {
            return null;
        }

        options.Security.DepthStep(ref reader);
        var length = reader.ReadArrayHeader();
        var __clientCharacterHash__ = default(ulong);
        var __dynamiteOwnerCharacterHash__ = default(ulong);
        var __dynamiteId__ = default(ulong);

        for (int i = 0; i < length; i++)
        {
            switch (i)
            {
                case 0:
                    __clientCharacterHash__ = reader.ReadUInt64();
                    break;
                case 1:
                    __dynamiteOwnerCharacterHash__ = reader.ReadUInt64();
                    break;
                case 2:
                    __dynamiteId__ = reader.ReadUInt64();
                    break;
                default:
                    reader.Skip();
                    break;
            }
        }

        var ____result = new global::DynamitePickupEvent(__clientCharacterHash__, __dynamiteOwnerCharacterHash__, __dynamiteId__);
        reader.Depth--;
        return ____result;
    }
}


/// <summary>
/// Encodes DynamiteThrowEvent as a ten-element array. Unlike the landing event, every value is an
/// integer: the position, applied force and camera angle are longs, and the two identifiers and
/// characterHash are ulongs.
/// </summary>
public sealed class DynamiteThrowEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::DynamiteThrowEvent>
{

    public void Serialize(ref MessagePackWriter writer, global::DynamiteThrowEvent value, global::MessagePack.MessagePackSerializerOptions options)
    {
        if (value == null)
        {
            writer.WriteNil();
            return;
        }

        // The order written here is characterHash, three positions, three forces,
        // relatedItemTemplateId, characterCameraEulerAngleX, genericPlaceholderId, which cases 0
        // to 9 below read back.
        writer.WriteArrayHeader(10);
        writer.Write(value.characterHash);
        writer.Write(value.positionX);
        writer.Write(value.positionY);
        writer.Write(value.positionZ);
        writer.Write(value.appliedForceX);
        writer.Write(value.appliedForceY);
        writer.Write(value.appliedForceZ);
        writer.Write(value.relatedItemTemplateId);
        // The camera angle is written as a long integer token, and the switch reads it back at
        // index 8 with ReadInt64.
        writer.Write(value.characterCameraEulerAngleX);
        writer.Write(value.genericPlaceholderId);
    }

    public global::DynamiteThrowEvent Deserialize(ref MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
    {
        if (reader.TryReadNil())
        {
            return null;
        }

        options.Security.DepthStep(ref reader);
        var length = reader.ReadArrayHeader();
        var __characterHash__ = default(ulong);
        var __positionX__ = default(long);
        var __positionY__ = default(long);
        var __positionZ__ = default(long);
        var __appliedForceX__ = default(long);
        var __appliedForceY__ = default(long);
        var __appliedForceZ__ = default(long);
        var __relatedItemTemplateId__ = default(ulong);
        var __characterCameraEulerAngleX__ = default(long);
        var __genericPlaceholderId__ = default(ulong);

        // As with the other events, an array with fewer than ten elements leaves the trailing
        // values at 0, and elements beyond index 9 are skipped.
        for (int i = 0; i < length; i++)
        {
            switch (i)
            {
                case 0:
                    __characterHash__ = reader.ReadUInt64();
                    break;
                case 1:
                    __positionX__ = reader.ReadInt64();
                    break;
                case 2:
                    __positionY__ = reader.ReadInt64();
                    break;
                case 3:
                    __positionZ__ = reader.ReadInt64();
                    break;
                case 4:
                    __appliedForceX__ = reader.ReadInt64();
                    break;
                case 5:
                    __appliedForceY__ = reader.ReadInt64();
                    break;
                case 6:
                    __appliedForceZ__ = reader.ReadInt64();
                    break;
                case 7:
                    __relatedItemTemplateId__ = reader.ReadUInt64();
                    break;
                case 8:
                    __characterCameraEulerAngleX__ = reader.ReadInt64();
                    break;
                case 9:
                    __genericPlaceholderId__ = reader.ReadUInt64();
                    break;
                default:
                    reader.Skip();
                    break;
            }
        }

        var ____result = new global::DynamiteThrowEvent(__characterHash__, __positionX__, __positionY__, __positionZ__, __appliedForceX__, __appliedForceY__, __appliedForceZ__, __relatedItemTemplateId__, __characterCameraEulerAngleX__, __genericPlaceholderId__);
        reader.Depth--;
        return ____result;
    }
}


/// <summary>
/// Encodes DynamiteTriggerExplosionEvent as [characterHash]. Its bytes are identical to those of
/// the third-person throw animation event, because no type marker is written; which type comes back
/// depends only on the T the caller asks the serializer for.
/// </summary>
public sealed class DynamiteTriggerExplosionEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::DynamiteTriggerExplosionEvent>
{

    public void Serialize(ref MessagePackWriter writer, global::DynamiteTriggerExplosionEvent value, global::MessagePack.MessagePackSerializerOptions options)
    {
        if (value == null)
        {
            writer.WriteNil();
            return;
        }

        writer.WriteArrayHeader(1);
        writer.Write(value.characterHash);
    }

    public global::DynamiteTriggerExplosionEvent Deserialize(ref MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
    {
        if (reader.TryReadNil())
        {
            return null;
        }

        options.Security.DepthStep(ref reader);
        var length = reader.ReadArrayHeader();
        var __characterHash__ = default(ulong);

        for (int i = 0; i < length; i++)
        {
            switch (i)
            {
                case 0:
                    __characterHash__ = reader.ReadUInt64();
                    break;
                default:
                    reader.Skip();
                    break;
            }
        }

        var ____result = new global::DynamiteTriggerExplosionEvent(__characterHash__);
        reader.Depth--;
        return ____result;
    }
}


/// <summary>
/// Encodes ElevatorCancelConstructionEvent as the one-element array [elevatorSegmentId].
/// </summary>
public sealed class ElevatorCancelConstructionEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::ElevatorCancelConstructionEvent>
{

    public void Serialize(ref MessagePackWriter writer, global::ElevatorCancelConstructionEvent value, global::MessagePack.MessagePackSerializerOptions options)
    {
        if (value == null)
        {
            writer.WriteNil();
            return;
        }

        writer.WriteArrayHeader(1);
        writer.Write(value.elevatorSegmentId);
    }

    public global::ElevatorCancelConstructionEvent Deserialize(ref MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
    {
        if (reader.TryReadNil())
        {
            return null;
        }

        options.Security.DepthStep(ref reader);
        var length = reader.ReadArrayHeader();
        var __elevatorSegmentId__ = default(ulong);

        for (int i = 0; i < length; i++)
        {
            switch (i)
            {
                case 0:
                    __elevatorSegmentId__ = reader.ReadUInt64();
                    break;
                default:
                    reader.Skip();
                    break;
            }
        }

        var ____result = new global::ElevatorCancelConstructionEvent(__elevatorSegmentId__);
        reader.Depth--;
        return ____result;
    }
}


/// <summary>
/// Encodes ElevatorPushConstructionEvent as [clientCharacterHash, elevatorSegmentId, station data
/// array, array_stationData_count]. The third element is a nested MessagePack array whose items go
/// through the resolver.
/// </summary>
public sealed class ElevatorPushConstructionEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::ElevatorPushConstructionEvent>
{

    public void Serialize(ref MessagePackWriter writer, global::ElevatorPushConstructionEvent value, global::MessagePack.MessagePackSerializerOptions options)
    {
        if (value == null)
        {
            writer.WriteNil();
            return;
        }

        // The resolver is read once and used for the station data array, the only field here that
        // is not a primitive the writer handles directly.
        var formatterResolver = options.Resolver;
        writer.WriteArrayHeader(4);
        writer.Write(value.clientCharacterHash);
        writer.Write(value.elevatorSegmentId);
        // GetFormatterWithVerify throws if the resolver has no formatter for the array type. A
        // null array is written as nil by the array formatter, and each element is written as its
        // own nested array.
        formatterResolver.GetFormatterWithVerify<global::ElevatorPushConstructionEvent.SerializeAbleStationData[]>().Serialize(ref writer, value.array_stationData, options);
        // The count is written as a separate element. Nothing in this formatter compares it with
        // the array's length, so an array of 3 with a count of 2 round-trips exactly as given.
        writer.Write(value.array_stationData_count);
    }

    public global::ElevatorPushConstructionEvent Deserialize(ref MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
    {
        if (reader.TryReadNil())
        {
            return null;
        }

        options.Security.DepthStep(ref reader);
        var formatterResolver = options.Resolver;
        var length = reader.ReadArrayHeader();
        var __clientCharacterHash__ = default(ulong);
        var __elevatorSegmentId__ = default(ulong);
        // The array local starts as null, and case 2 replaces it only when index 2 is present in
        // the payload.
        var __array_stationData__ = default(global::ElevatorPushConstructionEvent.SerializeAbleStationData[]);
        var __array_stationData_count__ = default(uint);

        for (int i = 0; i < length; i++)
        {
            switch (i)
            {
                case 0:
                    __clientCharacterHash__ = reader.ReadUInt64();
                    break;
                case 1:
                    __elevatorSegmentId__ = reader.ReadUInt64();
                    break;
                case 2:
                    // Decoding the nested array steps the reader's depth again, so an event with
                    // station data needs at least two extra levels under the security depth limit.
                    __array_stationData__ = formatterResolver.GetFormatterWithVerify<global::ElevatorPushConstructionEvent.SerializeAbleStationData[]>().Deserialize(ref reader, options);
                    break;
                case 3:
                    // ReadUInt32 throws if the integer received is outside the uint range, for
                    // example a negative count.
                    __array_stationData_count__ = reader.ReadUInt32();
                    break;
                default:
                    reader.Skip();
                    break;
            }
        }

        // The constructor takes only the first two values; the array and the count are assigned
        // afterwards as fields.
        var ____result = new global::ElevatorPushConstructionEvent(__clientCharacterHash__, __elevatorSegmentId__);
        // These guards overwrite a field only when its element was present. With a two-element
        // payload, both fields keep whatever the constructor set instead of being forced to null
        // and 0.
        if(length > 2) ____result.array_stationData = __array_stationData__;
        if(length > 3) ____result.array_stationData_count = __array_stationData_count__;
        reader.Depth--;
        return ____result;
    }
}


/// <summary>
/// Formats the SerializeAbleStationData value type nested in ElevatorPushConstructionEvent as
/// [entityId, stationName, stationHeight]. Because it is a struct, Serialize has no null branch.
/// </summary>
public sealed class ElevatorPushConstructionEvent_SerializeAbleStationDataFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::ElevatorPushConstructionEvent.SerializeAbleStationData>
{

    public void Serialize(ref MessagePackWriter writer, global::ElevatorPushConstructionEvent.SerializeAbleStationData value, global::MessagePack.MessagePackSerializerOptions options)
    {
        var formatterResolver = options.Resolver;
        writer.WriteArrayHeader(3);
        writer.Write(value.entityId);
        // The string formatter from the resolver writes a null stationName as nil and reads nil
        // back as null, so the name may be absent while the entry itself still decodes.
        formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.stationName, options);
        writer.Write(value.stationHeight);
    }

    public global::ElevatorPushConstructionEvent.SerializeAbleStationData Deserialize(ref MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
    {
        // A struct cannot be null, so a nil in place of an entry throws. Inside the station data
        // array, a single nil element therefore fails the decoding of the whole push construction
        // event.
        if (reader.TryReadNil()) throw new InvalidOperationException("typecode is null, struct not supported");

        options.Security.DepthStep(ref reader);
        var formatterResolver = options.Resolver;
        var length = reader.ReadArrayHeader();
        var __entityId__ = default(ulong);
        var __stationName__ = default(string);
        var __stationHeight__ = default(int);

        for (int i = 0; i < length; i++)
        {
            switch (i)
            {
                case 0:
                    __entityId__ = reader.ReadUInt64();
                    break;
                case 1:
                    __stationName__ = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                    break;
                case 2:
                    // ReadInt32 throws if the stored height lies outside the int range.
                    __stationHeight__ = reader.ReadInt32();
                    break;
                default:
                    reader.Skip();
                    break;
            }
        }

        // All three values are passed through the struct's constructor after the loop, so entries
        // with missing trailing elements get 0 or null for them.
        var ____result = new global::ElevatorPushConstructionEvent.SerializeAbleStationData(__entityId__, __stationName__, __stationHeight__);
        reader.Depth--;
        return ____result;
    }
}


/// <summary>
/// Encodes ElevatorTriggerMoveEvent as [clientCharacterHash, elevatorSegmentId, height], where
/// height is a signed 32-bit integer.
/// </summary>
public sealed class ElevatorTriggerMoveEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::ElevatorTriggerMoveEvent>
{

    public void Serialize(ref MessagePackWriter writer, global::ElevatorTriggerMoveEvent value, global::MessagePack.MessagePackSerializerOptions options)
    {
        if (value == null)
        {
            writer.WriteNil();
            return;
        }

        writer.WriteArrayHeader(3);
        writer.Write(value.clientCharacterHash);
        writer.Write(value.elevatorSegmentId);
        // A negative height uses a compact signed encoding, so -5 is the single byte 0xFB.
        writer.Write(value.height);
    }

    public global::ElevatorTriggerMoveEvent Deserialize(ref MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
    {
        if (reader.TryReadNil())
        {
            return null;
        }

        options.Security.DepthStep(ref reader);
        var length = reader.ReadArrayHeader();
        var __clientCharacterHash__ = default(ulong);
        var __elevatorSegmentId__ = default(ulong);
        var __height__ = default(int);

        for (int i = 0; i < length; i++)
        {
            switch (i)
            {
                case 0:
                    __clientCharacterHash__ = reader.ReadUInt64();
                    break;
                case 1:
                    __elevatorSegmentId__ = reader.ReadUInt64();
                    break;
                case 2:
                    // ReadInt32 rejects values beyond the int range; an integer of 2147483648 at
                    // this index throws rather than truncating.
                    __height__ = reader.ReadInt32();
                    break;
                default:
                    reader.Skip();
                    break;
            }
        }

        var ____result = new global::ElevatorTriggerMoveEvent(__clientCharacterHash__, __elevatorSegmentId__, __height__);
        reader.Depth--;
        return ____result;
    }
}


/// <summary>
/// Encodes EmptyPipeEvent as [characterHash, entityId]. The layout matches EmptyPipeSegmentEvent
/// exactly, so the same bytes decode as either type depending on the requested T.
/// </summary>
public sealed class EmptyPipeEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::EmptyPipeEvent>
{

    public void Serialize(ref MessagePackWriter writer, global::EmptyPipeEvent value, global::MessagePack.MessagePackSerializerOptions options)
    {
        if (value == null)
        {
            writer.WriteNil();
            return;
        }

        writer.WriteArrayHeader(2);
        writer.Write(value.characterHash);
        writer.Write(value.entityId);
    }

    public global::EmptyPipeEvent Deserialize(ref MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
    {
        if (reader.TryReadNil())
        {
            return null;
        }

        options.Security.DepthStep(ref reader);
        var length = reader.ReadArrayHeader();
        var __characterHash__ = default(ulong);
        var __entityId__ = default(ulong);

        for (int i = 0; i < length; i++)
        {
            switch (i)
            {
                case 0:
                    __characterHash__ = reader.ReadUInt64();
                    break;
                case 1:
                    __entityId__ = reader.ReadUInt64();
                    break;
                default:
                    reader.Skip();
                    break;
            }
        }

        var ____result = new global::EmptyPipeEvent(__characterHash__, __entityId__);
        reader.Depth--;
        return ____result;
    }
}


/// <summary>
/// Encodes EmptyPipeSegmentEvent as [characterHash, entityId], both ulong, in the same two
/// positions as the pipe event above.
/// </summary>
public sealed class EmptyPipeSegmentEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::EmptyPipeSegmentEvent>
{

    public void Serialize(ref MessagePackWriter writer, global::EmptyPipeSegmentEvent value, global::MessagePack.MessagePackSerializerOptions options)
    {
        if (value == null)
        {
            writer.WriteNil();
            return;
        }

        writer.WriteArrayHeader(2);
        writer.Write(value.characterHash);
        writer.Write(value.entityId);
    }

    public global::EmptyPipeSegmentEvent Deserialize(ref MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
    {
        if (reader.TryReadNil())
        {
            return null;
        }

        options.Security.DepthStep(ref reader);
        var length = reader.ReadArrayHeader();
        var __characterHash__ = default(ulong);
        var __entityId__ = default(ulong);

        for (int i = 0; i < length; i++)
        {
            switch (i)
            {
                case 0:
                    __characterHash__ = reader.ReadUInt64();
                    break;
                case 1:
                    __entityId__ = reader.ReadUInt64();
                    break;
                default:
                    reader.Skip();
                    break;
            }
        }

        var ____result = new global::EmptyPipeSegmentEvent(__characterHash__, __entityId__);
        reader.Depth--;
        return ____result;
    }
}


/// <summary>
/// Encodes RestartShortCircuitedTransformersEvent, a type nested in EnergySystemManager, as the
/// one-element array [transformerEntityId].
/// </summary>
public sealed class EnergySystemManager_RestartShortCircuitedTransformersEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::EnergySystemManager.RestartShortCircuitedTransformersEvent>
{

    public void Serialize(ref MessagePackWriter writer, global::EnergySystemManager.RestartShortCircuitedTransformersEvent value, global::MessagePack.MessagePackSerializerOptions options)
    {
        if (value == null)
        {
            writer.WriteNil();
            return;
        }

        writer.WriteArrayHeader(1);
        writer.Write(value.transformerEntityId);
    }

    public global::EnergySystemManager.RestartShortCircuitedTransformersEvent Deserialize(ref MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
    {
        if (reader.TryReadNil())
        {
            return null;
        }

        options.Security.DepthStep(ref reader);
        var length = reader.ReadArrayHeader();
        var __transformerEntityId__ = default(ulong);

        for (int i = 0; i < length; i++)
        {
            switch (i)
            {
                case 0:
                    __transformerEntityId__ = reader.ReadUInt64();
                    break;
                default:
                    reader.Skip();
                    break;
            }
        }

        var ____result = new global::EnergySystemManager.RestartShortCircuitedTransformersEvent(__transformerEntityId__);
        reader.Depth--;
        return ____result;
    }
}


/// <summary>
/// Encodes FPM_V3Serializeable, nested in FixedPointMath, as a one-element array whose only element
/// is the long array v, written through the resolver.
/// </summary>
public sealed class FixedPointMath_FPM_V3SerializeableFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::FixedPointMath.FPM_V3Serializeable>
{

    public void Serialize(ref MessagePackWriter writer, global::FixedPointMath.FPM_V3Serializeable value, global::MessagePack.MessagePackSerializerOptions options)
    {
        if (value == null)
        {
            writer.WriteNil();
            return;
        }

        var formatterResolver = options.Resolver;
        writer.WriteArrayHeader(1);
        // This produces an array inside an array: v = {1, 2, 3} gives the bytes 0x91 0x93 0x01
        // 0x02 0x03. The element count of v is not checked here, and a null v is written as nil.
        formatterResolver.GetFormatterWithVerify<long[]>().Serialize(ref writer, value.v, options);
    }

    public global::FixedPointMath.FPM_V3Serializeable Deserialize(ref MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
    {
        if (reader.TryReadNil())
        {
            return null;
        }

        options.Security.DepthStep(ref reader);
        var formatterResolver = options.Resolver;
        var length = reader.ReadArrayHeader();
        var __v__ = default(long[]);

        for (int i = 0; i < length; i++)
        {
            switch (i)
            {
                case 0:
                    // Whatever length the inner array has is passed to the constructor as it is,
                    // and a nil inner element yields a null v.
                    __v__ = formatterResolver.GetFormatterWithVerify<long[]>().Deserialize(ref reader, options);
                    break;
                default:
                    reader.Skip();
                    break;
            }
        }

        var ____result = new global::FixedPointMath.FPM_V3Serializeable(__v__);
        reader.Depth--;
        return ____result;
    }
}


/// <summary>
/// Encodes GameRoot.AutosaveEvent, which carries no fields, as an empty array, the single byte
/// 0x90.
/// </summary>
public sealed class GameRoot_AutosaveEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::GameRoot.AutosaveEvent>
{

    public void Serialize(ref MessagePackWriter writer, global::GameRoot.AutosaveEvent value, global::MessagePack.MessagePackSerializerOptions options)
    {
        if (value == null)
        {
            writer.WriteNil();
            return;
        }

        // An empty array is still written rather than nothing, so that a non-null event can be
        // told apart from nil.
        writer.WriteArrayHeader(0);
    }

    public global::GameRoot.AutosaveEvent Deserialize(ref MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
    {
        if (reader.TryReadNil())
        {
            return null;
        }

        // Skip consumes the next value whatever its type or length, so any non-nil payload yields
        // a new AutosaveEvent. Because no DepthStep is taken, there is no matching Depth-- either.
        reader.Skip();
        var ____result = new global::GameRoot.AutosaveEvent();
        return ____result;
    }
}


/// <summary>
/// Encodes GameRoot.CharacterWorldJoinEvent as [userIdentifier, serverOnly_clientId, platformId]: a
/// string, a uint and a ulong.
/// </summary>
public sealed class GameRoot_CharacterWorldJoinEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::GameRoot.CharacterWorldJoinEvent>
{

    public void Serialize(ref MessagePackWriter writer, global::GameRoot.CharacterWorldJoinEvent value, global::MessagePack.MessagePackSerializerOptions options)
    {
        if (value == null)
        {
            writer.WriteNil();
            return;
        }

        var formatterResolver = options.Resolver;
        writer.WriteArrayHeader(3);
        // The string goes through the resolver's string formatter, so a null userIdentifier is
        // written as nil and read back as null.
        formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.userIdentifier, options);
        // serverOnly_clientId is written on every call; this formatter does not leave it out based
        // on the side that serializes.
        writer.Write(value.serverOnly_clientId);
        writer.Write(value.platformId);
    }

    public global::GameRoot.CharacterWorldJoinEvent Deserialize(ref MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
    {
        if (reader.TryReadNil())
        {
            return null;
        }

        options.Security.DepthStep(ref reader);
        var formatterResolver = options.Resolver;
        var length = reader.ReadArrayHeader();
        var __userIdentifier__ = default(string);
        var __serverOnly_clientId__ = default(uint);
        var __platformId__ = default(ulong);

        for (int i = 0; i < length; i++)
        {
            switch (i)
            {
                case 0:
                    __userIdentifier__ = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                    break;
                case 1:
                    // ReadUInt32 throws if the value at index 1 is negative or above the uint
                    // maximum.
                    __serverOnly_clientId__ = reader.ReadUInt32();
                    break;
                case 2:
                    __platformId__ = reader.ReadUInt64();
                    break;
                default:
                    reader.Skip();
                    break;
            }
        }

        var ____result = new global::GameRoot.CharacterWorldJoinEvent(__userIdentifier__, __serverOnly_clientId__, __platformId__);
        reader.Depth--;
        return ____result;
    }
}


/// <summary>
/// Encodes GameRoot.CharacterWorldLeaveEvent as the one-element array [usernameHash].
/// </summary>
public sealed class GameRoot_CharacterWorldLeaveEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::GameRoot.CharacterWorldLeaveEvent>
{

    public void Serialize(ref MessagePackWriter writer, global::GameRoot.CharacterWorldLeaveEvent value, global::MessagePack.MessagePackSerializerOptions options)
    {
        if (value == null)
        {
            writer.WriteNil();
            return;
        }

        writer.WriteArrayHeader(1);
        writer.Write(value.usernameHash);
    }

    public global::GameRoot.CharacterWorldLeaveEvent Deserialize(ref MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
    {
        if (reader.TryReadNil())
        {
            return null;
        }

        options.Security.DepthStep(ref reader);
        var length = reader.ReadArrayHeader();
        var __usernameHash__ = default(ulong);

        for (int i = 0; i < length; i++)
        {
            switch (i)
            {
                case 0:
                    __usernameHash__ = reader.ReadUInt64();
                    break;
                default:
                    reader.Skip();
                    break;
            }
        }

        var ____result = new global::GameRoot.CharacterWorldLeaveEvent(__usernameHash__);
        reader.Depth--;
        return ____result;
    }
}


/// <summary>
/// Encodes GameRoot.ChatMessageEvent as [characterHash, message, displayOnlyForCharacterHash,
/// originCharacterHasChatDisabled]: two ulongs around a string, followed by a bool.
/// </summary>
public sealed class GameRoot_ChatMessageEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::GameRoot.ChatMessageEvent>
{

    public void Serialize(ref MessagePackWriter writer, global::GameRoot.ChatMessageEvent value, global::MessagePack.MessagePackSerializerOptions options)
    {
        if (value == null)
        {
            writer.WriteNil();
            return;
        }

        var formatterResolver = options.Resolver;
        writer.WriteArrayHeader(4);
        writer.Write(value.characterHash);
        // message is written through the resolver's string formatter, so a null message survives
        // the round trip as null.
        formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.message, options);
        writer.Write(value.displayOnlyForCharacterHash);
        // A bool is written as the single byte 0xC3 for true or 0xC2 for false.
        writer.Write(value.originCharacterHasChatDisabled);
    }

    public global::GameRoot.ChatMessageEvent Deserialize(ref MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
    {
        if (reader.TryReadNil())
        {
            return null;
        }

        options.Security.DepthStep(ref reader);
        var formatterResolver = options.Resolver;
        var length = reader.ReadArrayHeader();
        var __characterHash__ = default(ulong);
        var __message__ = default(string);
        var __displayOnlyForCharacterHash__ = default(ulong);
        var __originCharacterHasChatDisabled__ = default(bool);

        for (int i = 0; i < length; i++)
        {
            switch (i)
            {
                case 0:
                    __characterHash__ = reader.ReadUInt64();
                    break;
                case 1:
                    __message__ = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                    break;
                case 2:
                    __displayOnlyForCharacterHash__ = reader.ReadUInt64();
                    break;
                case 3:
                    // ReadBoolean accepts only the true and false tokens; an integer such as 1 at
                    // index 3 throws rather than being read as true.
                    __originCharacterHasChatDisabled__ = reader.ReadBoolean();
                    break;
                default:
                    reader.Skip();
                    break;
            }
        }

        var ____result = new global::GameRoot.ChatMessageEvent(__characterHash__, __message__, __displayOnlyForCharacterHash__, __originCharacterHasChatDisabled__);
        reader.Depth--;
        return ____result;
    }
}


/// <summary>
/// Encodes GameRoot.DayNightCycleToogleEvent as [newState]. If a payload is an empty array,
/// newState decodes as false.
/// </summary>
public sealed class GameRoot_DayNightCycleToogleEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::GameRoot.DayNightCycleToogleEvent>
{

    public void Serialize(ref MessagePackWriter writer, global::GameRoot.DayNightCycleToogleEvent value, global::MessagePack.MessagePackSerializerOptions options)
    {
        if (value == null)
        {
            writer.WriteNil();
            return;
        }

        writer.WriteArrayHeader(1);
        writer.Write(value.newState);
    }

    public global::GameRoot.DayNightCycleToogleEvent Deserialize(ref MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
    {
        if (reader.TryReadNil())
        {
            return null;
        }

        options.Security.DepthStep(ref reader);
        var length = reader.ReadArrayHeader();
        var __newState__ = default(bool);

        for (int i = 0; i < length; i++)
        {
            switch (i)
            {
                case 0:
                    __newState__ = reader.ReadBoolean();
                    break;
                default:
                    reader.Skip();
                    break;
            }
        }

        var ____result = new global::GameRoot.DayNightCycleToogleEvent(__newState__);
        reader.Depth--;
        return ____result;
    }
}


/// <summary>
/// Encodes GameRoot.DebugAdvanceTimeEvent as [tickCount], an unsigned 64-bit count.
/// </summary>
public sealed class GameRoot_DebugAdvanceTimeEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::GameRoot.DebugAdvanceTimeEvent>
{

    public void Serialize(ref MessagePackWriter writer, global::GameRoot.DebugAdvanceTimeEvent value, global::MessagePack.MessagePackSerializerOptions options)
    {
        if (value == null)
        {
            writer.WriteNil();
            return;
        }

        writer.WriteArrayHeader(1);
        writer.Write(value.tickCount);
    }

    public global::GameRoot.DebugAdvanceTimeEvent Deserialize(ref MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
    {
        if (reader.TryReadNil())
        {
            return null;
        }

        options.Security.DepthStep(ref reader);
        var length = reader.ReadArrayHeader();
        var __tickCount__ = default(ulong);

        for (int i = 0; i < length; i++)
        {
            switch (i)
            {
                case 0:
                    // A negative integer at index 0 throws here rather than becoming a very large
                    // tick count.
                    __tickCount__ = reader.ReadUInt64();
                    break;
                default:
                    reader.Skip();
                    break;
            }
        }

        var ____result = new global::GameRoot.DebugAdvanceTimeEvent(__tickCount__);
        reader.Depth--;
        return ____result;
    }
}


/// <summary>
/// Encodes GameRoot.EmoteEvent as [characterHash, emoteHash], where emoteHash is a signed int and
/// may be negative.
/// </summary>
public sealed class GameRoot_EmoteEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::GameRoot.EmoteEvent>
{

    public void Serialize(ref MessagePackWriter writer, global::GameRoot.EmoteEvent value, global::MessagePack.MessagePackSerializerOptions options)
    {
        if (value == null)
        {
            writer.WriteNil();
            return;
        }

        writer.WriteArrayHeader(2);
        writer.Write(value.characterHash);
        // emoteHash uses the smallest signed encoding that fits, and ReadInt32 on decode throws
        // for any stored value outside the int range.
        writer.Write(value.emoteHash);
    }

    public global::GameRoot.EmoteEvent Deserialize(ref MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
    {
        if (reader.TryReadNil())
        {
            return null;
        }

        options.Security.DepthStep(ref reader);
        var length = reader.ReadArrayHeader();
        var __characterHash__ = default(ulong);
        var __emoteHash__ = default(int);

        for (int i = 0; i < length; i++)
        {
            switch (i)
            {
                case 0:
                    __characterHash__ = reader.ReadUInt64();
                    break;
                case 1:
                    __emoteHash__ = reader.ReadInt32();
                    break;
                default:
                    reader.Skip();
                    break;
            }
        }

        // A one-element payload leaves emoteHash at 0, which the constructor receives unchanged.
        var ____result = new global::GameRoot.EmoteEvent(__characterHash__, __emoteHash__);
        reader.Depth--;
        return ____result;
    }
}

}
