/*
 * Converts save-game records, entity control settings and debug events to and from MessagePack
 * arrays. There is one formatter class per type, and each implements the library's
 * IMessagePackFormatter interface. Every Serialize writes an array header with a fixed element
 * count and then the members in a fixed order. The matching Deserialize reads the header, assigns
 * elements by their position, and skips any position it does not know. Collections and IOBool
 * values are handled by formatters looked up through options.Resolver. Each Deserialize pairs
 * options.Security.DepthStep with reader.Depth-- so that nested reads keep the depth counter
 * balanced.
 */
#pragma warning disable 1591

#pragma warning disable 0618
#pragma warning disable 0612
#pragma warning disable 0414
#pragma warning disable 0168

namespace MessagePack.Formatters
{
    using System;
    using System.Buffers;
    using MessagePack;

    /// <summary>
    /// Stores the eight ulong-to-int dictionaries of RunningIdxTableData as one MessagePack array,
    /// with each dictionary at a fixed index from 0 to 7.
    /// </summary>
    public sealed class CubeSavegame_RunningIdxTableDataFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::CubeSavegame.RunningIdxTableData>
    {

        /// <summary>
        /// Writes the eight dictionaries in the same order that Deserialize reads them back.
        /// Reordering or inserting a member here would make older stored arrays load into the wrong
        /// fields.
        /// </summary>
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::CubeSavegame.RunningIdxTableData value, global::MessagePack.MessagePackSerializerOptions options)
        {
            // A null object becomes a single nil token, and Deserialize turns that back into null.
            if (value == null) { writer.WriteNil(); return; }

            // The resolver is read once and reused for all eight dictionary lookups.
            // GetFormatterWithVerify throws if the resolver has no formatter for Dictionary<ulong,
            // int>.
            var formatterResolver = options.Resolver;
            // The count of 8 must equal the number of values written below. A reader trusts this
            // header, so a mismatch would misalign everything that follows in the stream.
            writer.WriteArrayHeader(8);
            // Each dictionary is written by the resolver's formatter as a MessagePack map of ulong
            // keys to int values. Index 0 holds the all-buildables table.
            formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.Dictionary<ulong, int>>().Serialize(ref writer, value.dict_runningIdxTable_buildableObjects_all, options);
            formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.Dictionary<ulong, int>>().Serialize(ref writer, value.dict_runningIdxTable_buildableObjects_energyProducer, options);
            formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.Dictionary<ulong, int>>().Serialize(ref writer, value.dict_runningIdxTable_buildableObjects_transformer, options);
            formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.Dictionary<ulong, int>>().Serialize(ref writer, value.dict_runningIdxTable_itemTemplates_all, options);
            formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.Dictionary<ulong, int>>().Serialize(ref writer, value.dict_runningIdxTable_elementTemplates_all, options);
            formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.Dictionary<ulong, int>>().Serialize(ref writer, value.dict_runningIdxTable_craftingRecipes_all, options);
            formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.Dictionary<ulong, int>>().Serialize(ref writer, value.dict_runningIdxTable_craftingTags_all, options);
            formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.Dictionary<ulong, int>>().Serialize(ref writer, value.dict_runningIdxTable_dataSignals_all, options);
        }

        /// <summary>
        /// Rebuilds RunningIdxTableData by position. Index i of the stored array goes to the field
        /// that Serialize wrote at index i.
        /// </summary>
        public global::CubeSavegame.RunningIdxTableData Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            // A nil token consumes the value and yields null, which mirrors the null case in
            // Serialize.
            if (reader.TryReadNil())
            {
                return null;
            }

            // DepthStep raises reader.Depth and throws once the security options' maximum object
            // depth is exceeded. This limits how deeply nested input can recurse through
            // formatters.
            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            // The stored length may differ from 8. A shorter array leaves the later fields
            // untouched, and a longer one has its extra elements skipped.
            var length = reader.ReadArrayHeader();
            // The object is created before the loop, so any field absent from a short array keeps
            // whatever the parameterless constructor set.
            var ____result = new global::CubeSavegame.RunningIdxTableData();

