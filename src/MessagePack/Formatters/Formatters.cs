/*
 * Converts a group of save-data, event and control records to and from MessagePack arrays, with
 * one formatter class per record type. Each Serialize writes an array header giving the field
 * count, then writes every field at a fixed position. Primitive fields use direct writer calls,
 * and other fields are passed to formatters fetched from options.Resolver. Each Deserialize reads
 * nil or an array header and raises the reader's depth guard, then reads elements by index so
 * missing trailing elements keep defaults and extra ones are skipped, and lowers the depth before
 * returning. Reference-type records round-trip null as nil, while records with no null branch on
 * write reject nil on read.
 */
#pragma warning disable 168, 219, 414

namespace MessagePack.Formatters
{
    /// <summary>
    /// Writes LiquidChunkSaveData as a five-element array and reads it back into a new instance.
    /// The two byte arrays are stored as MessagePack binary values, and the two int sizes beside
    /// them are stored exactly as given; nothing here checks them against the lengths of the
    /// arrays.
    /// </summary>
    public sealed class LiquidChunkSaveDataFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::LiquidChunkSaveData>
    {

        /// <summary>
        /// A null record becomes a single nil, which Deserialize turns back into null. Otherwise
        /// the order written here (chunkId, contents bytes, amounts bytes, contents size, amounts
        /// size) must match the case indices in Deserialize, because position, not name, identifies
        /// each field in the stored data.
        /// </summary>
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::LiquidChunkSaveData value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            // The count of 5 must equal the number of Write calls that follow; if the two
            // disagreed, every later value in the surrounding stream would be read at the wrong
            // position.
            writer.WriteArrayHeader(5);
            writer.Write(value.chunkId);
            // Writing a byte array emits one bin value, and a null array is written as nil, which
            // the reader maps back to null.
            writer.Write(value.cellContentsArray);
            writer.Write(value.cellAmountsArray);
            writer.Write(value.cellContentsCompressedSize);
            writer.Write(value.cellAmountsCompressedSize);
        }

        /// <summary>
        /// Reads into locals first and builds the object only after the loop. As a result, a
        /// shorter array leaves the unread fields at their type defaults (0 or null), replacing any
        /// initializer values LiquidChunkSaveData might set.
        /// </summary>
        public global::LiquidChunkSaveData Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            // TryReadNil consumes the token only when it is nil, so for a real record the reader
            // is still positioned at the array header.
            if (reader.TryReadNil())
            {
                return null;
            }

            // DepthStep raises reader.Depth and throws once it passes the limit held in
            // options.Security. The normal return path must reach the matching reader.Depth--
            // below, or later sibling values would be checked against an inflated depth.
            options.Security.DepthStep(ref reader);
            // length is the element count actually stored, which may be smaller or larger than the
            // five elements Serialize writes.
            var length = reader.ReadArrayHeader();
            var __chunkId__ = default(ulong);
            var __cellContentsArray__ = default(byte[]);
            var __cellAmountsArray__ = default(byte[]);
            var __cellContentsCompressedSize__ = default(int);
            var __cellAmountsCompressedSize__ = default(int);

