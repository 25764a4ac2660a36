/*
 * Finds NetVar fields on each MonoBehaviour of a ghost by reflection and wraps each in a channel
 * that records the value and, on playback, sets the later key frame's value without interpolation.
 * Field lists are cached per component type so reflection runs once per type.
 */
using System;
using System.Collections.Generic;
using Unity.Collections.LowLevel.Unsafe;
using UnityEngine;

internal class NetVarDef {
  public NetVarDef(System.Reflection.FieldInfo fieldInfo) {
    this.fieldInfo = fieldInfo;
  }
  
  public System.Reflection.FieldInfo fieldInfo { get; private set; }
}

public static class NetworkGhostNetVarChannels {

  /// <summary>
  /// Reused Activator argument array: index 0 holds the NetVar, index 1 holds isPlayingBack.
  /// </summary>
  private static object[] netVarChannelConstructorParameters = new object[2];
  
  
  private class NetVarChannel<NetVarType> : NetworkGhostChannel<NetVarChannel<NetVarType>.KeyFrame> {
    public struct KeyFrame {
      public NetVarType value;
    }
    private NetVar<NetVarType> netVar;

    public NetVarChannel(NetVar<NetVarType> netVar, bool isPlayingBack) : base(isPlayingBack) {
      this.netVar = netVar;
    }

    protected override KeyFrame Record() {
      var kf = new KeyFrame {
        value = netVar.Get()
      };
      
      return kf;
    }

    protected override void Playback(KeyFrame f0, KeyFrame f1, float frameLerp) {
      // Snaps to f1 instead of lerping; since NetVar.Set ignores equal values, onValueChanged
      // fires only when the played-back value changes.
      netVar.Set(f1.value);
    }
  }

  // Cache to avoid continuous allocs when registering ghost channels.
  private static List<MonoBehaviour> components = new List<MonoBehaviour>();
  private static Dictionary<System.Type, List<NetVarDef>> netVarDefsPerComponentType = new Dictionary<System.Type, List<NetVarDef>>();
  
  public static void registerChannels(NetworkGhost ghost, NetworkGhostChannelGroup channelGroup) {
    components.Clear();
    // The shared list is cleared first because GetComponents fills it with this ghost's
    // components.
    ghost.GetComponents(components);
    foreach (var m in components) {
      List<NetVarDef> netVarDefs;
      if (!netVarDefsPerComponentType.TryGetValue(m.GetType(), out netVarDefs)) {
        netVarDefs = new List<NetVarDef>();
        // Includes private instance fields, so NetVars need not be public to be replicated.
        foreach (var fieldInfo in m.GetType().GetFields(System.Reflection.BindingFlags.Instance |
                                                        System.Reflection.BindingFlags.Public |
                                                        System.Reflection.BindingFlags.NonPublic |
                                                        System.Reflection.BindingFlags.FlattenHierarchy)) {

          // Only pull out NetVars
          if (typeof(NetVar).IsAssignableFrom(fieldInfo.FieldType)) {
            // Matches every NetVar<T> field, because each derives from the non-generic NetVar.
            netVarDefs.Add(new NetVarDef(fieldInfo));
          }
        }

        netVarDefsPerComponentType[m.GetType()] = netVarDefs;
      }

      foreach (var netVarDef in netVarDefs) {
        // Reads the type argument, e.g. a NetVar<float> field gives float and a
        // NetVarChannel<float> channel.
        var genericType = netVarDef.fieldInfo.FieldType.GetGenericArguments()[0];

        var channelType = typeof(NetVarChannel<>).MakeGenericType(genericType);

        // Reads the field's current NetVar instance, so the channel records and plays back that
        // object.
        var netVar = netVarDef.fieldInfo.GetValue(m);
        
        // reuse this list, otherwise we generate garbage for every NetVar.
        netVarChannelConstructorParameters[0] = netVar;
        netVarChannelConstructorParameters[1] = ghost.isPlayingBack;
        
        var channel = (NetworkGhostChannel) System.Activator.CreateInstance(channelType, netVarChannelConstructorParameters);
        
        channelGroup.RegisterChannel(channel);
      }
    }
  }
}