            // For example, a length of 10 fills fields 0 to 7 from the first eight elements and
            // then skips elements 8 and 9. A length of 3 fills only the first three dictionaries.
            for (int i = 0; i < length; i++)
            {
                // The loop counter itself chooses the field, so the position of an element in the
                // array is its only key.
                switch (i)
                {
                    case 0:
                        ____result.dict_runningIdxTable_buildableObjects_all = formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.Dictionary<ulong, int>>().Deserialize(ref reader, options);
                        break;
                    case 1:
                        ____result.dict_runningIdxTable_buildableObjects_energyProducer = formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.Dictionary<ulong, int>>().Deserialize(ref reader, options);
                        break;
                    case 2:
                        ____result.dict_runningIdxTable_buildableObjects_transformer = formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.Dictionary<ulong, int>>().Deserialize(ref reader, options);
                        break;
                    case 3:
                        ____result.dict_runningIdxTable_itemTemplates_all = formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.Dictionary<ulong, int>>().Deserialize(ref reader, options);
                        break;
                    case 4:
                        ____result.dict_runningIdxTable_elementTemplates_all = formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.Dictionary<ulong, int>>().Deserialize(ref reader, options);
                        break;
                    case 5:
                        ____result.dict_runningIdxTable_craftingRecipes_all = formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.Dictionary<ulong, int>>().Deserialize(ref reader, options);
                        break;
                    case 6:
                        ____result.dict_runningIdxTable_craftingTags_all = formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.Dictionary<ulong, int>>().Deserialize(ref reader, options);
                        break;
                    case 7:
                        ____result.dict_runningIdxTable_dataSignals_all = formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.Dictionary<ulong, int>>().Deserialize(ref reader, options);
                        break;
                    // Unknown trailing positions are consumed whole with Skip. This keeps the
                    // reader aligned with the next value in the stream.
                    default:
                        reader.Skip();
                        break;
                }
            }

            // Undoes the DepthStep increment before returning, so that a sibling value read
            // afterwards starts from the same depth.
            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// Stores ServerJoinData as a two-element array holding a list of long values followed by a
    /// tick id.
    /// </summary>
    public sealed class CubeSavegame_ServerJoinDataFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::CubeSavegame.ServerJoinData>
    {

        /// <summary>
        /// Element 0 is written with the resolver's List&lt;long&gt; formatter, and element 1 is
        /// written directly as a primitive integer.
        /// </summary>
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::CubeSavegame.ServerJoinData value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null) { writer.WriteNil(); return; }

