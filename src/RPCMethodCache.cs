/*
 * Scans assembly types for methods carrying FoundryRPC and gives each accepted method a ushort id.
 * A method is accepted only if its attributes can be read, it is static or declared by a system
 * type, it has at most four parameters, and its type-name, method-name and parameter-count key is
 * unseen. Accepted methods are sorted by that key before numbering, and each is recorded in
 * rpcMethodToIdDict and announced through rpcAdded. The id counter and the name set persist across
 * ProcessAssembly calls, so ids keep rising and duplicates are rejected across assemblies.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using System.Diagnostics;
using UnityEngine.Scripting;

[RENMETIX.NoStrip]
public class RPCMethodCache : RENMETIX.AssemblyProcessor
{
    /// <summary>
    /// Called once per newly assigned id; methods numbered before a handler subscribed reach it
    /// only through GetRPCMethodToIdDict.
    /// </summary>
    public System.Action<ushort, MethodInfo> rpcAdded;

    /// <summary>
    /// This parses the entire set of code for functions with the RPC attribute.
    /// </summary>
    public override void ProcessAssembly(Assembly assembly, Type[] types)
    {
        var rpcs = new List<MethodInfo>();
        // Find all methods with the rpc attribute
        foreach (var type in types)
        {
            var methods = type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
            foreach (var method in methods)
            {
                try
                {
                    if(method.GetCustomAttribute(typeof(FoundryRPC), true) == null)
                       continue;
                }
                catch(Exception e)
                {
                    UnityEngine.Debug.LogWarning(string.Format("Exception occured when accessing attributes for method {0}.{1}. Exception: {2}", method.DeclaringType.Name, method.Name, e));
                    continue;
                }

                if(!method.IsStatic && typeof (RENMETIX.SystemManager.System).IsAssignableFrom(method.DeclaringType) == false)
                {
                    UnityEngine.Debug.LogError(string.Format("Function '{0}' must be static or be a a member of a system to be used as an RPC.", method.Name));
                    continue;
                }

                if(method.GetParameters().Length > 4)
                {
                    UnityEngine.Debug.LogError(string.Format("RPCs only support up to {{MAX_NUM_RPC_PARAMETERS}} parameters."));
                    continue;
                }

                // The key uses the type's short name, so same-named types in different namespaces
                // count as duplicates.
                if(!methodNames.Add(getMethodName(method)))
                {
                    UnityEngine.Debug.LogError("Duplicate RPCS with same name and number of parameters detected: " + getMethodName(method));
                    continue;   
                }
   
                rpcs.Add(method);
            }
        }

        // Sorting by key makes the ids within one batch independent of the order reflection
        // returns methods.
        rpcs = rpcs.OrderBy(x => getMethodName(x)).ToList();

        // Assign a unique id to each rpc!
        foreach(var rpc in rpcs)
        {
            // Ids start at 1 and stop before ushort.MaxValue, so the highest id handed out is
            // 65534 and 0 is never assigned.
            if(nextRpcId == ushort.MaxValue)
            {
                UnityEngine.Debug.LogError(string.Format("Maximum of {0} rpcs reached.", ushort.MaxValue));
                continue;
            }

            ushort id = nextRpcId++;
            rpcMethodToIdDict[rpc] = id;
            if(rpcAdded != null)
                rpcAdded(id, rpc);
        }
    }

    /// <summary>
    /// For example, Player.Move with two parameters gives "Player.Move.2".
    /// </summary>
    static string getMethodName(MethodInfo method)
    {
        return string.Format("{0}.{1}.{2}", method.DeclaringType.Name, method.Name, method.GetParameters().Length);
    }
    
    public Dictionary<MethodInfo, ushort> GetRPCMethodToIdDict()
    {
        return rpcMethodToIdDict;
    }

    ushort nextRpcId = 1;
    HashSet<string> methodNames = new HashSet<string>();
    Dictionary<MethodInfo, ushort> rpcMethodToIdDict = new Dictionary<MethodInfo, ushort>();
}