            // Looping to the stored length and switching on position tolerates both shorter and
            // longer arrays. For example, with length 3 only chunkId and the two byte arrays are
            // read, and both sizes stay 0. With length 7, elements 5 and 6 reach the default
            // branch and are skipped.
            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __chunkId__ = reader.ReadUInt64();
                        break;
                    // ReadBytes yields a byte sequence that is null for a nil element; the helper
                    // turns it into a byte array, or into null when the element was nil.
                    case 1:
                        { var tmp = reader.ReadBytes(); __cellContentsArray__ = MessagePack.Internal.CodeGenHelpers.GetArrayFromNullableSequence(tmp); }
                        break;
                    case 2:
                        { var tmp = reader.ReadBytes(); __cellAmountsArray__ = MessagePack.Internal.CodeGenHelpers.GetArrayFromNullableSequence(tmp); }
                        break;
                    case 3:
                        __cellContentsCompressedSize__ = reader.ReadInt32();
                        break;
                    case 4:
                        __cellAmountsCompressedSize__ = reader.ReadInt32();
                        break;
                    // Skip consumes one whole element, including any nested array or map inside
                    // it, so an unknown position does not leave the reader in the middle of a
                    // value.
                    default:
                        reader.Skip();
                        break;
                }
            }

            // The locals are copied in unconditionally, so every field of the new object reflects
            // the stored data or its type default.
            var ____result = new global::LiquidChunkSaveData();
            ____result.chunkId = __chunkId__;
            ____result.cellContentsArray = __cellContentsArray__;
            ____result.cellAmountsArray = __cellAmountsArray__;
            ____result.cellContentsCompressedSize = __cellContentsCompressedSize__;
            ____result.cellAmountsCompressedSize = __cellAmountsCompressedSize__;
            // Undoes the DepthStep above once this record has been read completely.
            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// Handles LiquidFloodFillEvent as three int coordinates followed by two bytes, and rebuilds
    /// the event through its five-argument constructor instead of setting fields.
    /// </summary>
    public sealed class LiquidFloodFillEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::LiquidFloodFillEvent>
    {

        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::LiquidFloodFillEvent value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            // Ints are written in the smallest MessagePack integer encoding that fits. A
            // coordinate of 5 takes one byte, while -40000 takes five. ReadInt32 accepts any
            // integer encoding whose value fits in an int.
            writer.WriteArrayHeader(5);
            writer.Write(value.x);
            writer.Write(value.y);
            writer.Write(value.z);
            // contents and amount are bytes, so each is written as an integer of at most two bytes
            // on the wire.
            writer.Write(value.contents);
            writer.Write(value.amount);
        }

        public global::LiquidFloodFillEvent Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            // Every constructor argument starts at zero, so positions absent from the data still
            // produce a valid constructor call.
            var length = reader.ReadArrayHeader();
            var __x__ = default(int);
            var __y__ = default(int);
            var __z__ = default(int);
            var __contents__ = default(byte);
            var __amount__ = default(byte);

            // With a stored length of 3, the event is built from the three read coordinates with
            // contents 0 and amount 0.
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
                        // ReadByte reads any MessagePack integer but throws OverflowException when
                        // the stored value lies outside 0 to 255.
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

            // The arguments follow the array positions. Because x, y and z share one type,
            // swapping two of them here or in Serialize would compile and silently transpose
            // coordinates.
            var ____result = new global::LiquidFloodFillEvent(__x__, __y__, __z__, __contents__, __amount__);
            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// Writes LiquidSystemSaveData as a version int, a map from ulong to chunk records and an
    /// ActiveRegion array, delegating the map and the array to resolver-supplied formatters.
    /// </summary>
    public sealed class LiquidSystemSaveDataFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::LiquidSystemSaveData>
    {

        /// <summary>
        /// Each chunk value in the map is written by whatever formatter the resolver returns for
        /// LiquidChunkSaveData. GetFormatterWithVerify throws if the resolver has no formatter for
        /// a requested type.
        /// </summary>
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::LiquidSystemSaveData value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            var formatterResolver = options.Resolver;
            // saveDataVersion is written as a plain int in position 0. Deserialize reads every
            // later position the same way whatever its value, so no branching on the version
            // happens in this class.
            writer.WriteArrayHeader(3);
            writer.Write(value.saveDataVersion);
            // A null chunks map or null activeRegions array is left to the nested formatters,
            // which write it as nil.
            formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.Dictionary<ulong, global::LiquidChunkSaveData>>().Serialize(ref writer, value.chunks, options);
            formatterResolver.GetFormatterWithVerify<global::ActiveRegion[]>().Serialize(ref writer, value.activeRegions, options);
        }

        /// <summary>
        /// Unlike the chunk formatter, this one creates the result before the loop and assigns
        /// fields in place. Any field absent from a shorter array therefore keeps what the
        /// parameterless constructor gave it instead of being reset to default.
        /// </summary>
        public global::LiquidSystemSaveData Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            var length = reader.ReadArrayHeader();
            // Creating the instance before reading means a failure partway through leaves no
            // partly filled object visible, because the exception leaves this method before the
            // return.
            var ____result = new global::LiquidSystemSaveData();

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        ____result.saveDataVersion = reader.ReadInt32();
                        break;
                    case 1:
                        // The nested formatters run inside this record's depth step. With the
                        // chunk formatter shown above, each chunk is checked at least one level
                        // deeper than this record.
                        ____result.chunks = formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.Dictionary<ulong, global::LiquidChunkSaveData>>().Deserialize(ref reader, options);
                        break;
                    case 2:
                        ____result.activeRegions = formatterResolver.GetFormatterWithVerify<global::ActiveRegion[]>().Deserialize(ref reader, options);
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            // Restores the depth only after both nested collections have been read and have
            // restored their own steps.
            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// Round-trips LoaderDataSystemControls in six positions. Serialize never null-checks the
    /// record, and Deserialize refuses nil. Its three IOBool fields go through the resolver, and
    /// the byte and two ints use direct reads and writes.
    /// </summary>
    public sealed class LoaderDataSystemControlsFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::LoaderDataSystemControls>
    {

        /// <summary>
        /// There is no null branch, so the record is always written as a full array. IOBool has no
        /// direct writer overload and is handed to the resolver's formatter for that type.
        /// </summary>
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::LoaderDataSystemControls value, global::MessagePack.MessagePackSerializerOptions options)
        {
            var formatterResolver = options.Resolver;
            // The order is isEnabled, dsOperator, leftSlot, rightSlot, then itemMovePulseEnabled
            // and filterOverrideEnabled; the Deserialize cases 0 to 5 follow the same order.
            writer.WriteArrayHeader(6);
            formatterResolver.GetFormatterWithVerify<global::IOBool>().Serialize(ref writer, value.sleepStateCondition_isEnabled, options);
            writer.Write(value.dsOperator);
            writer.Write(value.leftSlot);
            writer.Write(value.rightSlot);
            formatterResolver.GetFormatterWithVerify<global::IOBool>().Serialize(ref writer, value.itemMovePulseEnabled, options);
            formatterResolver.GetFormatterWithVerify<global::IOBool>().Serialize(ref writer, value.filterOverrideEnabled, options);
        }

        public global::LoaderDataSystemControls Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            // A nil where this record is expected has no value to return, so it throws
            // InvalidOperationException.
            if (reader.TryReadNil()) { throw new System.InvalidOperationException("typecode is null, struct not supported"); }

            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            // The locals hold defaults until their position is read, which lets older or shorter
            // arrays still produce a complete record.
            var length = reader.ReadArrayHeader();
            var __sleepStateCondition_isEnabled__ = default(global::IOBool);
            var __dsOperator__ = default(byte);
            var __leftSlot__ = default(int);
            var __rightSlot__ = default(int);
            var __itemMovePulseEnabled__ = default(global::IOBool);
            var __filterOverrideEnabled__ = default(global::IOBool);

            // A stored array of length 4 leaves itemMovePulseEnabled and filterOverrideEnabled at
            // default(IOBool), because both are copied from their untouched locals after the loop.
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
                        __itemMovePulseEnabled__ = formatterResolver.GetFormatterWithVerify<global::IOBool>().Deserialize(ref reader, options);
                        break;
                    case 5:
                        __filterOverrideEnabled__ = formatterResolver.GetFormatterWithVerify<global::IOBool>().Deserialize(ref reader, options);
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            // The record is assembled from locals after the loop, so every field is overwritten
            // whether or not its position was present.
            var ____result = new global::LoaderDataSystemControls();
            ____result.sleepStateCondition_isEnabled = __sleepStateCondition_isEnabled__;
            ____result.dsOperator = __dsOperator__;
            ____result.leftSlot = __leftSlot__;
            ____result.rightSlot = __rightSlot__;
            ____result.itemMovePulseEnabled = __itemMovePulseEnabled__;
            ____result.filterOverrideEnabled = __filterOverrideEnabled__;
            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// Has the same first four positions as the loader controls, but with the sleepStateCondition_
    /// prefix on every name and no further flags: one IOBool, a byte and two ints, four elements in
    /// all.
    /// </summary>
    public sealed class LvgGeneratorDataSystemControlsFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::LvgGeneratorDataSystemControls>
    {

        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::LvgGeneratorDataSystemControls value, global::MessagePack.MessagePackSerializerOptions options)
        {
            var formatterResolver = options.Resolver;
            // The count 4 must match the four writes below and the four cases read back in
            // Deserialize.
            writer.WriteArrayHeader(4);
            formatterResolver.GetFormatterWithVerify<global::IOBool>().Serialize(ref writer, value.sleepStateCondition_isEnabled, options);
            writer.Write(value.sleepStateCondition_dsOperator);
            writer.Write(value.sleepStateCondition_leftSlot);
            writer.Write(value.sleepStateCondition_rightSlot);
        }

        public global::LvgGeneratorDataSystemControls Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            // Nil is rejected with InvalidOperationException, as for the other records that have
            // no null branch in Serialize.
            if (reader.TryReadNil()) { throw new System.InvalidOperationException("typecode is null, struct not supported"); }

            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            var length = reader.ReadArrayHeader();
            var __sleepStateCondition_isEnabled__ = default(global::IOBool);
            var __sleepStateCondition_dsOperator__ = default(byte);
            var __sleepStateCondition_leftSlot__ = default(int);
            var __sleepStateCondition_rightSlot__ = default(int);

            // Values are taken purely by position. An array with six elements has its positions 4
            // and 5 skipped, and the first four are read as the fields below whatever their names
            // were when written.
            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __sleepStateCondition_isEnabled__ = formatterResolver.GetFormatterWithVerify<global::IOBool>().Deserialize(ref reader, options);
                        break;
                    case 1:
                        __sleepStateCondition_dsOperator__ = reader.ReadByte();
                        break;
                    case 2:
                        __sleepStateCondition_leftSlot__ = reader.ReadInt32();
                        break;
                    case 3:
                        __sleepStateCondition_rightSlot__ = reader.ReadInt32();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            // Built after the loop, so missing positions end up as defaults, for example rightSlot
            // 0 when only three elements are stored.
            var ____result = new global::LvgGeneratorDataSystemControls();
            ____result.sleepStateCondition_isEnabled = __sleepStateCondition_isEnabled__;
            ____result.sleepStateCondition_dsOperator = __sleepStateCondition_dsOperator__;
            ____result.sleepStateCondition_leftSlot = __sleepStateCondition_leftSlot__;
            ____result.sleepStateCondition_rightSlot = __sleepStateCondition_rightSlot__;
            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// Saves MapLayerSystem.SaveData as a version int and a two-level dictionary, where the outer
    /// keys are ulong and each inner map goes from HashId to bool.
    /// </summary>
    public sealed class MapLayerSystem_SaveDataFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::MapLayerSystem.SaveData>
    {

        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::MapLayerSystem.SaveData value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            var formatterResolver = options.Resolver;
            writer.WriteArrayHeader(2);
            writer.Write(value.saveDataVersion);
            // The whole nested dictionary type is looked up as one formatter. Writing its contents
            // also needs formatters for the ulong keys, the HashId keys and the bool values, and a
            // missing one throws when it is first requested.
            formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.Dictionary<ulong, global::System.Collections.Generic.Dictionary<global::RENMETIX.HashId, bool>>>().Serialize(ref writer, value.savedLayerStatesPerCharacter, options);
        }

        public global::MapLayerSystem.SaveData Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            var length = reader.ReadArrayHeader();
            // The result is created before the loop, so data holding only the version element
            // keeps whatever savedLayerStatesPerCharacter the constructor set.
            var ____result = new global::MapLayerSystem.SaveData();

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        ____result.saveDataVersion = reader.ReadInt32();
                        break;
                    case 1:
                        // A nil map in the data comes back as null here and overwrites the
                        // constructor's value; an empty map comes back as an empty dictionary.
                        ____result.savedLayerStatesPerCharacter = formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.Dictionary<ulong, global::System.Collections.Generic.Dictionary<global::RENMETIX.HashId, bool>>>().Deserialize(ref reader, options);
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// Handles MBMFData_BuildingNode, whose attachmentPoints field is an array of the same type.
    /// Both reading and writing therefore recurse through the resolver for every child node.
    /// </summary>
    public sealed class MBMFData_BuildingNodeFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::MBMFData_BuildingNode>
    {

        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::MBMFData_BuildingNode value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            var formatterResolver = options.Resolver;
            // The order is botId, attachmentPoints, id, so id is stored after the possibly large
            // array of child nodes.
            writer.WriteArrayHeader(3);
            writer.Write(value.botId);
            // A null attachmentPoints array is written as nil by the array formatter, and the
            // reader gets back null for it.
            formatterResolver.GetFormatterWithVerify<global::MBMFData_BuildingNode[]>().Serialize(ref writer, value.attachmentPoints, options);
            writer.Write(value.id);
        }

        public global::MBMFData_BuildingNode Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            // Each nested node steps the depth again. A chain of attachments N nodes deep
            // therefore uses at least N depth levels, and a chain deeper than the security limit
            // throws rather than recursing without bound.
            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            var length = reader.ReadArrayHeader();
            var __botId__ = default(ulong);
            var __attachmentPoints__ = default(global::MBMFData_BuildingNode[]);
            var __id__ = default(uint);

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __botId__ = reader.ReadUInt64();
                        break;
                    case 1:
                        // Reading the child array recurses into node deserialization before this
                        // node's own id, which follows it, is read.
                        __attachmentPoints__ = formatterResolver.GetFormatterWithVerify<global::MBMFData_BuildingNode[]>().Deserialize(ref reader, options);
                        break;
                    case 2:
                        __id__ = reader.ReadUInt32();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            // Built through its three-argument constructor only after all children are read, so a
            // tree is completed bottom-up from its leaves.
            var ____result = new global::MBMFData_BuildingNode(__botId__, __attachmentPoints__, __id__);
            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// Stores MersenneTwister.MersenneSave as two elements: the long array MT and the long index.
    /// </summary>
    public sealed class MersenneTwister_MersenneSaveFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::MersenneTwister.MersenneSave>
    {

        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::MersenneTwister.MersenneSave value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            var formatterResolver = options.Resolver;
            writer.WriteArrayHeader(2);
            // MT goes through the resolver's long[] formatter, which writes nil for a null array;
            // index is written directly as an integer.
            formatterResolver.GetFormatterWithVerify<long[]>().Serialize(ref writer, value.MT, options);
            writer.Write(value.index);
        }

        public global::MersenneTwister.MersenneSave Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            var length = reader.ReadArrayHeader();
            // Fields are set on an instance made before the loop, so a one-element array leaves
            // index at the constructor's value.
            var ____result = new global::MersenneTwister.MersenneSave();

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        ____result.MT = formatterResolver.GetFormatterWithVerify<long[]>().Deserialize(ref reader, options);
                        break;
                    case 1:
                        // ReadInt64 accepts any stored integer within the long range, so a small
                        // index written in a one-byte encoding still reads correctly.
                        ____result.index = reader.ReadInt64();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// Wraps MinecartDepotTransitionEvent, which has a single ulong entity id, as a one-element
    /// array.
    /// </summary>
    public sealed class MinecartDepotTransitionEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::MinecartDepotTransitionEvent>
    {

        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::MinecartDepotTransitionEvent value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            // Even a single field is wrapped in an array header, so the stored form is a
            // one-element array rather than a bare integer, and Deserialize expects exactly that.
            writer.WriteArrayHeader(1);
            writer.Write(value.minecartDepotEntityId);
        }

        public global::MinecartDepotTransitionEvent Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            var length = reader.ReadArrayHeader();
            var __minecartDepotEntityId__ = default(ulong);

            // An empty stored array (length 0) skips the loop and yields an event with id 0.
            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __minecartDepotEntityId__ = reader.ReadUInt64();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            // The constructor runs after the loop, once the id has been read or left at 0.
            var ____result = new global::MinecartDepotTransitionEvent(__minecartDepotEntityId__);
            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// Writes ModularBuildingSetStateEvent as two ulongs and a bool, and rebuilds it through its
    /// three-argument constructor.
    /// </summary>
    public sealed class ModularBuildingSetStateEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::ModularBuildingSetStateEvent>
    {

        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::ModularBuildingSetStateEvent value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            // The three positions here must stay aligned with cases 0 to 2 and with the
            // constructor's argument order.
            writer.WriteArrayHeader(3);
            writer.Write(value.characterHash);
            writer.Write(value.bfEntityId);
            writer.Write(value.desiredState);
        }

        public global::ModularBuildingSetStateEvent Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            var length = reader.ReadArrayHeader();
            var __characterHash__ = default(ulong);
            var __bfEntityId__ = default(ulong);
            var __desiredState__ = default(bool);

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __characterHash__ = reader.ReadUInt64();
                        break;
                    case 1:
                        __bfEntityId__ = reader.ReadUInt64();
                        break;
                    case 2:
                        // ReadBoolean requires a stored MessagePack true or false; an integer in
                        // this position throws instead of being converted.
                        __desiredState__ = reader.ReadBoolean();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            // characterHash and bfEntityId share the type ulong, so swapping them here or in
            // Serialize would compile and corrupt the event silently.
            var ____result = new global::ModularBuildingSetStateEvent(__characterHash__, __bfEntityId__, __desiredState__);
            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// Handles NarrativeSystemUnlockTriggerEvent as a ulong, a string and a bool, with the string
    /// written and read through the resolver.
    /// </summary>
    public sealed class NarrativeSystemUnlockTriggerEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::NarrativeSystemUnlockTriggerEvent>
    {

        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::NarrativeSystemUnlockTriggerEvent value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            var formatterResolver = options.Resolver;
            writer.WriteArrayHeader(3);
            writer.Write(value.characterHash);
            // The resolver's string formatter writes nil for a null triggerName, so null survives
            // the round trip.
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.triggerName, options);
            writer.Write(value.hideDuplicateWarning);
        }

        public global::NarrativeSystemUnlockTriggerEvent Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            var length = reader.ReadArrayHeader();
            var __characterHash__ = default(ulong);
            var __triggerName__ = default(string);
            var __hideDuplicateWarning__ = default(bool);

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __characterHash__ = reader.ReadUInt64();
                        break;
                    case 1:
                        // A nil element comes back as null. A stored length below 2 also leaves
                        // triggerName null and hideDuplicateWarning false.
                        __triggerName__ = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                        break;
                    case 2:
                        __hideDuplicateWarning__ = reader.ReadBoolean();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            // All three values pass through the constructor, so any checks it makes apply to
            // loaded events as well.
            var ____result = new global::NarrativeSystemUnlockTriggerEvent(__characterHash__, __triggerName__, __hideDuplicateWarning__);
            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// Handles NativeCraftingQueue.NativeCraftingLagCompData as two ulongs, amountProcessed and
    /// data01. It has no null handling on write and rejects nil on read.
    /// </summary>
    public sealed class NativeCraftingQueue_NativeCraftingLagCompDataFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::NativeCraftingQueue.NativeCraftingLagCompData>
    {

        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::NativeCraftingQueue.NativeCraftingLagCompData value, global::MessagePack.MessagePackSerializerOptions options)
        {
            writer.WriteArrayHeader(2);
            // Both ulongs use the compact integer encoding, so a small count such as 3 takes one
            // byte, while a value above uint.MaxValue takes nine.
            writer.Write(value.amountProcessed);
            writer.Write(value.data01);
        }

        public global::NativeCraftingQueue.NativeCraftingLagCompData Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            // Nil cannot become this record, so it throws InvalidOperationException rather than
            // returning a default.
            if (reader.TryReadNil()) { throw new System.InvalidOperationException("typecode is null, struct not supported"); }

            options.Security.DepthStep(ref reader);
            var length = reader.ReadArrayHeader();
            var __amountProcessed__ = default(ulong);
            var __data01__ = default(ulong);

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __amountProcessed__ = reader.ReadUInt64();
                        break;
                    case 1:
                        __data01__ = reader.ReadUInt64();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            // Assembled after the loop, so when data01 is missing from a one-element array it is
            // set to 0.
            var ____result = new global::NativeCraftingQueue.NativeCraftingLagCompData();
            ____result.amountProcessed = __amountProcessed__;
            ____result.data01 = __data01__;
            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// Saves OreVein.SaveData in seven positions: two ulong ids, a Vector3Int cell position, three
    /// arrays of point records and a bool.
    /// </summary>
    public sealed class OreVein_SaveDataFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::OreVein.SaveData>
    {

        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::OreVein.SaveData value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            var formatterResolver = options.Resolver;
            writer.WriteArrayHeader(7);
            writer.Write(value.id);
            writer.Write(value.templateId);
            // Vector3Int and the three point arrays go through resolver formatters.
            // GetFormatterWithVerify throws if the resolver has none for a requested type, which
            // stops the write partway through the array.
            formatterResolver.GetFormatterWithVerify<global::UnityEngine.Vector3Int>().Serialize(ref writer, value.worldCellPos, options);
            formatterResolver.GetFormatterWithVerify<global::OreVeinDrillPoint.SaveData[]>().Serialize(ref writer, value.drillPoints, options);
            formatterResolver.GetFormatterWithVerify<global::OreVeinControlPoint.SaveData[]>().Serialize(ref writer, value.controlPoints, options);
            formatterResolver.GetFormatterWithVerify<global::OreVeinScanPoint.SaveData[]>().Serialize(ref writer, value.scanPoints, options);
            writer.Write(value.isInWater);
        }

        public global::OreVein.SaveData Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            var length = reader.ReadArrayHeader();
            // The result is created first and filled in place, so positions missing from shorter
            // data keep the constructor's values. For example, a six-element array leaves
            // isInWater as the constructor set it.
            var ____result = new global::OreVein.SaveData();

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        ____result.id = reader.ReadUInt64();
                        break;
                    case 1:
                        ____result.templateId = reader.ReadUInt64();
                        break;
                    case 2:
                        ____result.worldCellPos = formatterResolver.GetFormatterWithVerify<global::UnityEngine.Vector3Int>().Deserialize(ref reader, options);
                        break;
                    case 3:
                        // The arrays are read in the order drill, control, scan at positions 3 to
                        // 5, and the Serialize order at those indices must be kept in step.
                        ____result.drillPoints = formatterResolver.GetFormatterWithVerify<global::OreVeinDrillPoint.SaveData[]>().Deserialize(ref reader, options);
                        break;
                    case 4:
                        ____result.controlPoints = formatterResolver.GetFormatterWithVerify<global::OreVeinControlPoint.SaveData[]>().Deserialize(ref reader, options);
                        break;
                    case 5:
                        ____result.scanPoints = formatterResolver.GetFormatterWithVerify<global::OreVeinScanPoint.SaveData[]>().Deserialize(ref reader, options);
                        break;
                    case 6:
                        ____result.isInWater = reader.ReadBoolean();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            // Lowers the depth only after all three point arrays and their elements have been
            // read.
            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// Handles OreVeinControlPoint.SaveData as a Vector3Int position and an int radius. Serialize
    /// has no null branch, and nil is refused on read.
    /// </summary>
    public sealed class OreVeinControlPoint_SaveDataFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::OreVeinControlPoint.SaveData>
    {

        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::OreVeinControlPoint.SaveData value, global::MessagePack.MessagePackSerializerOptions options)
        {
            var formatterResolver = options.Resolver;
            writer.WriteArrayHeader(2);
            // worldPos goes through the resolver's Vector3Int formatter, while radius uses the
            // compact integer write.
            formatterResolver.GetFormatterWithVerify<global::UnityEngine.Vector3Int>().Serialize(ref writer, value.worldPos, options);
            writer.Write(value.radius);
        }

        public global::OreVeinControlPoint.SaveData Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            // Nil is rejected with InvalidOperationException, because this record has no null
            // form.
            if (reader.TryReadNil()) { throw new System.InvalidOperationException("typecode is null, struct not supported"); }

            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            var length = reader.ReadArrayHeader();
            var __worldPos__ = default(global::UnityEngine.Vector3Int);
            var __radius__ = default(int);

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __worldPos__ = formatterResolver.GetFormatterWithVerify<global::UnityEngine.Vector3Int>().Deserialize(ref reader, options);
                        break;
                    case 1:
                        __radius__ = reader.ReadInt32();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            // Built after the loop, so a one-element array gives radius 0 with the stored
            // worldPos.
            var ____result = new global::OreVeinControlPoint.SaveData();
            ____result.worldPos = __worldPos__;
            ____result.radius = __radius__;
            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// Handles OreVeinDrillPoint.SaveData as five positions: a ulong id, three Vector3Int values
    /// and an int radius.
    /// </summary>
    public sealed class OreVeinDrillPoint_SaveDataFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::OreVeinDrillPoint.SaveData>
    {

        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::OreVeinDrillPoint.SaveData value, global::MessagePack.MessagePackSerializerOptions options)
        {
            var formatterResolver = options.Resolver;
            writer.WriteArrayHeader(5);
            writer.Write(value.id);
            // The three Vector3Int fields share one type, so only their positions tell
            // drillPointToCoreDir, veinTangentDir and position apart. Reordering these writes
            // would swap them with no error.
            formatterResolver.GetFormatterWithVerify<global::UnityEngine.Vector3Int>().Serialize(ref writer, value.drillPointToCoreDir, options);
            formatterResolver.GetFormatterWithVerify<global::UnityEngine.Vector3Int>().Serialize(ref writer, value.veinTangentDir, options);
            formatterResolver.GetFormatterWithVerify<global::UnityEngine.Vector3Int>().Serialize(ref writer, value.position, options);
            writer.Write(value.radius);
        }

        public global::OreVeinDrillPoint.SaveData Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            // Nil is refused here as for the other records without a null branch on write.
            if (reader.TryReadNil()) { throw new System.InvalidOperationException("typecode is null, struct not supported"); }

            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            var length = reader.ReadArrayHeader();
            var __id__ = default(ulong);
            var __drillPointToCoreDir__ = default(global::UnityEngine.Vector3Int);
            var __veinTangentDir__ = default(global::UnityEngine.Vector3Int);
            var __position__ = default(global::UnityEngine.Vector3Int);
            var __radius__ = default(int);

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __id__ = reader.ReadUInt64();
                        break;
                    case 1:
                        __drillPointToCoreDir__ = formatterResolver.GetFormatterWithVerify<global::UnityEngine.Vector3Int>().Deserialize(ref reader, options);
                        break;
                    case 2:
                        __veinTangentDir__ = formatterResolver.GetFormatterWithVerify<global::UnityEngine.Vector3Int>().Deserialize(ref reader, options);
                        break;
                    case 3:
                        __position__ = formatterResolver.GetFormatterWithVerify<global::UnityEngine.Vector3Int>().Deserialize(ref reader, options);
                        break;
                    case 4:
                        __radius__ = reader.ReadInt32();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            // Every field is taken from its local, so vectors missing from a short array become
            // default(Vector3Int) and a missing radius becomes 0.
            var ____result = new global::OreVeinDrillPoint.SaveData();
            ____result.id = __id__;
            ____result.drillPointToCoreDir = __drillPointToCoreDir__;
            ____result.veinTangentDir = __veinTangentDir__;
            ____result.position = __position__;
            ____result.radius = __radius__;
            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// Uses the same types and names as the loader controls in positions 0 to 3, then adds one
    /// IOBool, broadcastOreMinedLastMinute, for five elements in all.
    /// </summary>
    public sealed class OreVeinMinerDataSystemControlsFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::OreVeinMinerDataSystemControls>
    {

        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::OreVeinMinerDataSystemControls value, global::MessagePack.MessagePackSerializerOptions options)
        {
            var formatterResolver = options.Resolver;
            writer.WriteArrayHeader(5);
            formatterResolver.GetFormatterWithVerify<global::IOBool>().Serialize(ref writer, value.sleepStateCondition_isEnabled, options);
            writer.Write(value.dsOperator);
            writer.Write(value.leftSlot);
            writer.Write(value.rightSlot);
            // broadcastOreMinedLastMinute goes last at position 4, matching case 4 in Deserialize.
            formatterResolver.GetFormatterWithVerify<global::IOBool>().Serialize(ref writer, value.broadcastOreMinedLastMinute, options);
        }

        public global::OreVeinMinerDataSystemControls Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            // Nil throws InvalidOperationException because the record cannot be null.
            if (reader.TryReadNil()) { throw new System.InvalidOperationException("typecode is null, struct not supported"); }

            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            var length = reader.ReadArrayHeader();
            var __sleepStateCondition_isEnabled__ = default(global::IOBool);
            var __dsOperator__ = default(byte);
            var __leftSlot__ = default(int);
            var __rightSlot__ = default(int);
            var __broadcastOreMinedLastMinute__ = default(global::IOBool);

            // A four-element array leaves broadcastOreMinedLastMinute at default(IOBool), while a
            // six-element array has position 5 skipped.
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
                        __broadcastOreMinedLastMinute__ = formatterResolver.GetFormatterWithVerify<global::IOBool>().Deserialize(ref reader, options);
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            // Assembled from locals after the loop, so fields never read still receive their type
            // defaults.
            var ____result = new global::OreVeinMinerDataSystemControls();
            ____result.sleepStateCondition_isEnabled = __sleepStateCondition_isEnabled__;
            ____result.dsOperator = __dsOperator__;
            ____result.leftSlot = __leftSlot__;
            ____result.rightSlot = __rightSlot__;
            ____result.broadcastOreMinedLastMinute = __broadcastOreMinedLastMinute__;
            reader.Depth--;
            return ____result;
        }
    }
}

#pragma warning restore 168, 219, 414