            var formatterResolver = options.Resolver;
            // The header must stay at 2, matching the two writes that follow.
            writer.WriteArrayHeader(2);
            formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<long>>().Serialize(ref writer, value.list_charactersInWorld, options);
            // Written without a resolver lookup. The writer picks the smallest MessagePack integer
            // encoding that fits the value.
            writer.Write(value.lastCompletedTickId);
        }

        /// <summary>
        /// Reads the same two positions back. A one-element array leaves lastCompletedTickId at its
        /// constructor value.
        /// </summary>
        public global::CubeSavegame.ServerJoinData Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            // Raises the depth counter for this nested object; reader.Depth-- at the end lowers it
            // again.
            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            var length = reader.ReadArrayHeader();
            var ____result = new global::CubeSavegame.ServerJoinData();

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        // The List<long> formatter comes from the resolver, so that formatter also
                        // handles a nil list element.
                        ____result.list_charactersInWorld = formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<long>>().Deserialize(ref reader, options);
                        break;
                    case 1:
                        // ReadUInt64 accepts any integer encoding that fits an unsigned 64-bit
                        // value. A negative stored integer throws OverflowException instead of
                        // wrapping.
                        ____result.lastCompletedTickId = reader.ReadUInt64();
                        break;
                    // Elements beyond index 1 are skipped, so arrays with extra trailing values
                    // still load.
                    default:
                        reader.Skip();
                        break;
                }
            }

            // Restores the depth counter after all elements have been consumed.
            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// Stores TaskSystemData as a two-element array: an int priority at index 0 and the list of
    /// TaskData entries at index 1.
    /// </summary>
    public sealed class CubeSavegame_TaskSystemDataFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::CubeSavegame.TaskSystemData>
    {

        /// <summary>
        /// The priority is written inline. The task list is delegated to the resolver's
        /// List&lt;TaskData&gt; formatter, which in turn needs a formatter for TaskData itself.
        /// </summary>
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::CubeSavegame.TaskSystemData value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null) { writer.WriteNil(); return; }

            var formatterResolver = options.Resolver;
            // Two values follow, so the header count is 2.
            writer.WriteArrayHeader(2);
            writer.Write(value.lastCompletedPriority);
            formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<global::CubeSavegame.TaskSystemData.TaskData>>().Serialize(ref writer, value.list_taskData, options);
        }

        /// <summary>
        /// Restores the priority and task list by position, using the same layout that Serialize
        /// writes.
        /// </summary>
        public global::CubeSavegame.TaskSystemData Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            // DepthStep here counts one level. The list and each TaskData inside it add their own
            // levels through their own formatters.
            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            var length = reader.ReadArrayHeader();
            var ____result = new global::CubeSavegame.TaskSystemData();

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        // ReadInt32 throws OverflowException if the stored integer lies outside
                        // the int range, for example 3000000000.
                        ____result.lastCompletedPriority = reader.ReadInt32();
                        break;
                    case 1:
                        // The whole task list is read by the resolved formatter in one call. The
                        // reader therefore advances past every entry before index 2 is considered.
                        ____result.list_taskData = formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<global::CubeSavegame.TaskSystemData.TaskData>>().Deserialize(ref reader, options);
                        break;
                    // Any element after the task list is skipped.
                    default:
                        reader.Skip();
                        break;
                }
            }

            // Balances the earlier DepthStep.
            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// Stores TaskData_BuildingRequirement as a three-element array of id, completion flag and
    /// progress amount. It needs no resolver because every member is a primitive.
    /// </summary>
    public sealed class CubeSavegame_TaskSystemData_TaskData_BuildingRequirementFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::CubeSavegame.TaskSystemData.TaskData_BuildingRequirement>
    {

        /// <summary>
        /// Writes uniqueId, isCompleted and amountProgress in that order. Deserialize relies on
        /// exactly this order.
        /// </summary>
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::CubeSavegame.TaskSystemData.TaskData_BuildingRequirement value, global::MessagePack.MessagePackSerializerOptions options)
        {
            // Null becomes nil, which Deserialize maps back to null.
            if (value == null) { writer.WriteNil(); return; }

            // The count of 3 matches the three primitive writes below.
            writer.WriteArrayHeader(3);
            writer.Write(value.uniqueId);
            writer.Write(value.isCompleted);
            writer.Write(value.amountProgress);
        }

        /// <summary>
        /// Restores the three fields by position. A two-element array leaves amountProgress at its
        /// constructor value.
        /// </summary>
        public global::CubeSavegame.TaskSystemData.TaskData_BuildingRequirement Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            // Counts one depth level. No nested formatter is called, so the depth only rises and
            // falls within this method.
            options.Security.DepthStep(ref reader);
            var length = reader.ReadArrayHeader();
            var ____result = new global::CubeSavegame.TaskSystemData.TaskData_BuildingRequirement();

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        // The id is read as Int32 and throws OverflowException for values outside
                        // that range.
                        ____result.uniqueId = reader.ReadInt32();
                        break;
                    case 1:
                        // ReadBoolean requires a MessagePack true or false token at this position,
                        // so any other type stored here throws.
                        ____result.isCompleted = reader.ReadBoolean();
                        break;
                    case 2:
                        // The progress amount is read with the same Int32 range rule as the id.
                        ____result.amountProgress = reader.ReadInt32();
                        break;
                    // Extra elements beyond the third are skipped.
                    default:
                        reader.Skip();
                        break;
                }
            }

            // Balances DepthStep before returning.
            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// Stores TaskData_ItemEquipped as three elements. Index 2 holds a second boolean, isDone,
    /// rather than an int amount.
    /// </summary>
    public sealed class CubeSavegame_TaskSystemData_TaskData_ItemEquippedFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::CubeSavegame.TaskSystemData.TaskData_ItemEquipped>
    {

        /// <summary>
        /// Writes uniqueId, isCompleted and isDone in the order that Deserialize expects.
        /// </summary>
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::CubeSavegame.TaskSystemData.TaskData_ItemEquipped value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null) { writer.WriteNil(); return; }

            // Header count 3 for the three values below.
            writer.WriteArrayHeader(3);
            writer.Write(value.uniqueId);
            writer.Write(value.isCompleted);
            writer.Write(value.isDone);
        }

        /// <summary>
        /// Restores the three fields by position, so a shorter array leaves the trailing flags at
        /// their constructor values.
        /// </summary>
        public global::CubeSavegame.TaskSystemData.TaskData_ItemEquipped Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            // Raises the depth counter for this object; it is lowered at the end.
            options.Security.DepthStep(ref reader);
            var length = reader.ReadArrayHeader();
            var ____result = new global::CubeSavegame.TaskSystemData.TaskData_ItemEquipped();

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        ____result.uniqueId = reader.ReadInt32();
                        break;
                    case 1:
                        // Index 1 must hold a boolean token, otherwise ReadBoolean throws.
                        ____result.isCompleted = reader.ReadBoolean();
                        break;
                    case 2:
                        // Index 2 is also read as a boolean. Storing an integer here, as the
                        // requirement types do, would fail to load.
                        ____result.isDone = reader.ReadBoolean();
                        break;
                    // Any unknown positions are skipped so that the stream stays aligned.
                    default:
                        reader.Skip();
                        break;
                }
            }

            // Restores the depth counter.
            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// Stores TaskData_ItemRequirement with the same three-element layout of id, flag and int
    /// progress as the building requirement.
    /// </summary>
    public sealed class CubeSavegame_TaskSystemData_TaskData_ItemRequirementFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::CubeSavegame.TaskSystemData.TaskData_ItemRequirement>
    {

        /// <summary>
        /// Writes uniqueId, isCompleted and amountProgress, which occupy indexes 0, 1 and 2.
        /// </summary>
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::CubeSavegame.TaskSystemData.TaskData_ItemRequirement value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null) { writer.WriteNil(); return; }

            // The count of 3 must stay in step with the writes that follow.
            writer.WriteArrayHeader(3);
            writer.Write(value.uniqueId);
            writer.Write(value.isCompleted);
            writer.Write(value.amountProgress);
        }

        /// <summary>
        /// Fills fields by position. For example, an array of length 4 fills all three fields and
        /// skips the fourth element.
        /// </summary>
        public global::CubeSavegame.TaskSystemData.TaskData_ItemRequirement Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            // Raises the depth counter; it is lowered before the return.
            options.Security.DepthStep(ref reader);
            var length = reader.ReadArrayHeader();
            var ____result = new global::CubeSavegame.TaskSystemData.TaskData_ItemRequirement();

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        ____result.uniqueId = reader.ReadInt32();
                        break;
                    case 1:
                        ____result.isCompleted = reader.ReadBoolean();
                        break;
                    case 2:
                        // amountProgress is read as Int32, so it must fit the int range.
                        ____result.amountProgress = reader.ReadInt32();
                        break;
                    // Positions after 2 are consumed by Skip.
                    default:
                        reader.Skip();
                        break;
                }
            }

            // Balances the depth counter.
            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// Stores TaskData_NarrativeRequirement as a two-element array holding only the id and the
    /// completion flag.
    /// </summary>
    public sealed class CubeSavegame_TaskSystemData_TaskData_NarrativeRequirementFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::CubeSavegame.TaskSystemData.TaskData_NarrativeRequirement>
    {

        /// <summary>
        /// Writes only uniqueId and isCompleted. Deserialize reads back the same two positions.
        /// </summary>
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::CubeSavegame.TaskSystemData.TaskData_NarrativeRequirement value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null) { writer.WriteNil(); return; }

            // Two values follow, so the header is 2.
            writer.WriteArrayHeader(2);
            writer.Write(value.uniqueId);
            writer.Write(value.isCompleted);
        }

        /// <summary>
        /// Restores the id and flag. A third stored element, if present, is skipped rather than
        /// read.
        /// </summary>
        public global::CubeSavegame.TaskSystemData.TaskData_NarrativeRequirement Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            // Raises the depth counter; it is lowered at the end.
            options.Security.DepthStep(ref reader);
            var length = reader.ReadArrayHeader();
            var ____result = new global::CubeSavegame.TaskSystemData.TaskData_NarrativeRequirement();

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        ____result.uniqueId = reader.ReadInt32();
                        break;
                    case 1:
                        // Index 1 must be a boolean token.
                        ____result.isCompleted = reader.ReadBoolean();
                        break;
                    // Anything beyond the two known positions is skipped.
                    default:
                        reader.Skip();
                        break;
                }
            }

            // Restores the depth counter.
            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// Stores TaskData_ResearchRequirement with the same two-element id and flag layout as the
    /// narrative requirement.
    /// </summary>
    public sealed class CubeSavegame_TaskSystemData_TaskData_ResearchRequirementFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::CubeSavegame.TaskSystemData.TaskData_ResearchRequirement>
    {

        /// <summary>
        /// Writes uniqueId at index 0 and isCompleted at index 1.
        /// </summary>
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::CubeSavegame.TaskSystemData.TaskData_ResearchRequirement value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null) { writer.WriteNil(); return; }

            // The header count 2 matches the two writes.
            writer.WriteArrayHeader(2);
            writer.Write(value.uniqueId);
            writer.Write(value.isCompleted);
        }

        /// <summary>
        /// Reads the two positions back. An empty array leaves both fields at their constructor
        /// values.
        /// </summary>
        public global::CubeSavegame.TaskSystemData.TaskData_ResearchRequirement Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            // Raises the depth counter; it is lowered before the return.
            options.Security.DepthStep(ref reader);
            var length = reader.ReadArrayHeader();
            var ____result = new global::CubeSavegame.TaskSystemData.TaskData_ResearchRequirement();

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        ____result.uniqueId = reader.ReadInt32();
                        break;
                    case 1:
                        ____result.isCompleted = reader.ReadBoolean();
                        break;
                    // Extra elements are skipped.
                    default:
                        reader.Skip();
                        break;
                }
            }

            // Balances DepthStep.
            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// Stores TaskData_StatsRequirement with the same two-element id and flag layout.
    /// </summary>
    public sealed class CubeSavegame_TaskSystemData_TaskData_StatsRequirementFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::CubeSavegame.TaskSystemData.TaskData_StatsRequirement>
    {

        /// <summary>
        /// Writes uniqueId and isCompleted in positional order.
        /// </summary>
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::CubeSavegame.TaskSystemData.TaskData_StatsRequirement value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null) { writer.WriteNil(); return; }

            // Two elements, so the header is 2.
            writer.WriteArrayHeader(2);
            writer.Write(value.uniqueId);
            writer.Write(value.isCompleted);
        }

        /// <summary>
        /// Restores the two fields by position and skips anything else.
        /// </summary>
        public global::CubeSavegame.TaskSystemData.TaskData_StatsRequirement Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            // Raises the depth counter; it is lowered at the end.
            options.Security.DepthStep(ref reader);
            var length = reader.ReadArrayHeader();
            var ____result = new global::CubeSavegame.TaskSystemData.TaskData_StatsRequirement();

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        ____result.uniqueId = reader.ReadInt32();
                        break;
                    case 1:
                        ____result.isCompleted = reader.ReadBoolean();
                        break;
                    // Unknown positions are consumed with Skip.
                    default:
                        reader.Skip();
                        break;
                }
            }

            // Restores the depth counter.
            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// Stores TaskData_SuperBuildingRequirement with the three-element layout of id, flag and int
    /// progress.
    /// </summary>
    public sealed class CubeSavegame_TaskSystemData_TaskData_SuperBuildingRequirementFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::CubeSavegame.TaskSystemData.TaskData_SuperBuildingRequirement>
    {

        /// <summary>
        /// Writes uniqueId, isCompleted and amountProgress at indexes 0 to 2.
        /// </summary>
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::CubeSavegame.TaskSystemData.TaskData_SuperBuildingRequirement value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null) { writer.WriteNil(); return; }

            // The count of 3 matches the three writes.
            writer.WriteArrayHeader(3);
            writer.Write(value.uniqueId);
            writer.Write(value.isCompleted);
            writer.Write(value.amountProgress);
        }

        /// <summary>
        /// Restores the three fields by position. A missing index 2 leaves amountProgress at its
        /// constructor value.
        /// </summary>
        public global::CubeSavegame.TaskSystemData.TaskData_SuperBuildingRequirement Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            // Raises the depth counter; it is lowered before returning.
            options.Security.DepthStep(ref reader);
            var length = reader.ReadArrayHeader();
            var ____result = new global::CubeSavegame.TaskSystemData.TaskData_SuperBuildingRequirement();

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        ____result.uniqueId = reader.ReadInt32();
                        break;
                    case 1:
                        ____result.isCompleted = reader.ReadBoolean();
                        break;
                    case 2:
                        // Progress is read as Int32 and throws OverflowException if the stored
                        // value is out of range.
                        ____result.amountProgress = reader.ReadInt32();
                        break;
                    // Elements after index 2 are skipped.
                    default:
                        reader.Skip();
                        break;
                }
            }

            // Balances DepthStep.
            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// Stores DataCompareEntityDataSystemControls as six elements: four int slots followed by two
    /// byte settings.
    /// </summary>
    public sealed class DataCompareEntityDataSystemControlsFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::DataCompareEntityDataSystemControls>
    {

        /// <summary>
        /// No null check is made and no nil is ever written, so every value becomes a full
        /// six-element array.
        /// </summary>
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::DataCompareEntityDataSystemControls value, global::MessagePack.MessagePackSerializerOptions options)
        {
            // The count of 6 matches the six writes below, in the same order that Deserialize's
            // switch uses.
            writer.WriteArrayHeader(6);
            writer.Write(value.leftSlot);
            writer.Write(value.rightSlot);
            writer.Write(value.outputSlot);
            writer.Write(value.outputSlot_value);
            writer.Write(value.dsOperator);
            writer.Write(value.outputType);
        }

        /// <summary>
        /// Reads the elements into locals first and builds the result only after the loop. Any
        /// position the array lacks stays at the type's default, which is 0.
        /// </summary>
        public global::DataCompareEntityDataSystemControls Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            // A nil token cannot be turned into this type, so nil input throws
            // InvalidOperationException instead of returning a value.
            if (reader.TryReadNil())
            {
                throw new InvalidOperationException("typecode is null, struct not supported");
            }

            // Raises the depth counter; reader.Depth-- at the end restores it.
            options.Security.DepthStep(ref reader);
            var length = reader.ReadArrayHeader();
            // These locals start at default(int) and default(byte), which is 0. For example, a
            // three-element array produces outputSlot_value, dsOperator and outputType all equal
            // to 0.
            var __leftSlot__ = default(int);
            var __rightSlot__ = default(int);
            var __outputSlot__ = default(int);
            var __outputSlot_value__ = default(int);
            var __dsOperator__ = default(byte);
            var __outputType__ = default(byte);

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __leftSlot__ = reader.ReadInt32();
                        break;
                    case 1:
                        __rightSlot__ = reader.ReadInt32();
                        break;
                    case 2:
                        __outputSlot__ = reader.ReadInt32();
                        break;
                    case 3:
                        __outputSlot_value__ = reader.ReadInt32();
                        break;
                    case 4:
                        // ReadByte throws OverflowException if the stored integer is outside 0 to
                        // 255.
                        __dsOperator__ = reader.ReadByte();
                        break;
                    case 5:
                        __outputType__ = reader.ReadByte();
                        break;
                    // Positions past 5 are skipped.
                    default:
                        reader.Skip();
                        break;
                }
            }

            // The object is built with its parameterless constructor, and then each field is
            // copied from its local. Fields therefore come from the stream or from the zero
            // defaults, not from any constructor values.
            var ____result = new global::DataCompareEntityDataSystemControls();
            ____result.leftSlot = __leftSlot__;
            ____result.rightSlot = __rightSlot__;
            ____result.outputSlot = __outputSlot__;
            ____result.outputSlot_value = __outputSlot_value__;
            ____result.dsOperator = __dsOperator__;
            ____result.outputType = __outputType__;
            // Restores the depth counter.
            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// Stores DataMemoryEntityDataSystemControls as three int slots: input, reset and output.
    /// </summary>
    public sealed class DataMemoryEntityDataSystemControlsFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::DataMemoryEntityDataSystemControls>
    {

        /// <summary>
        /// As with the other control types, there is no null handling, and exactly three values are
        /// written.
        /// </summary>
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::DataMemoryEntityDataSystemControls value, global::MessagePack.MessagePackSerializerOptions options)
        {
            // The header count 3 matches the slot writes.
            writer.WriteArrayHeader(3);
            writer.Write(value.inputSlot);
            writer.Write(value.resetSlot);
            writer.Write(value.outputSlot);
        }

        /// <summary>
        /// Reads the three slots into zero-initialised locals and then assigns them to a new
        /// object.
        /// </summary>
        public global::DataMemoryEntityDataSystemControls Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            // Nil input is rejected with InvalidOperationException, because no null result is
            // allowed for this type.
            if (reader.TryReadNil())
            {
                throw new InvalidOperationException("typecode is null, struct not supported");
            }

            // Raises the depth counter; it is lowered before the return.
            options.Security.DepthStep(ref reader);
            var length = reader.ReadArrayHeader();
            // A missing element leaves its slot at 0. For example, a one-element array gives
            // resetSlot and outputSlot the value 0.
            var __inputSlot__ = default(int);
            var __resetSlot__ = default(int);
            var __outputSlot__ = default(int);

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __inputSlot__ = reader.ReadInt32();
                        break;
                    case 1:
                        __resetSlot__ = reader.ReadInt32();
                        break;
                    case 2:
                        __outputSlot__ = reader.ReadInt32();
                        break;
                    // Extra elements are skipped.
                    default:
                        reader.Skip();
                        break;
                }
            }

            // Fields are assigned after the loop, so the finished object is built once from the
            // collected values.
            var ____result = new global::DataMemoryEntityDataSystemControls();
            ____result.inputSlot = __inputSlot__;
            ____result.resetSlot = __resetSlot__;
            ____result.outputSlot = __outputSlot__;
            // Balances DepthStep.
            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// Stores DataProcessingEntityDataSystemControls as eight elements. Index 4 holds an IOBool
    /// written through the resolver, and the other indexes hold ints and bytes.
    /// </summary>
    public sealed class DataProcessingEntityDataSystemControlsFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::DataProcessingEntityDataSystemControls>
    {

        /// <summary>
        /// The resolver is needed only for the IOBool at index 4, while the remaining members are
        /// written as primitives.
        /// </summary>
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::DataProcessingEntityDataSystemControls value, global::MessagePack.MessagePackSerializerOptions options)
        {

            var formatterResolver = options.Resolver;
            // Eight values follow, so the header is 8, and the order is the one that Deserialize's
            // switch uses.
            writer.WriteArrayHeader(8);
            writer.Write(value.leftSlot);
            writer.Write(value.rightSlot);
            writer.Write(value.outputSlot);
            writer.Write(value.dsOperator);
            // GetFormatterWithVerify throws if the resolver has no formatter for IOBool.
            formatterResolver.GetFormatterWithVerify<global::IOBool>().Serialize(ref writer, value.sleepStateCondition_isEnabled, options);
            writer.Write(value.sleepStateCondition_dsOperator);
            writer.Write(value.sleepStateCondition_leftSlot);
            writer.Write(value.sleepStateCondition_rightSlot);
        }

        /// <summary>
        /// Collects all eight positions into locals and then copies them into a new object. Missing
        /// positions keep their defaults: 0 for the numbers and default(IOBool) for index 4.
        /// </summary>
        public global::DataProcessingEntityDataSystemControls Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            // Nil input throws, because no null result is allowed for this type.
            if (reader.TryReadNil())
            {
                throw new InvalidOperationException("typecode is null, struct not supported");
            }

            // Raises the depth counter. The IOBool formatter called at index 4 may count its own
            // level as well.
            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            var length = reader.ReadArrayHeader();
            var __leftSlot__ = default(int);
            var __rightSlot__ = default(int);
            var __outputSlot__ = default(int);
            var __dsOperator__ = default(byte);
            // If the array stops before index 4, sleepStateCondition_isEnabled stays
            // default(IOBool).
            var __sleepStateCondition_isEnabled__ = default(global::IOBool);
            var __sleepStateCondition_dsOperator__ = default(byte);
            var __sleepStateCondition_leftSlot__ = default(int);
            var __sleepStateCondition_rightSlot__ = default(int);

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __leftSlot__ = reader.ReadInt32();
                        break;
                    case 1:
                        __rightSlot__ = reader.ReadInt32();
                        break;
                    case 2:
                        __outputSlot__ = reader.ReadInt32();
                        break;
                    case 3:
                        // ReadByte requires a stored value from 0 to 255.
                        __dsOperator__ = reader.ReadByte();
                        break;
                    case 4:
                        // Index 4 is decoded entirely by the resolved IOBool formatter, which
                        // advances the reader past that element.
                        __sleepStateCondition_isEnabled__ = formatterResolver.GetFormatterWithVerify<global::IOBool>().Deserialize(ref reader, options);
                        break;
                    case 5:
                        // The sleep condition operator is also a byte, with the same 0 to 255
                        // range.
                        __sleepStateCondition_dsOperator__ = reader.ReadByte();
                        break;
                    case 6:
                        __sleepStateCondition_leftSlot__ = reader.ReadInt32();
                        break;
                    case 7:
                        __sleepStateCondition_rightSlot__ = reader.ReadInt32();
                        break;
                    // Positions after 7 are skipped.
                    default:
                        reader.Skip();
                        break;
                }
            }

            // The result is built once, after every element has been consumed.
            var ____result = new global::DataProcessingEntityDataSystemControls();
            ____result.leftSlot = __leftSlot__;
            ____result.rightSlot = __rightSlot__;
            ____result.outputSlot = __outputSlot__;
            ____result.dsOperator = __dsOperator__;
            ____result.sleepStateCondition_isEnabled = __sleepStateCondition_isEnabled__;
            ____result.sleepStateCondition_dsOperator = __sleepStateCondition_dsOperator__;
            ____result.sleepStateCondition_leftSlot = __sleepStateCondition_leftSlot__;
            ____result.sleepStateCondition_rightSlot = __sleepStateCondition_rightSlot__;
            // Restores the depth counter.
            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// Stores DebugFillPipeEvent as three unsigned 64-bit values: character hash, entity id and
    /// element template id.
    /// </summary>
    public sealed class DebugFillPipeEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::DebugFillPipeEvent>
    {

        /// <summary>
        /// Writes characterHash, entityId and elementTemplateId at indexes 0, 1 and 2.
        /// </summary>
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::DebugFillPipeEvent value, global::MessagePack.MessagePackSerializerOptions options)
        {
            // Null becomes nil, which Deserialize turns back into null.
            if (value == null) { writer.WriteNil(); return; }

            writer.WriteArrayHeader(3);
            writer.Write(value.characterHash);
            writer.Write(value.entityId);
            writer.Write(value.elementTemplateId);
        }

        /// <summary>
        /// Reads the three ulongs into locals and then passes them to the three-argument
        /// constructor. The values are gathered first because the object is created in a single
        /// constructor call.
        /// </summary>
        public global::DebugFillPipeEvent Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            // Raises the depth counter; it is lowered before the return.
            options.Security.DepthStep(ref reader);
            var length = reader.ReadArrayHeader();
            // A missing position passes 0 to the constructor. For example, a two-element array
            // yields an elementTemplateId of 0.
            var __characterHash__ = default(ulong);
            var __entityId__ = default(ulong);
            var __elementTemplateId__ = default(ulong);

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        // ReadUInt64 throws OverflowException for a negative stored integer.
                        __characterHash__ = reader.ReadUInt64();
                        break;
                    case 1:
                        __entityId__ = reader.ReadUInt64();
                        break;
                    case 2:
                        __elementTemplateId__ = reader.ReadUInt64();
                        break;
                    // Extra elements are skipped.
                    default:
                        reader.Skip();
                        break;
                }
            }

            // The argument order must match the constructor's parameter order. Swapping two ulong
            // arguments would still compile but would load the wrong values.
            var ____result = new global::DebugFillPipeEvent(__characterHash__, __entityId__, __elementTemplateId__);
            // Restores the depth counter.
            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// Stores DebugItemSpawnEvent as two unsigned 64-bit values: character hash and item template
    /// id.
    /// </summary>
    public sealed class DebugItemSpawnEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::DebugItemSpawnEvent>
    {

        /// <summary>
        /// Writes characterHash and then itemTemplateId, matching indexes 0 and 1.
        /// </summary>
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::DebugItemSpawnEvent value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null) { writer.WriteNil(); return; }

            // Two values follow, so the header is 2.
            writer.WriteArrayHeader(2);
            writer.Write(value.characterHash);
            writer.Write(value.itemTemplateId);
        }

        /// <summary>
        /// Collects both ulongs and then constructs the event through its two-argument constructor.
        /// A missing value is passed as 0.
        /// </summary>
        public global::DebugItemSpawnEvent Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            // Raises the depth counter; it is lowered at the end.
            options.Security.DepthStep(ref reader);
            var length = reader.ReadArrayHeader();
            var __characterHash__ = default(ulong);
            var __itemTemplateId__ = default(ulong);

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        // ReadUInt64 rejects negative integers with OverflowException.
                        __characterHash__ = reader.ReadUInt64();
                        break;
                    case 1:
                        __itemTemplateId__ = reader.ReadUInt64();
                        break;
                    // Positions beyond index 1 are skipped.
                    default:
                        reader.Skip();
                        break;
                }
            }

            // The arguments are passed in stream order, so the constructor's first parameter
            // receives element 0.
            var ____result = new global::DebugItemSpawnEvent(__characterHash__, __itemTemplateId__);
            // Balances DepthStep before returning.
            reader.Depth--;
            return ____result;
        }
    }
}

#pragma warning restore 168
#pragma warning restore 414
#pragma warning restore 618
#pragma warning restore 612

#pragma warning restore 1591
