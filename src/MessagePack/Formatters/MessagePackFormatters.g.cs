#pragma warning disable CS8618
#pragma warning disable CS8612
#pragma warning disable SA1312
#pragma warning disable SA1649

namespace MessagePack.Formatters {
    using System;
    using System.Buffers;

    using MessagePack;

    public sealed class GameRoot_LockstepEventContainerFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::GameRoot.LockstepEventContainer>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::GameRoot.LockstepEventContainer value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            
            var formatterResolver = options.Resolver;
            writer.WriteArrayHeader(4);
            writer.Write(value.tickId);
            writer.Write(value.desyncHash);
            formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.LinkedList<global::GameRoot.LockstepEvent>>().Serialize(ref writer, value.list_events, options);
            formatterResolver.GetFormatterWithVerify<global::DesyncDebugData>().Serialize(ref writer, value.desyncDebugData, options);
        }

        public global::GameRoot.LockstepEventContainer Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }
            else
            {
                options.Security.DepthStep(ref reader);

                var formatterResolver = options.Resolver;
                var length = reader.ReadArrayHeader();
                var __tickId__ = default(ulong);
                var __desyncHash__ = default(ulong);
                var __list_events__ = default(global::System.Collections.Generic.LinkedList<global::GameRoot.LockstepEvent>);
                var __desyncDebugData__ = default(global::DesyncDebugData);

                for (int i = 0; i < length; i++)
                {
                    switch (i)
                    {
                        case 0:
                            __tickId__ = reader.ReadUInt64();
                            break;
                        case 1:
                            __desyncHash__ = reader.ReadUInt64();
                            break;
                        case 2:
                            __list_events__ = formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.LinkedList<global::GameRoot.LockstepEvent>>().Deserialize(ref reader, options);
                            break;
                        case 3:
                            __desyncDebugData__ = formatterResolver.GetFormatterWithVerify<global::DesyncDebugData>().Deserialize(ref reader, options);
                            break;
                        default:
                            reader.Skip();
                            break;
                    }
                }

                var ____result = new global::GameRoot.LockstepEventContainer(__tickId__, __desyncHash__, __list_events__);
                if (length > 3)
                {
                    ____result.desyncDebugData = __desyncDebugData__;
                }
            
                reader.Depth--;
                return ____result;
            }
        }
    }

    public sealed class GameRoot_UnlockGlobalInfoDatabasePageEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::GameRoot.UnlockGlobalInfoDatabasePageEvent>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::GameRoot.UnlockGlobalInfoDatabasePageEvent value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            
            writer.WriteArrayHeader(1);
            writer.Write(value.templateId);
        }

        public global::GameRoot.UnlockGlobalInfoDatabasePageEvent Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }
            else
            {
                options.Security.DepthStep(ref reader);

                
                var length = reader.ReadArrayHeader();
                var __templateId__ = default(ulong);

                for (int i = 0; i < length; i++)
                {
                    switch (i)
                    {
                        case 0:
                            __templateId__ = reader.ReadUInt64();
                            break;
                        default:
                            reader.Skip();
                            break;
                    }
                }

                var ____result = new global::GameRoot.UnlockGlobalInfoDatabasePageEvent(__templateId__);
            
                reader.Depth--;
                return ____result;
            }
        }
    }

    public sealed class GeologicalScannerInitializeScanEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::GeologicalScannerInitializeScanEvent>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::GeologicalScannerInitializeScanEvent value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            
            writer.WriteArrayHeader(2);
            writer.Write(value.clientCharacterHash);
            writer.Write(value.relatedEntityId);
        }

        public global::GeologicalScannerInitializeScanEvent Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }
            else
            {
                options.Security.DepthStep(ref reader);

                
                var length = reader.ReadArrayHeader();
                var __clientCharacterHash__ = default(ulong);
                var __relatedEntityId__ = default(ulong);

                for (int i = 0; i < length; i++)
                {
                    switch (i)
                    {
                        case 0:
                            __clientCharacterHash__ = reader.ReadUInt64();
                            break;
                        case 1:
                            __relatedEntityId__ = reader.ReadUInt64();
                            break;
                        default:
                            reader.Skip();
                            break;
                    }
                }

                var ____result = new global::GeologicalScannerInitializeScanEvent(__clientCharacterHash__, __relatedEntityId__);
            
                reader.Depth--;
                return ____result;
            }
        }
    }

    public sealed class HotkeyBar_SaveSync_HotkeyBarActiveBarFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::HotkeyBar.SaveSync_HotkeyBarActiveBar>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::HotkeyBar.SaveSync_HotkeyBarActiveBar value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            
            writer.WriteArrayHeader(2);
            writer.Write(value.characterHash);
            writer.Write(value.activeBarIdx);
        }

        public global::HotkeyBar.SaveSync_HotkeyBarActiveBar Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }
            else
            {
                options.Security.DepthStep(ref reader);

                
                var length = reader.ReadArrayHeader();
                var __characterHash__ = default(ulong);
                var __activeBarIdx__ = default(uint);

                for (int i = 0; i < length; i++)
                {
                    switch (i)
                    {
                        case 0:
                            __characterHash__ = reader.ReadUInt64();
                            break;
                        case 1:
                            __activeBarIdx__ = reader.ReadUInt32();
                            break;
                        default:
                            reader.Skip();
                            break;
                    }
                }

                var ____result = new global::HotkeyBar.SaveSync_HotkeyBarActiveBar(__characterHash__, __activeBarIdx__);
            
                reader.Depth--;
                return ____result;
            }
        }
    }

    public sealed class HotkeyBar_SaveSync_HotkeyBarSlotContentFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::HotkeyBar.SaveSync_HotkeyBarSlotContent>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::HotkeyBar.SaveSync_HotkeyBarSlotContent value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            
            writer.WriteArrayHeader(3);
            writer.Write(value.characterHash);
            writer.Write(value.slotId);
            writer.Write(value.itemTemplateId);
        }

        public global::HotkeyBar.SaveSync_HotkeyBarSlotContent Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }
            else
            {
                options.Security.DepthStep(ref reader);

                
                var length = reader.ReadArrayHeader();
                var __characterHash__ = default(ulong);
                var __slotId__ = default(uint);
                var __itemTemplateId__ = default(ulong);

                for (int i = 0; i < length; i++)
                {
                    switch (i)
                    {
                        case 0:
                            __characterHash__ = reader.ReadUInt64();
                            break;
                        case 1:
                            __slotId__ = reader.ReadUInt32();
                            break;
                        case 2:
                            __itemTemplateId__ = reader.ReadUInt64();
                            break;
                        default:
                            reader.Skip();
                            break;
                    }
                }

                var ____result = new global::HotkeyBar.SaveSync_HotkeyBarSlotContent(__characterHash__, __slotId__, __itemTemplateId__);
            
                reader.Depth--;
                return ____result;
            }
        }
    }

    public sealed class InventorySortEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::InventorySortEvent>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::InventorySortEvent value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            
            writer.WriteArrayHeader(1);
            writer.Write(value.inventoryId);
        }

        public global::InventorySortEvent Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }
            else
            {
                options.Security.DepthStep(ref reader);

                
                var length = reader.ReadArrayHeader();
                var __inventoryId__ = default(ulong);

                for (int i = 0; i < length; i++)
                {
                    switch (i)
                    {
                        case 0:
                            __inventoryId__ = reader.ReadUInt64();
                            break;
                        default:
                            reader.Skip();
                            break;
                    }
                }

                var ____result = new global::InventorySortEvent(__inventoryId__);
            
                reader.Depth--;
                return ____result;
            }
        }
    }

    public sealed class ItemBufferDestroyEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::ItemBufferDestroyEvent>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::ItemBufferDestroyEvent value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            
            writer.WriteArrayHeader(6);
            writer.Write(value.characterHash);
            writer.Write(value.relatedParentEntityId);
            writer.Write(value.itemTemplateToDestroyId);
            writer.Write(value.slotId);
            writer.Write(value.count);
            writer.Write(value.isDestroyAll);
        }

        public global::ItemBufferDestroyEvent Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }
            else
            {
                options.Security.DepthStep(ref reader);

                
                var length = reader.ReadArrayHeader();
                var __characterHash__ = default(ulong);
                var __relatedParentEntityId__ = default(ulong);
                var __itemTemplateToDestroyId__ = default(ulong);
                var __slotId__ = default(uint);
                var __count__ = default(uint);
                var __isDestroyAll__ = default(bool);

                for (int i = 0; i < length; i++)
                {
                    switch (i)
                    {
                        case 0:
                            __characterHash__ = reader.ReadUInt64();
                            break;
                        case 1:
                            __relatedParentEntityId__ = reader.ReadUInt64();
                            break;
                        case 2:
                            __itemTemplateToDestroyId__ = reader.ReadUInt64();
                            break;
                        case 3:
                            __slotId__ = reader.ReadUInt32();
                            break;
                        case 4:
                            __count__ = reader.ReadUInt32();
                            break;
                        case 5:
                            __isDestroyAll__ = reader.ReadBoolean();
                            break;
                        default:
                            reader.Skip();
                            break;
                    }
                }

                var ____result = new global::ItemBufferDestroyEvent(__characterHash__, __relatedParentEntityId__, __itemTemplateToDestroyId__, __slotId__, __count__, __isDestroyAll__);
            
                reader.Depth--;
                return ____result;
            }
        }
    }

    public sealed class ItemBufferQuickMoveEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::ItemBufferQuickMoveEvent>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::ItemBufferQuickMoveEvent value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            
            writer.WriteArrayHeader(5);
            writer.Write(value.characterHash);
            writer.Write(value.inventoryId);
            writer.Write(value.itemBufferEntityId);
            writer.Write(value.slotId);
            writer.Write(value.direction);
        }

        public global::ItemBufferQuickMoveEvent Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }
            else
            {
                options.Security.DepthStep(ref reader);

                
                var length = reader.ReadArrayHeader();
                var __characterHash__ = default(ulong);
                var __inventoryId__ = default(ulong);
                var __itemBufferEntityId__ = default(ulong);
                var __slotId__ = default(uint);
                var __direction__ = default(uint);

                for (int i = 0; i < length; i++)
                {
                    switch (i)
                    {
                        case 0:
                            __characterHash__ = reader.ReadUInt64();
                            break;
                        case 1:
                            __inventoryId__ = reader.ReadUInt64();
                            break;
                        case 2:
                            __itemBufferEntityId__ = reader.ReadUInt64();
                            break;
                        case 3:
                            __slotId__ = reader.ReadUInt32();
                            break;
                        case 4:
                            __direction__ = reader.ReadUInt32();
                            break;
                        default:
                            reader.Skip();
                            break;
                    }
                }

                var ____result = new global::ItemBufferQuickMoveEvent(__characterHash__, __inventoryId__, __itemBufferEntityId__, __slotId__, __direction__);
            
                reader.Depth--;
                return ____result;
            }
        }
    }

    public sealed class ItemDestroyAllEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::ItemDestroyAllEvent>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::ItemDestroyAllEvent value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            
            writer.WriteArrayHeader(3);
            writer.Write(value.characterHash);
            writer.Write(value.inventoryId);
            writer.Write(value.itemTemplateId);
        }

        public global::ItemDestroyAllEvent Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }
            else
            {
                options.Security.DepthStep(ref reader);

                
                var length = reader.ReadArrayHeader();
                var __characterHash__ = default(ulong);
                var __inventoryId__ = default(ulong);
                var __itemTemplateId__ = default(ulong);

                for (int i = 0; i < length; i++)
                {
                    switch (i)
                    {
                        case 0:
                            __characterHash__ = reader.ReadUInt64();
                            break;
                        case 1:
                            __inventoryId__ = reader.ReadUInt64();
                            break;
                        case 2:
                            __itemTemplateId__ = reader.ReadUInt64();
                            break;
                        default:
                            reader.Skip();
                            break;
                    }
                }

                var ____result = new global::ItemDestroyAllEvent(__characterHash__, __inventoryId__, __itemTemplateId__);
            
                reader.Depth--;
                return ____result;
            }
        }
    }

    public sealed class ItemDestroyEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::ItemDestroyEvent>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::ItemDestroyEvent value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            
            writer.WriteArrayHeader(4);
            writer.Write(value.characterHash);
            writer.Write(value.inventoryId);
            writer.Write(value.slotId);
            writer.Write(value.amountToDrop);
        }

        public global::ItemDestroyEvent Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }
            else
            {
                options.Security.DepthStep(ref reader);

                
                var length = reader.ReadArrayHeader();
                var __characterHash__ = default(ulong);
                var __inventoryId__ = default(ulong);
                var __slotId__ = default(uint);
                var __amountToDrop__ = default(uint);

                for (int i = 0; i < length; i++)
                {
                    switch (i)
                    {
                        case 0:
                            __characterHash__ = reader.ReadUInt64();
                            break;
                        case 1:
                            __inventoryId__ = reader.ReadUInt64();
                            break;
                        case 2:
                            __slotId__ = reader.ReadUInt32();
                            break;
                        case 3:
                            __amountToDrop__ = reader.ReadUInt32();
                            break;
                        default:
                            reader.Skip();
                            break;
                    }
                }

                var ____result = new global::ItemDestroyEvent(__characterHash__, __inventoryId__, __slotId__, __amountToDrop__);
            
                reader.Depth--;
                return ____result;
            }
        }
    }

    public sealed class ItemDropEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::ItemDropEvent>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::ItemDropEvent value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            
            writer.WriteArrayHeader(9);
            writer.Write(value.characterHash);
            writer.Write(value.inventoryId);
            writer.Write(value.slotId);
            writer.Write(value.itemTemplateId);
            writer.Write(value.amountToDrop);
            writer.Write(value.fpm_posX);
            writer.Write(value.fpm_posY);
            writer.Write(value.fpm_posZ);
            writer.Write(value.parentEntityId);
        }

        public global::ItemDropEvent Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }
            else
            {
                options.Security.DepthStep(ref reader);

                
                var length = reader.ReadArrayHeader();
                var __characterHash__ = default(ulong);
                var __inventoryId__ = default(ulong);
                var __slotId__ = default(uint);
                var __itemTemplateId__ = default(ulong);
                var __amountToDrop__ = default(uint);
                var __fpm_posX__ = default(long);
                var __fpm_posY__ = default(long);
                var __fpm_posZ__ = default(long);
                var __parentEntityId__ = default(ulong);

                for (int i = 0; i < length; i++)
                {
                    switch (i)
                    {
                        case 0:
                            __characterHash__ = reader.ReadUInt64();
                            break;
                        case 1:
                            __inventoryId__ = reader.ReadUInt64();
                            break;
                        case 2:
                            __slotId__ = reader.ReadUInt32();
                            break;
                        case 3:
                            __itemTemplateId__ = reader.ReadUInt64();
                            break;
                        case 4:
                            __amountToDrop__ = reader.ReadUInt32();
                            break;
                        case 5:
                            __fpm_posX__ = reader.ReadInt64();
                            break;
                        case 6:
                            __fpm_posY__ = reader.ReadInt64();
                            break;
                        case 7:
                            __fpm_posZ__ = reader.ReadInt64();
                            break;
                        case 8:
                            __parentEntityId__ = reader.ReadUInt64();
                            break;
                        default:
                            reader.Skip();
                            break;
                    }
                }

                var ____result = new global::ItemDropEvent(__characterHash__, __inventoryId__, __slotId__, __itemTemplateId__, __amountToDrop__, __fpm_posX__, __fpm_posY__, __fpm_posZ__);
                if (length > 8)
                {
                    ____result.parentEntityId = __parentEntityId__;
                }
            
                reader.Depth--;
                return ____result;
            }
        }
    }

    public sealed class ItemMoveEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::ItemMoveEvent>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::ItemMoveEvent value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            
            writer.WriteArrayHeader(6);
            writer.Write(value.characterHash);
            writer.Write(value.inventoryIdOrigin);
            writer.Write(value.slotIdOrigin);
            writer.Write(value.inventoryIdTarget);
            writer.Write(value.slotIdTarget);
            writer.Write(value.lagCompDone);
        }

        public global::ItemMoveEvent Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }
            else
            {
                options.Security.DepthStep(ref reader);

                
                var length = reader.ReadArrayHeader();
                var __characterHash__ = default(ulong);
                var __inventoryIdOrigin__ = default(ulong);
                var __slotIdOrigin__ = default(uint);
                var __inventoryIdTarget__ = default(ulong);
                var __slotIdTarget__ = default(uint);
                var __lagCompDone__ = default(bool);

                for (int i = 0; i < length; i++)
                {
                    switch (i)
                    {
                        case 0:
                            __characterHash__ = reader.ReadUInt64();
                            break;
                        case 1:
                            __inventoryIdOrigin__ = reader.ReadUInt64();
                            break;
                        case 2:
                            __slotIdOrigin__ = reader.ReadUInt32();
                            break;
                        case 3:
                            __inventoryIdTarget__ = reader.ReadUInt64();
                            break;
                        case 4:
                            __slotIdTarget__ = reader.ReadUInt32();
                            break;
                        case 5:
                            __lagCompDone__ = reader.ReadBoolean();
                            break;
                        default:
                            reader.Skip();
                            break;
                    }
                }

                var ____result = new global::ItemMoveEvent(__characterHash__, __inventoryIdOrigin__, __slotIdOrigin__, __inventoryIdTarget__, __slotIdTarget__, __lagCompDone__);
            
                reader.Depth--;
                return ____result;
            }
        }
    }

    public sealed class ItemMoveItemBuffer2BufferEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::ItemMoveItemBuffer2BufferEvent>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::ItemMoveItemBuffer2BufferEvent value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            
            writer.WriteArrayHeader(6);
            writer.Write(value.characterHash);
            writer.Write(value.itemBufferEntityId_origin);
            writer.Write(value.itemBufferSlotId_origin);
            writer.Write(value.itemBufferEntityId_target);
            writer.Write(value.itemBufferSlotId_target);
            writer.Write(value.itemCountToMove);
        }

        public global::ItemMoveItemBuffer2BufferEvent Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }
            else
            {
                options.Security.DepthStep(ref reader);

                
                var length = reader.ReadArrayHeader();
                var __characterHash__ = default(ulong);
                var __itemBufferEntityId_origin__ = default(ulong);
                var __itemBufferSlotId_origin__ = default(uint);
                var __itemBufferEntityId_target__ = default(ulong);
                var __itemBufferSlotId_target__ = default(uint);
                var __itemCountToMove__ = default(uint);

                for (int i = 0; i < length; i++)
                {
                    switch (i)
                    {
                        case 0:
                            __characterHash__ = reader.ReadUInt64();
                            break;
                        case 1:
                            __itemBufferEntityId_origin__ = reader.ReadUInt64();
                            break;
                        case 2:
                            __itemBufferSlotId_origin__ = reader.ReadUInt32();
                            break;
                        case 3:
                            __itemBufferEntityId_target__ = reader.ReadUInt64();
                            break;
                        case 4:
                            __itemBufferSlotId_target__ = reader.ReadUInt32();
                            break;
                        case 5:
                            __itemCountToMove__ = reader.ReadUInt32();
                            break;
                        default:
                            reader.Skip();
                            break;
                    }
                }

                var ____result = new global::ItemMoveItemBuffer2BufferEvent(__characterHash__, __itemBufferEntityId_origin__, __itemBufferSlotId_origin__, __itemBufferEntityId_target__, __itemBufferSlotId_target__, __itemCountToMove__);
            
                reader.Depth--;
                return ____result;
            }
        }
    }

    public sealed class ItemMoveItemBufferEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::ItemMoveItemBufferEvent>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::ItemMoveItemBufferEvent value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            
            writer.WriteArrayHeader(7);
            writer.Write(value.characterHash);
            writer.Write(value.inventoryId);
            writer.Write(value.inventorySlotId);
            writer.Write(value.itemBufferEntityId);
            writer.Write(value.itemBufferSlotId);
            writer.Write(value.direction);
            writer.Write(value.itemCount);
        }

        public global::ItemMoveItemBufferEvent Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }
            else
            {
                options.Security.DepthStep(ref reader);

                
                var length = reader.ReadArrayHeader();
                var __characterHash__ = default(ulong);
                var __inventoryId__ = default(ulong);
                var __inventorySlotId__ = default(uint);
                var __itemBufferEntityId__ = default(ulong);
                var __itemBufferSlotId__ = default(uint);
                var __direction__ = default(uint);
                var __itemCount__ = default(uint);

                for (int i = 0; i < length; i++)
                {
                    switch (i)
                    {
                        case 0:
                            __characterHash__ = reader.ReadUInt64();
                            break;
                        case 1:
                            __inventoryId__ = reader.ReadUInt64();
                            break;
                        case 2:
                            __inventorySlotId__ = reader.ReadUInt32();
                            break;
                        case 3:
                            __itemBufferEntityId__ = reader.ReadUInt64();
                            break;
                        case 4:
                            __itemBufferSlotId__ = reader.ReadUInt32();
                            break;
                        case 5:
                            __direction__ = reader.ReadUInt32();
                            break;
                        case 6:
                            __itemCount__ = reader.ReadUInt32();
                            break;
                        default:
                            reader.Skip();
                            break;
                    }
                }

                var ____result = new global::ItemMoveItemBufferEvent(__characterHash__, __inventoryId__, __inventorySlotId__, __itemBufferEntityId__, __itemBufferSlotId__, __direction__, __itemCount__);
            
                reader.Depth--;
                return ____result;
            }
        }
    }

    public sealed class ItemQuickInsertEntityEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::ItemQuickInsertEntityEvent>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::ItemQuickInsertEntityEvent value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            
            writer.WriteArrayHeader(2);
            writer.Write(value.characterHash);
            writer.Write(value.targetEntityId);
        }

        public global::ItemQuickInsertEntityEvent Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }
            else
            {
                options.Security.DepthStep(ref reader);

                
                var length = reader.ReadArrayHeader();
                var __characterHash__ = default(ulong);
                var __targetEntityId__ = default(ulong);

                for (int i = 0; i < length; i++)
                {
                    switch (i)
                    {
                        case 0:
                            __characterHash__ = reader.ReadUInt64();
                            break;
                        case 1:
                            __targetEntityId__ = reader.ReadUInt64();
                            break;
                        default:
                            reader.Skip();
                            break;
                    }
                }

                var ____result = new global::ItemQuickInsertEntityEvent(__characterHash__, __targetEntityId__);
            
                reader.Depth--;
                return ____result;
            }
        }
    }

    public sealed class ItemQuickMoveEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::ItemQuickMoveEvent>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::ItemQuickMoveEvent value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            
            writer.WriteArrayHeader(5);
            writer.Write(value.characterHash);
            writer.Write(value.inventoryTargetId);
            writer.Write(value.inventoryOriginId);
            writer.Write(value.originSlotId);
            writer.Write(value.lagCompDone);
        }

        public global::ItemQuickMoveEvent Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }
            else
            {
                options.Security.DepthStep(ref reader);

                
                var length = reader.ReadArrayHeader();
                var __characterHash__ = default(ulong);
                var __inventoryTargetId__ = default(ulong);
                var __inventoryOriginId__ = default(ulong);
                var __originSlotId__ = default(uint);
                var __lagCompDone__ = default(bool);

                for (int i = 0; i < length; i++)
                {
                    switch (i)
                    {
                        case 0:
                            __characterHash__ = reader.ReadUInt64();
                            break;
                        case 1:
                            __inventoryTargetId__ = reader.ReadUInt64();
                            break;
                        case 2:
                            __inventoryOriginId__ = reader.ReadUInt64();
                            break;
                        case 3:
                            __originSlotId__ = reader.ReadUInt32();
                            break;
                        case 4:
                            __lagCompDone__ = reader.ReadBoolean();
                            break;
                        default:
                            reader.Skip();
                            break;
                    }
                }

                var ____result = new global::ItemQuickMoveEvent(__characterHash__, __inventoryTargetId__, __inventoryOriginId__, __originSlotId__, __lagCompDone__);
            
                reader.Depth--;
                return ____result;
            }
        }
    }

    public sealed class ItemQuickTakeEntityEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::ItemQuickTakeEntityEvent>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::ItemQuickTakeEntityEvent value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            
            writer.WriteArrayHeader(2);
            writer.Write(value.characterHash);
            writer.Write(value.targetEntityId);
        }

        public global::ItemQuickTakeEntityEvent Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }
            else
            {
                options.Security.DepthStep(ref reader);

                
                var length = reader.ReadArrayHeader();
                var __characterHash__ = default(ulong);
                var __targetEntityId__ = default(ulong);

                for (int i = 0; i < length; i++)
                {
                    switch (i)
                    {
                        case 0:
                            __characterHash__ = reader.ReadUInt64();
                            break;
                        case 1:
                            __targetEntityId__ = reader.ReadUInt64();
                            break;
                        default:
                            reader.Skip();
                            break;
                    }
                }

                var ____result = new global::ItemQuickTakeEntityEvent(__characterHash__, __targetEntityId__);
            
                reader.Depth--;
                return ____result;
            }
        }
    }

    public sealed class ItemStackSplitEventFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::ItemStackSplitEvent>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::ItemStackSplitEvent value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            
            writer.WriteArrayHeader(6);
            writer.Write(value.characterHash);
            writer.Write(value.inventoryIdOrigin);
            writer.Write(value.slotIdOrigin);
            writer.Write(value.inventoryIdTarget);
            writer.Write(value.slotIdTarget);
            writer.Write(value.movedStackSize);
        }

        public global::ItemStackSplitEvent Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }
            else
            {
                options.Security.DepthStep(ref reader);

                
                var length = reader.ReadArrayHeader();
                var __characterHash__ = default(ulong);
                var __inventoryIdOrigin__ = default(ulong);
                var __slotIdOrigin__ = default(uint);
                var __inventoryIdTarget__ = default(ulong);
                var __slotIdTarget__ = default(uint);
                var __movedStackSize__ = default(uint);

                for (int i = 0; i < length; i++)
                {
                    switch (i)
                    {
                        case 0:
                            __characterHash__ = reader.ReadUInt64();
                            break;
                        case 1:
                            __inventoryIdOrigin__ = reader.ReadUInt64();
                            break;
                        case 2:
                            __slotIdOrigin__ = reader.ReadUInt32();
                            break;
                        case 3:
                            __inventoryIdTarget__ = reader.ReadUInt64();
                            break;
                        case 4:
                            __slotIdTarget__ = reader.ReadUInt32();
                            break;
                        case 5:
                            __movedStackSize__ = reader.ReadUInt32();
                            break;
                        default:
                            reader.Skip();
                            break;
                    }
                }

                var ____result = new global::ItemStackSplitEvent(__characterHash__, __inventoryIdOrigin__, __slotIdOrigin__, __inventoryIdTarget__, __slotIdTarget__, __movedStackSize__);
            
                reader.Depth--;
                return ____result;
            }
        }
    }

    public sealed class LightDataSystemControlsFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::LightDataSystemControls>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::LightDataSystemControls value, global::MessagePack.MessagePackSerializerOptions options)
        {
            var formatterResolver = options.Resolver;
            writer.WriteArrayHeader(4);
            formatterResolver.GetFormatterWithVerify<global::IOBool>().Serialize(ref writer, value.sleepStateCondition_isEnabled, options);
            writer.Write(value.dsOperator);
            writer.Write(value.leftSlot);
            writer.Write(value.rightSlot);
        }

        public global::LightDataSystemControls Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                throw new global::System.InvalidOperationException("typecode is null, struct not supported");
            }
            
            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            var length = reader.ReadArrayHeader();
            var ____result = new global::LightDataSystemControls();

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        ____result.sleepStateCondition_isEnabled = formatterResolver.GetFormatterWithVerify<global::IOBool>().Deserialize(ref reader, options);
                        break;
                    case 1:
                        ____result.dsOperator = reader.ReadByte();
                        break;
                    case 2:
                        ____result.leftSlot = reader.ReadInt32();
                        break;
                    case 3:
                        ____result.rightSlot = reader.ReadInt32();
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
}
