/*
 * Converts save records, lockstep events, control settings and small vector types to and from
 * MessagePack, each as a positional array whose element index is its key. Every Serialize writes
 * an array header with the full field count, then the fields in key order. Every Deserialize reads
 * the header, walks the elements by index, keeps those it knows and skips the rest, so shorter or
 * longer arrays still load. Formatters for class types write nil for null and read nil back as
 * null, while those that treat their type as a struct throw on nil. Nested values such as
 * Vector3Int, IOBool, byte arrays and hash sets go through options.Resolver, which must hold
 * formatters for them.
 */
#pragma warning disable CS8618
#pragma warning disable CS8612
#pragma warning disable SA1312
#pragma warning disable SA1649

namespace MessagePack.Formatters {
    using System;
    using System.Buffers;

    using MessagePack;

    /// <summary>
    /// Writes OreVeinScanPoint.SaveData as [id, position]. The id is a uint64, and the position
    /// goes through the resolver's Vector3Int formatter. GetFormatterWithVerify throws if
    /// options.Resolver has none.
    /// </summary>
    public sealed class OreVeinScanPoint_SaveDataFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::OreVeinScanPoint.SaveData>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::OreVeinScanPoint.SaveData value, global::MessagePack.MessagePackSerializerOptions options)
        {
            var formatterResolver = options.Resolver;
            // The header count must equal the number of values written after it; otherwise a
            // reader would take the next value in the stream as part of this record, or miss one
            // of its fields.
            writer.WriteArrayHeader(2);
            writer.Write(value.id);
            formatterResolver.GetFormatterWithVerify<global::UnityEngine.Vector3Int>().Serialize(ref writer, value.position, options);
        }

        public global::OreVeinScanPoint.SaveData Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            // Nil is rejected instead of mapped to a default, because this formatter treats the
            // type as a struct and never writes nil itself.
            if (reader.TryReadNil())
            {
                throw new global::System.InvalidOperationException("typecode is null, struct not supported");
            }

            // Raises the reader's nesting depth and fails once it passes the limit in
            // options.Security. The Depth-- before the return undoes the step, so the two must
            // stay paired on the success path.
            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            // ReadArrayHeader fails if the next value is not an array, so data written in another
            // shape cannot be read here.
            var length = reader.ReadArrayHeader();
            var __id__ = default(ulong);
            var __position__ = default(global::UnityEngine.Vector3Int);

            // Elements are matched by position: index 0 is the id, index 1 the position, and
            // anything past index 1 is skipped, so data with extra trailing fields still loads.
            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __id__ = reader.ReadUInt64();
                        break;
                    case 1:
                        __position__ = formatterResolver.GetFormatterWithVerify<global::UnityEngine.Vector3Int>().Deserialize(ref reader, options);
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            var ____result = new global::OreVeinScanPoint.SaveData();
            // Fields are copied only when the array reached their index. With a one-element array,
            // position keeps the value new SaveData() gave it.
            if (length > 0)
            {
                ____result.id = __id__;
            }
            if (length > 1)
            {
                ____result.position = __position__;
            }

            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// Writes OreVeinSpawningSystem.SaveData as [saveDataVersion, spawnedOreVeins]: a version int
    /// followed by the vein array, which goes through the resolver's OreVein.SaveData[] formatter.
    /// </summary>
    public sealed class OreVeinSpawningSystem_SaveDataFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::OreVeinSpawningSystem.SaveData>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::OreVeinSpawningSystem.SaveData value, global::MessagePack.MessagePackSerializerOptions options)
        {
            // A null save object becomes a single nil, which Deserialize turns back into null
            // without reading further.
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            var formatterResolver = options.Resolver;
            writer.WriteArrayHeader(2);
            writer.Write(value.saveDataVersion);
            // A null spawnedOreVeins is handed to the array formatter as is; that formatter
            // decides how it is encoded.
            formatterResolver.GetFormatterWithVerify<global::OreVein.SaveData[]>().Serialize(ref writer, value.spawnedOreVeins, options);
        }

        public global::OreVeinSpawningSystem.SaveData Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            var length = reader.ReadArrayHeader();
            var __saveDataVersion__ = default(int);
            var __spawnedOreVeins__ = default(global::OreVein.SaveData[]);

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        // The version is only read here; whatever integer was stored ends up in
                        // saveDataVersion, and no comparison is made against any expected value.
                        __saveDataVersion__ = reader.ReadInt32();
                        break;
                    case 1:
                        __spawnedOreVeins__ = formatterResolver.GetFormatterWithVerify<global::OreVein.SaveData[]>().Deserialize(ref reader, options);
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            var ____result = new global::OreVeinSpawningSystem.SaveData();
            // With an empty array the result is just new SaveData(), so both fields hold what that
            // constructor set rather than the zero and null defaults above.
            if (length > 0)
            {
                ____result.saveDataVersion = __saveDataVersion__;
            }
            if (length > 1)
            {
                ____result.spawnedOreVeins = __spawnedOreVeins__;
            }

            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// PauseResearchEvent has no fields. It is written as an empty array, and on reading, any
    /// elements present are skipped before a fresh event is built.
    /// </summary>
    public sealed class PauseResearchEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::PauseResearchEvent>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::PauseResearchEvent value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            writer.WriteArrayHeader(0);
        }

        public global::PauseResearchEvent Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            // No resolver is fetched because nothing nested is read.
            var length = reader.ReadArrayHeader();

            for (int i = 0; i < length; i++)
            {
                // The switch has only a default branch, so Skip consumes every element of a
                // non-empty array and keeps the reader aligned for whatever follows in the stream.
                switch (i)
                {
                    default:
                        reader.Skip();
                        break;
                }
            }

            var ____result = new global::PauseResearchEvent();

            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// Writes PoleConnectionEvent as four uint64 values in the order characterHash, itemTemplateId,
    /// entityId1, entityId2. The reader passes them back to the constructor in the same positions,
    /// so the order of the two entity ids is kept.
    /// </summary>
    public sealed class PoleConnectionEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::PoleConnectionEvent>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::PoleConnectionEvent value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            // Each uint64 is written in the shortest MessagePack integer form that holds its
            // value, so small ids take fewer bytes.
            writer.WriteArrayHeader(4);
            writer.Write(value.characterHash);
            writer.Write(value.itemTemplateId);
            writer.Write(value.entityId1);
            writer.Write(value.entityId2);
        }

        public global::PoleConnectionEvent Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            var length = reader.ReadArrayHeader();
            // Locals start at zero, so a shorter array hands zeros for the missing values to the
            // constructor. For [h, t] the event gets entityId1 = 0 and entityId2 = 0.
            var __characterHash__ = default(ulong);
            var __itemTemplateId__ = default(ulong);
            var __entityId1__ = default(ulong);
            var __entityId2__ = default(ulong);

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
                        __entityId1__ = reader.ReadUInt64();
                        break;
                    case 3:
                        __entityId2__ = reader.ReadUInt64();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            // The object is built through its four-argument constructor only after all elements
            // are read, unlike the formatters that assign fields one by one, so any logic in that
            // constructor runs on load.
            var ____result = new global::PoleConnectionEvent(__characterHash__, __itemTemplateId__, __entityId1__, __entityId2__);

            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// Uses the same four-field layout as the connection event. The bytes carry no type tag, so
    /// only the formatter the caller selects tells the two apart.
    /// </summary>
    public sealed class PoleDisconnectionEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::PoleDisconnectionEvent>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::PoleDisconnectionEvent value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            writer.WriteArrayHeader(4);
            writer.Write(value.characterHash);
            writer.Write(value.itemTemplateId);
            writer.Write(value.entityId1);
            writer.Write(value.entityId2);
        }

        public global::PoleDisconnectionEvent Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            var length = reader.ReadArrayHeader();
            var __characterHash__ = default(ulong);
            var __itemTemplateId__ = default(ulong);
            var __entityId1__ = default(ulong);
            var __entityId2__ = default(ulong);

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
                        __entityId1__ = reader.ReadUInt64();
                        break;
                    case 3:
                        __entityId2__ = reader.ReadUInt64();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            // Values read past index 3 never reach the constructor. For a six-element array,
            // indices 4 and 5 are skipped.
            var ____result = new global::PoleDisconnectionEvent(__characterHash__, __itemTemplateId__, __entityId1__, __entityId2__);

            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// Writes ProducerDataSystemControls as five elements. Indices 0 to 3
    /// (sleepStateCondition_isEnabled, dsOperator, leftSlot, rightSlot) share their layout with the
    /// pump, pumpjack and transformer controls below, and index 4 adds itemsProducedPulseEnabled.
    /// </summary>
    public sealed class ProducerDataSystemControlsFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::ProducerDataSystemControls>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::ProducerDataSystemControls value, global::MessagePack.MessagePackSerializerOptions options)
        {
            var formatterResolver = options.Resolver;
            writer.WriteArrayHeader(5);
            // IOBool values go through the resolver rather than a direct Write, so their encoding
            // depends on the IOBool formatter that options.Resolver returns.
            formatterResolver.GetFormatterWithVerify<global::IOBool>().Serialize(ref writer, value.sleepStateCondition_isEnabled, options);
            // dsOperator is a byte, which the writer stores in the shortest MessagePack integer
            // form.
            writer.Write(value.dsOperator);
            writer.Write(value.leftSlot);
            writer.Write(value.rightSlot);
            formatterResolver.GetFormatterWithVerify<global::IOBool>().Serialize(ref writer, value.itemsProducedPulseEnabled, options);
        }

        public global::ProducerDataSystemControls Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                throw new global::System.InvalidOperationException("typecode is null, struct not supported");
            }

            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            var length = reader.ReadArrayHeader();
            var __sleepStateCondition_isEnabled__ = default(global::IOBool);
            var __dsOperator__ = default(byte);
            var __leftSlot__ = default(int);
            var __rightSlot__ = default(int);
            var __itemsProducedPulseEnabled__ = default(global::IOBool);

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __sleepStateCondition_isEnabled__ = formatterResolver.GetFormatterWithVerify<global::IOBool>().Deserialize(ref reader, options);
                        break;
                    case 1:
                        // ReadByte fails on stored integers outside 0 to 255, so an out-of-range
                        // operator value stops the whole read instead of being cut down.
                        __dsOperator__ = reader.ReadByte();
                        break;
                    case 2:
                        __leftSlot__ = reader.ReadInt32();
                        break;
                    case 3:
                        __rightSlot__ = reader.ReadInt32();
                        break;
                    case 4:
                        __itemsProducedPulseEnabled__ = formatterResolver.GetFormatterWithVerify<global::IOBool>().Deserialize(ref reader, options);
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            var ____result = new global::ProducerDataSystemControls();
            // Example: a three-element array sets sleepStateCondition_isEnabled, dsOperator and
            // leftSlot. rightSlot and itemsProducedPulseEnabled keep the values from new
            // ProducerDataSystemControls().
            if (length > 0)
            {
                ____result.sleepStateCondition_isEnabled = __sleepStateCondition_isEnabled__;
            }
            if (length > 1)
            {
                ____result.dsOperator = __dsOperator__;
            }
            if (length > 2)
            {
                ____result.leftSlot = __leftSlot__;
            }
            if (length > 3)
            {
                ____result.rightSlot = __rightSlot__;
            }
            if (length > 4)
            {
                ____result.itemsProducedPulseEnabled = __itemsProducedPulseEnabled__;
            }

            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// Writes ProducerSetTaskEvent as [characterHash, producerEntityId, craftingRecipeId,
    /// isFromRecipeCopyTool, dcs]. The control settings are nested as their own array through the
    /// resolver.
    /// </summary>
    public sealed class ProducerSetTaskEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::ProducerSetTaskEvent>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::ProducerSetTaskEvent value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            var formatterResolver = options.Resolver;
            // The four scalar fields come before the nested controls, so a reader reaching index 4
            // has already consumed them.
            writer.WriteArrayHeader(5);
            writer.Write(value.characterHash);
            writer.Write(value.producerEntityId);
            writer.Write(value.craftingRecipeId);
            writer.Write(value.isFromRecipeCopyTool);
            formatterResolver.GetFormatterWithVerify<global::ProducerDataSystemControls>().Serialize(ref writer, value.dcs, options);
        }

        public global::ProducerSetTaskEvent Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            var length = reader.ReadArrayHeader();
            var __characterHash__ = default(ulong);
            var __producerEntityId__ = default(ulong);
            var __craftingRecipeId__ = default(ulong);
            var __isFromRecipeCopyTool__ = default(bool);
            // If the array stops before index 4, the constructor receives
            // default(ProducerDataSystemControls) for dcs instead of settings read from the data.
            var __dcs__ = default(global::ProducerDataSystemControls);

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
                        __craftingRecipeId__ = reader.ReadUInt64();
                        break;
                    case 3:
                        // ReadBoolean accepts only MessagePack true or false; an integer stored at
                        // index 3 makes the read fail.
                        __isFromRecipeCopyTool__ = reader.ReadBoolean();
                        break;
                    case 4:
                        // The nested read advances the same reader, and its own depth step stacks
                        // on this one, so the controls count one level deeper than the event
                        // toward the security limit.
                        __dcs__ = formatterResolver.GetFormatterWithVerify<global::ProducerDataSystemControls>().Deserialize(ref reader, options);
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            var ____result = new global::ProducerSetTaskEvent(__characterHash__, __producerEntityId__, __craftingRecipeId__, __isFromRecipeCopyTool__, __dcs__);

            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// Writes PumpDataSystemControls as the four shared control fields only, with nothing after
    /// rightSlot.
    /// </summary>
    public sealed class PumpDataSystemControlsFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::PumpDataSystemControls>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::PumpDataSystemControls value, global::MessagePack.MessagePackSerializerOptions options)
        {
            var formatterResolver = options.Resolver;
            writer.WriteArrayHeader(4);
            formatterResolver.GetFormatterWithVerify<global::IOBool>().Serialize(ref writer, value.sleepStateCondition_isEnabled, options);
            writer.Write(value.dsOperator);
            writer.Write(value.leftSlot);
            writer.Write(value.rightSlot);
        }

        public global::PumpDataSystemControls Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                // This formatter never writes nil, since Serialize has no null branch, so meeting
                // one on read is treated as an error.
                throw new global::System.InvalidOperationException("typecode is null, struct not supported");
            }

            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            var length = reader.ReadArrayHeader();
            var __sleepStateCondition_isEnabled__ = default(global::IOBool);
            var __dsOperator__ = default(byte);
            var __leftSlot__ = default(int);
            var __rightSlot__ = default(int);

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __sleepStateCondition_isEnabled__ = formatterResolver.GetFormatterWithVerify<global::IOBool>().Deserialize(ref reader, options);
                        break;
                    case 1:
                        __dsOperator__ = reader.ReadByte();
                        break;
                    case 2:
                        __leftSlot__ = reader.ReadInt32();
                        break;
                    case 3:
                        __rightSlot__ = reader.ReadInt32();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            var ____result = new global::PumpDataSystemControls();
            // Each length check mirrors one loop case, so a field is assigned exactly when its
            // index fell inside the array. Indices 4 and up, if present, change nothing.
            if (length > 0)
            {
                ____result.sleepStateCondition_isEnabled = __sleepStateCondition_isEnabled__;
            }
            if (length > 1)
            {
                ____result.dsOperator = __dsOperator__;
            }
            if (length > 2)
            {
                ____result.leftSlot = __leftSlot__;
            }
            if (length > 3)
            {
                ____result.rightSlot = __rightSlot__;
            }

            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// Writes PumpjackDataSystemControls as the four shared control fields plus
    /// broadcastCurrentOutputRate at index 4. A four-element array loads here with
    /// broadcastCurrentOutputRate left at the value new() set.
    /// </summary>
    public sealed class PumpjackDataSystemControlsFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::PumpjackDataSystemControls>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::PumpjackDataSystemControls value, global::MessagePack.MessagePackSerializerOptions options)
        {
            var formatterResolver = options.Resolver;
            writer.WriteArrayHeader(5);
            formatterResolver.GetFormatterWithVerify<global::IOBool>().Serialize(ref writer, value.sleepStateCondition_isEnabled, options);
            writer.Write(value.dsOperator);
            writer.Write(value.leftSlot);
            writer.Write(value.rightSlot);
            // The extra flag is another IOBool, so it is written through the same resolver lookup
            // as index 0.
            formatterResolver.GetFormatterWithVerify<global::IOBool>().Serialize(ref writer, value.broadcastCurrentOutputRate, options);
        }

        public global::PumpjackDataSystemControls Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                throw new global::System.InvalidOperationException("typecode is null, struct not supported");
            }

            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            var length = reader.ReadArrayHeader();
            var __sleepStateCondition_isEnabled__ = default(global::IOBool);
            var __dsOperator__ = default(byte);
            var __leftSlot__ = default(int);
            var __rightSlot__ = default(int);
            var __broadcastCurrentOutputRate__ = default(global::IOBool);

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __sleepStateCondition_isEnabled__ = formatterResolver.GetFormatterWithVerify<global::IOBool>().Deserialize(ref reader, options);
                        break;
                    case 1:
                        __dsOperator__ = reader.ReadByte();
                        break;
                    case 2:
                        __leftSlot__ = reader.ReadInt32();
                        break;
                    case 3:
                        __rightSlot__ = reader.ReadInt32();
                        break;
                    case 4:
                        // Besides index 0, index 4 is the only element read through the resolver;
                        // both use the IOBool formatter.
                        __broadcastCurrentOutputRate__ = formatterResolver.GetFormatterWithVerify<global::IOBool>().Deserialize(ref reader, options);
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            var ____result = new global::PumpjackDataSystemControls();
            if (length > 0)
            {
                ____result.sleepStateCondition_isEnabled = __sleepStateCondition_isEnabled__;
            }
            if (length > 1)
            {
                ____result.dsOperator = __dsOperator__;
            }
            if (length > 2)
            {
                ____result.leftSlot = __leftSlot__;
            }
            if (length > 3)
            {
                ____result.rightSlot = __rightSlot__;
            }
            if (length > 4)
            {
                ____result.broadcastCurrentOutputRate = __broadcastCurrentOutputRate__;
            }

            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// Wraps the single byte array rpcBuffer in a one-element array, writing the buffer as one
    /// element through the resolver's byte[] formatter.
    /// </summary>
    public sealed class RunLockstepRPCFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::RunLockstepRPC>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::RunLockstepRPC value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            var formatterResolver = options.Resolver;
            writer.WriteArrayHeader(1);
            formatterResolver.GetFormatterWithVerify<byte[]>().Serialize(ref writer, value.rpcBuffer, options);
        }

        public global::RunLockstepRPC Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            var length = reader.ReadArrayHeader();
            var __rpcBuffer__ = default(byte[]);

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        // The buffer is taken as whatever array the byte[] formatter returns;
                        // nothing here inspects or decodes its contents.
                        __rpcBuffer__ = formatterResolver.GetFormatterWithVerify<byte[]>().Deserialize(ref reader, options);
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            // An empty outer array skips the loop, so the constructor receives a null buffer.
            var ____result = new global::RunLockstepRPC(__rpcBuffer__);

            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// Writes SalesWarehouseConfigEvent as [entityId, characterHash, itemTemplateId]. The entity id
    /// comes first here, while several other events in this file put characterHash first, so each
    /// type's index order has to be kept on its own.
    /// </summary>
    public sealed class SalesWarehouseConfigEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::SalesWarehouseConfigEvent>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::SalesWarehouseConfigEvent value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            writer.WriteArrayHeader(3);
            writer.Write(value.entityId);
            writer.Write(value.characterHash);
            writer.Write(value.itemTemplateId);
        }

        public global::SalesWarehouseConfigEvent Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            var length = reader.ReadArrayHeader();
            var __entityId__ = default(ulong);
            var __characterHash__ = default(ulong);
            var __itemTemplateId__ = default(ulong);

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __entityId__ = reader.ReadUInt64();
                        break;
                    case 1:
                        __characterHash__ = reader.ReadUInt64();
                        break;
                    case 2:
                        __itemTemplateId__ = reader.ReadUInt64();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            // Missing trailing elements reach the constructor as 0; for example, [e] yields
            // characterHash = 0 and itemTemplateId = 0.
            var ____result = new global::SalesWarehouseConfigEvent(__entityId__, __characterHash__, __itemTemplateId__);

            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// Writes ScanLockstepEvent as [scanCenter, scanRadius], with the center going through the
    /// resolver's Vector3Int formatter and the radius written as a signed int.
    /// </summary>
    public sealed class ScanLockstepEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::ScanLockstepEvent>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::ScanLockstepEvent value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            var formatterResolver = options.Resolver;
            writer.WriteArrayHeader(2);
            formatterResolver.GetFormatterWithVerify<global::UnityEngine.Vector3Int>().Serialize(ref writer, value.scanCenter, options);
            writer.Write(value.scanRadius);
        }

        public global::ScanLockstepEvent Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            var length = reader.ReadArrayHeader();
            var __scanCenter__ = default(global::UnityEngine.Vector3Int);
            var __scanRadius__ = default(int);

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __scanCenter__ = formatterResolver.GetFormatterWithVerify<global::UnityEngine.Vector3Int>().Deserialize(ref reader, options);
                        break;
                    case 1:
                        // ReadInt32 fails on stored numbers outside the int range instead of
                        // wrapping them.
                        __scanRadius__ = reader.ReadInt32();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            // This event is built with new ScanLockstepEvent() and then filled field by field, so
            // a one-element array gives a center but leaves scanRadius at the value new() set.
            var ____result = new global::ScanLockstepEvent();
            if (length > 0)
            {
                ____result.scanCenter = __scanCenter__;
            }
            if (length > 1)
            {
                ____result.scanRadius = __scanRadius__;
            }

            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// Writes the scanned-chunk tracker save as [saveDataVersion, scannedChunks], where the chunk
    /// ids are a HashSet&lt;ulong&gt; serialized by the resolver.
    /// </summary>
    public sealed class ScannedChunkTrackingSystem_SaveDataFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::ScannedChunkTrackingSystem.SaveData>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::ScannedChunkTrackingSystem.SaveData value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            var formatterResolver = options.Resolver;
            writer.WriteArrayHeader(2);
            writer.Write(value.saveDataVersion);
            // The set is written in its enumeration order. Order carries no meaning, because the
            // values land in a HashSet again on read.
            formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.HashSet<ulong>>().Serialize(ref writer, value.scannedChunks, options);
        }

        public global::ScannedChunkTrackingSystem.SaveData Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            var length = reader.ReadArrayHeader();
            var __saveDataVersion__ = default(int);
            var __scannedChunks__ = default(global::System.Collections.Generic.HashSet<ulong>);

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __saveDataVersion__ = reader.ReadInt32();
                        break;
                    case 1:
                        __scannedChunks__ = formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.HashSet<ulong>>().Deserialize(ref reader, options);
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            var ____result = new global::ScannedChunkTrackingSystem.SaveData();
            if (length > 0)
            {
                ____result.saveDataVersion = __saveDataVersion__;
            }
            if (length > 1)
            {
                // With only the version present, scannedChunks keeps whatever new SaveData()
                // assigned, which may be null.
                ____result.scannedChunks = __scannedChunks__;
            }

            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// Writes SetAutoResearchEvent as a one-element array holding the boolean newState.
    /// </summary>
    public sealed class SetAutoResearchEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::SetAutoResearchEvent>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::SetAutoResearchEvent value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            writer.WriteArrayHeader(1);
            writer.Write(value.newState);
        }

        public global::SetAutoResearchEvent Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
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

            // An empty array passes false to the constructor, so a truncated event reads as
            // newState = false.
            var ____result = new global::SetAutoResearchEvent(__newState__);

            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// Has the same shape as the auto-research event, a single boolean newState. For the same value
    /// both produce identical bytes, so only the chosen formatter decides which event is built.
    /// </summary>
    public sealed class SetCheapModularBuildingsEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::SetCheapModularBuildingsEvent>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::SetCheapModularBuildingsEvent value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            writer.WriteArrayHeader(1);
            writer.Write(value.newState);
        }

        public global::SetCheapModularBuildingsEvent Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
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

            // As above, a missing element becomes false for newState.
            var ____result = new global::SetCheapModularBuildingsEvent(__newState__);

            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// Writes SetConveyorBalancerConfig as [characterHash, entityId, inputPriority,
    /// outputPriority]: two uint64 ids followed by two signed int priorities.
    /// </summary>
    public sealed class SetConveyorBalancerConfigFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::SetConveyorBalancerConfig>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::SetConveyorBalancerConfig value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            writer.WriteArrayHeader(4);
            writer.Write(value.characterHash);
            writer.Write(value.entityId);
            writer.Write(value.inputPriority);
            writer.Write(value.outputPriority);
        }

        public global::SetConveyorBalancerConfig Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            var length = reader.ReadArrayHeader();
            var __characterHash__ = default(ulong);
            var __entityId__ = default(ulong);
            var __inputPriority__ = default(int);
            var __outputPriority__ = default(int);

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
                    case 2:
                        // Priorities are signed, so negative values round-trip. ReadInt32 fails
                        // only on numbers outside the int range.
                        __inputPriority__ = reader.ReadInt32();
                        break;
                    case 3:
                        __outputPriority__ = reader.ReadInt32();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            // Both priorities come from the data only if the array had four elements; with two
            // elements both reach the constructor as 0.
            var ____result = new global::SetConveyorBalancerConfig(__characterHash__, __entityId__, __inputPriority__, __outputPriority__);

            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// Writes SetDataSystemControlsEvent as [entityId, buildableObjectType, dcsData, botId]. The
    /// controls travel as a byte array rather than through one of the typed control formatters in
    /// this file.
    /// </summary>
    public sealed class SetDataSystemControlsEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::SetDataSystemControlsEvent>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::SetDataSystemControlsEvent value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            var formatterResolver = options.Resolver;
            writer.WriteArrayHeader(4);
            writer.Write(value.entityId);
            writer.Write(value.buildableObjectType);
            // dcsData sits between the integer fields, so botId is at index 3 and is read only
            // after the whole byte array has been consumed.
            formatterResolver.GetFormatterWithVerify<byte[]>().Serialize(ref writer, value.dcsData, options);
            writer.Write(value.botId);
        }

        public global::SetDataSystemControlsEvent Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            var length = reader.ReadArrayHeader();
            var __entityId__ = default(ulong);
            var __buildableObjectType__ = default(int);
            var __dcsData__ = default(byte[]);
            var __botId__ = default(ulong);

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __entityId__ = reader.ReadUInt64();
                        break;
                    case 1:
                        // buildableObjectType is stored as a plain int, so whatever value it
                        // selects is passed through unchecked.
                        __buildableObjectType__ = reader.ReadInt32();
                        break;
                    case 2:
                        __dcsData__ = formatterResolver.GetFormatterWithVerify<byte[]>().Deserialize(ref reader, options);
                        break;
                    case 3:
                        __botId__ = reader.ReadUInt64();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            // A three-element array leaves botId at 0 when the constructor runs.
            var ____result = new global::SetDataSystemControlsEvent(__entityId__, __buildableObjectType__, __dcsData__, __botId__);

            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// Writes SetFilterEvent as [characterHash, entityId, type, templateId, filterIdx], mixing
    /// uint64 ids with an int type and a uint index.
    /// </summary>
    public sealed class SetFilterEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::SetFilterEvent>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::SetFilterEvent value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            writer.WriteArrayHeader(5);
            writer.Write(value.characterHash);
            writer.Write(value.entityId);
            writer.Write(value.type);
            writer.Write(value.templateId);
            writer.Write(value.filterIdx);
        }

        public global::SetFilterEvent Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            var length = reader.ReadArrayHeader();
            var __characterHash__ = default(ulong);
            var __entityId__ = default(ulong);
            var __type__ = default(int);
            var __templateId__ = default(ulong);
            var __filterIdx__ = default(uint);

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
                    case 2:
                        __type__ = reader.ReadInt32();
                        break;
                    case 3:
                        __templateId__ = reader.ReadUInt64();
                        break;
                    case 4:
                        // filterIdx is unsigned; ReadUInt32 fails on negative or over-large stored
                        // numbers instead of wrapping them.
                        __filterIdx__ = reader.ReadUInt32();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            // The constructor receives all five values in wire order, with zeros for any index
            // past the end of the array.
            var ____result = new global::SetFilterEvent(__characterHash__, __entityId__, __type__, __templateId__, __filterIdx__);

            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// Writes SetLiquidCellEvent in the order of its Key attributes: x, y and z as ints, then
    /// contents and amount as bytes. Key(0) to Key(4) on the event class and the indices here must
    /// change together.
    /// </summary>
    public sealed class SetLiquidCellEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::SetLiquidCellEvent>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::SetLiquidCellEvent value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            writer.WriteArrayHeader(5);
            writer.Write(value.x);
            writer.Write(value.y);
            writer.Write(value.z);
            writer.Write(value.contents);
            writer.Write(value.amount);
        }

        public global::SetLiquidCellEvent Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            var length = reader.ReadArrayHeader();
            var __x__ = default(int);
            var __y__ = default(int);
            var __z__ = default(int);
            var __contents__ = default(byte);
            var __amount__ = default(byte);

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __x__ = reader.ReadInt32();
                        break;
                    case 1:
                        __y__ = reader.ReadInt32();
                        break;
                    case 2:
                        __z__ = reader.ReadInt32();
                        break;
                    case 3:
                        // contents and amount are read with ReadByte, so values above 255 fail the
                        // read instead of being truncated.
                        __contents__ = reader.ReadByte();
                        break;
                    case 4:
                        __amount__ = reader.ReadByte();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            // This only rebuilds the event; the liquid grid changes later, when processEvent
            // passes these five values to LiquidSystem.setLiquidCell.
            var ____result = new global::SetLiquidCellEvent(__x__, __y__, __z__, __contents__, __amount__);

            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// Writes the construction start-or-finish event as [entityId, characterHash].
    /// </summary>
    public sealed class SuperBuildingStartOrFinishConstructionEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::SuperBuildingStartOrFinishConstructionEvent>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::SuperBuildingStartOrFinishConstructionEvent value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            writer.WriteArrayHeader(2);
            writer.Write(value.entityId);
            writer.Write(value.characterHash);
        }

        public global::SuperBuildingStartOrFinishConstructionEvent Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            var length = reader.ReadArrayHeader();
            var __entityId__ = default(ulong);
            var __characterHash__ = default(ulong);

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __entityId__ = reader.ReadUInt64();
                        break;
                    case 1:
                        __characterHash__ = reader.ReadUInt64();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            // A one-element array gives the constructor the entity id with characterHash = 0.
            var ____result = new global::SuperBuildingStartOrFinishConstructionEvent(__entityId__, __characterHash__);

            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// Has the same shape as the scanned-chunk save, a version int followed by a
    /// HashSet&lt;ulong&gt;, here holding template ids.
    /// </summary>
    public sealed class TintableObjectPatchingSystem_SaveDataFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::TintableObjectPatchingSystem.SaveData>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::TintableObjectPatchingSystem.SaveData value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            var formatterResolver = options.Resolver;
            writer.WriteArrayHeader(2);
            writer.Write(value.saveDataVersion);
            formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.HashSet<ulong>>().Serialize(ref writer, value.tintableTemplateIds, options);
        }

        public global::TintableObjectPatchingSystem.SaveData Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            var length = reader.ReadArrayHeader();
            var __saveDataVersion__ = default(int);
            var __tintableTemplateIds__ = default(global::System.Collections.Generic.HashSet<ulong>);

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __saveDataVersion__ = reader.ReadInt32();
                        break;
                    case 1:
                        __tintableTemplateIds__ = formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.HashSet<ulong>>().Deserialize(ref reader, options);
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            var ____result = new global::TintableObjectPatchingSystem.SaveData();
            // As with the other version-plus-set saves, fields are set only for indices present,
            // so an empty array returns new SaveData() untouched.
            if (length > 0)
            {
                ____result.saveDataVersion = __saveDataVersion__;
            }
            if (length > 1)
            {
                ____result.tintableTemplateIds = __tintableTemplateIds__;
            }

            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// Writes ToggleBuildableEntity as [characterHash, entityId], the reverse order of the
    /// construction event's pair. Both are two uint64 values, so reading one with the other's
    /// formatter would swap the ids without any error.
    /// </summary>
    public sealed class ToggleBuildableEntityFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::ToggleBuildableEntity>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::ToggleBuildableEntity value, global::MessagePack.MessagePackSerializerOptions options)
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

        public global::ToggleBuildableEntity Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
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

            // Missing ids reach the constructor as 0.
            var ____result = new global::ToggleBuildableEntity(__characterHash__, __entityId__);

            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// Writes ToggleDataSourceEvent as [entityId, newState], a uint64 id followed by a boolean.
    /// </summary>
    public sealed class ToggleDataSourceEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::ToggleDataSourceEvent>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::ToggleDataSourceEvent value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            writer.WriteArrayHeader(2);
            writer.Write(value.entityId);
            writer.Write(value.newState);
        }

        public global::ToggleDataSourceEvent Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            var length = reader.ReadArrayHeader();
            var __entityId__ = default(ulong);
            var __newState__ = default(bool);

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __entityId__ = reader.ReadUInt64();
                        break;
                    case 1:
                        // A non-boolean at index 1 makes ReadBoolean fail.
                        __newState__ = reader.ReadBoolean();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            var ____result = new global::ToggleDataSourceEvent(__entityId__, __newState__);

            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// Writes SetTrainDesiredSpeed as [vehicleEntityId, desiredSpeedInSlotsPerTick,
    /// controlsAreFacingTowardsFrontOfVehicle]. The speed is a signed 64-bit value, so negative
    /// speeds round-trip unchanged.
    /// </summary>
    public sealed class TrainSystem_SetTrainDesiredSpeedFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::TrainSystem.SetTrainDesiredSpeed>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::TrainSystem.SetTrainDesiredSpeed value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            writer.WriteArrayHeader(3);
            writer.Write(value.vehicleEntityId);
            writer.Write(value.desiredSpeedInSlotsPerTick);
            writer.Write(value.controlsAreFacingTowardsFrontOfVehicle);
        }

        public global::TrainSystem.SetTrainDesiredSpeed Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            var length = reader.ReadArrayHeader();
            var __vehicleEntityId__ = default(ulong);
            var __desiredSpeedInSlotsPerTick__ = default(long);
            var __controlsAreFacingTowardsFrontOfVehicle__ = default(bool);

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __vehicleEntityId__ = reader.ReadUInt64();
                        break;
                    case 1:
                        // The writer stores the speed in the smallest integer form that fits, and
                        // ReadInt64 accepts any MessagePack integer that fits in a long, so a
                        // small speed still reads back as the same number.
                        __desiredSpeedInSlotsPerTick__ = reader.ReadInt64();
                        break;
                    case 2:
                        __controlsAreFacingTowardsFrontOfVehicle__ = reader.ReadBoolean();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            // If the array ends early, the speed arrives as 0 and the facing flag as false.
            var ____result = new global::TrainSystem.SetTrainDesiredSpeed(__vehicleEntityId__, __desiredSpeedInSlotsPerTick__, __controlsAreFacingTowardsFrontOfVehicle__);

            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// Writes TransformerDataSystemControls as eight elements: the four shared control fields, then
    /// two IOBool broadcast flags and two int output slots, with hvg before lvg in both pairs.
    /// </summary>
    public sealed class TransformerDataSystemControlsFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::TransformerDataSystemControls>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::TransformerDataSystemControls value, global::MessagePack.MessagePackSerializerOptions options)
        {
            var formatterResolver = options.Resolver;
            // Eight writes follow this header. Adding a control field means raising this count and
            // adding the matching case and length check in Deserialize.
            writer.WriteArrayHeader(8);
            formatterResolver.GetFormatterWithVerify<global::IOBool>().Serialize(ref writer, value.sleepStateCondition_isEnabled, options);
            writer.Write(value.dsOperator);
            writer.Write(value.leftSlot);
            writer.Write(value.rightSlot);
            formatterResolver.GetFormatterWithVerify<global::IOBool>().Serialize(ref writer, value.hvgStatisfactionBroadcastEnabled, options);
            formatterResolver.GetFormatterWithVerify<global::IOBool>().Serialize(ref writer, value.lvgStatisfactionBroadcastEnabled, options);
            writer.Write(value.outputSlot_hvg);
            writer.Write(value.outputSlot_lvg);
        }

        public global::TransformerDataSystemControls Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                throw new global::System.InvalidOperationException("typecode is null, struct not supported");
            }

            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            var length = reader.ReadArrayHeader();
            var __sleepStateCondition_isEnabled__ = default(global::IOBool);
            var __dsOperator__ = default(byte);
            var __leftSlot__ = default(int);
            var __rightSlot__ = default(int);
            var __hvgStatisfactionBroadcastEnabled__ = default(global::IOBool);
            var __lvgStatisfactionBroadcastEnabled__ = default(global::IOBool);
            var __outputSlot_hvg__ = default(int);
            var __outputSlot_lvg__ = default(int);

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __sleepStateCondition_isEnabled__ = formatterResolver.GetFormatterWithVerify<global::IOBool>().Deserialize(ref reader, options);
                        break;
                    case 1:
                        __dsOperator__ = reader.ReadByte();
                        break;
                    case 2:
                        __leftSlot__ = reader.ReadInt32();
                        break;
                    case 3:
                        __rightSlot__ = reader.ReadInt32();
                        break;
                    case 4:
                        __hvgStatisfactionBroadcastEnabled__ = formatterResolver.GetFormatterWithVerify<global::IOBool>().Deserialize(ref reader, options);
                        break;
                    case 5:
                        __lvgStatisfactionBroadcastEnabled__ = formatterResolver.GetFormatterWithVerify<global::IOBool>().Deserialize(ref reader, options);
                        break;
                    case 6:
                        __outputSlot_hvg__ = reader.ReadInt32();
                        break;
                    case 7:
                        __outputSlot_lvg__ = reader.ReadInt32();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            var ____result = new global::TransformerDataSystemControls();
            // Example: a six-element array sets indices 0 to 5, so both broadcast flags are read,
            // while outputSlot_hvg and outputSlot_lvg keep the values from new
            // TransformerDataSystemControls().
            if (length > 0)
            {
                ____result.sleepStateCondition_isEnabled = __sleepStateCondition_isEnabled__;
            }
            if (length > 1)
            {
                ____result.dsOperator = __dsOperator__;
            }
            if (length > 2)
            {
                ____result.leftSlot = __leftSlot__;
            }
            if (length > 3)
            {
                ____result.rightSlot = __rightSlot__;
            }
            if (length > 4)
            {
                ____result.hvgStatisfactionBroadcastEnabled = __hvgStatisfactionBroadcastEnabled__;
            }
            if (length > 5)
            {
                ____result.lvgStatisfactionBroadcastEnabled = __lvgStatisfactionBroadcastEnabled__;
            }
            if (length > 6)
            {
                ____result.outputSlot_hvg = __outputSlot_hvg__;
            }
            if (length > 7)
            {
                ____result.outputSlot_lvg = __outputSlot_lvg__;
            }

            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// Writes TransformerDismissShortCircuitEvent as a one-element array holding only the
    /// transformer's uint64 entity id.
    /// </summary>
    public sealed class TransformerDismissShortCircuitEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::TransformerDismissShortCircuitEvent>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::TransformerDismissShortCircuitEvent value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            writer.WriteArrayHeader(1);
            writer.Write(value.transformerEntityId);
        }

        public global::TransformerDismissShortCircuitEvent Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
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

            // An empty array passes entity id 0 to the constructor.
            var ____result = new global::TransformerDismissShortCircuitEvent(__transformerEntityId__);

            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// Writes UpgradeEntityEvent as [characterHash, itemTemplateId, itemMode, targetEntityId,
    /// additionalData]. itemMode is a signed int and additionalData a signed long, which this
    /// formatter does not interpret.
    /// </summary>
    public sealed class UpgradeEntityEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::UpgradeEntityEvent>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::UpgradeEntityEvent value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            writer.WriteArrayHeader(5);
            writer.Write(value.characterHash);
            writer.Write(value.itemTemplateId);
            writer.Write(value.itemMode);
            writer.Write(value.targetEntityId);
            writer.Write(value.additionalData);
        }

        public global::UpgradeEntityEvent Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            var length = reader.ReadArrayHeader();
            var __characterHash__ = default(ulong);
            var __itemTemplateId__ = default(ulong);
            var __itemMode__ = default(int);
            var __targetEntityId__ = default(ulong);
            var __additionalData__ = default(long);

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
                        __targetEntityId__ = reader.ReadUInt64();
                        break;
                    case 4:
                        // additionalData is read as a signed long, so negative values stored by
                        // the writer come back intact.
                        __additionalData__ = reader.ReadInt64();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            var ____result = new global::UpgradeEntityEvent(__characterHash__, __itemTemplateId__, __itemMode__, __targetEntityId__, __additionalData__);

            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// Writes v3 as three single-precision floats x, y, z. It is treated as a struct: no nil is
    /// written, and nil is rejected on read.
    /// </summary>
    public sealed class v3Formatter : global::MessagePack.Formatters.IMessagePackFormatter<global::v3>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::v3 value, global::MessagePack.MessagePackSerializerOptions options)
        {
            writer.WriteArrayHeader(3);
            writer.Write(value.x);
            writer.Write(value.y);
            writer.Write(value.z);
        }

        public global::v3 Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                throw new global::System.InvalidOperationException("typecode is null, struct not supported");
            }

            options.Security.DepthStep(ref reader);
            var length = reader.ReadArrayHeader();
            var __x__ = default(float);
            var __y__ = default(float);
            var __z__ = default(float);

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        // The same float reader is used for each component; the first three
                        // positions map to x, y and z in that order.
                        __x__ = reader.ReadSingle();
                        break;
                    case 1:
                        __y__ = reader.ReadSingle();
                        break;
                    case 2:
                        __z__ = reader.ReadSingle();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            // Components missing from a short array reach the constructor as 0, so [1.5] reads as
            // (1.5, 0, 0).
            var ____result = new global::v3(__x__, __y__, __z__);

            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// Writes v3_fpm as three signed 64-bit components, handled like the event classes: null is
    /// written as nil and nil reads back as null.
    /// </summary>
    public sealed class v3_fpmFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::v3_fpm>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::v3_fpm value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            writer.WriteArrayHeader(3);
            writer.Write(value.x);
            writer.Write(value.y);
            writer.Write(value.z);
        }

        public global::v3_fpm Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            var length = reader.ReadArrayHeader();
            var __x__ = default(long);
            var __y__ = default(long);
            var __z__ = default(long);

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __x__ = reader.ReadInt64();
                        break;
                    case 1:
                        __y__ = reader.ReadInt64();
                        break;
                    case 2:
                        __z__ = reader.ReadInt64();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            // A short array gives 0 for each missing component, as with the float vector.
            var ____result = new global::v3_fpm(__x__, __y__, __z__);

            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// Writes v3i as three int components, the same positions as v3 but with integer reads, so v3
    /// data does not load here: ReadInt32 fails on float elements.
    /// </summary>
    public sealed class v3iFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::v3i>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::v3i value, global::MessagePack.MessagePackSerializerOptions options)
        {
            writer.WriteArrayHeader(3);
            writer.Write(value.x);
            writer.Write(value.y);
            writer.Write(value.z);
        }

        public global::v3i Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                throw new global::System.InvalidOperationException("typecode is null, struct not supported");
            }

            options.Security.DepthStep(ref reader);
            var length = reader.ReadArrayHeader();
            var __x__ = default(int);
            var __y__ = default(int);
            var __z__ = default(int);

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __x__ = reader.ReadInt32();
                        break;
                    case 1:
                        __y__ = reader.ReadInt32();
                        break;
                    case 2:
                        __z__ = reader.ReadInt32();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            var ____result = new global::v3i(__x__, __y__, __z__);

            reader.Depth--;
            return ____result;
        }
    }
}

namespace MessagePack.Formatters.C3 {
    using System;
    using System.Buffers;

    using MessagePack;

    /// <summary>
    /// Writes RENMETIX.HashId as a one-element array around its uint64 hash, so every HashId costs
    /// an array header on top of the number.
    /// </summary>
    public sealed class HashIdFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::RENMETIX.HashId>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::RENMETIX.HashId value, global::MessagePack.MessagePackSerializerOptions options)
        {
            writer.WriteArrayHeader(1);
            writer.Write(value.hash);
        }

        public global::RENMETIX.HashId Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                throw new global::System.InvalidOperationException("typecode is null, struct not supported");
            }

            options.Security.DepthStep(ref reader);
            var length = reader.ReadArrayHeader();
            var __hash__ = default(ulong);

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __hash__ = reader.ReadUInt64();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            var ____result = new global::RENMETIX.HashId();
            // A zero-length array yields new HashId() with hash left as that constructor set it,
            // and nil throws, so a missing id never comes back as null.
            if (length > 0)
            {
                ____result.hash = __hash__;
            }

            reader.Depth--;
            return ____result;
        }
    }
}
