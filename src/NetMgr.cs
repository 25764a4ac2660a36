/*
 * Turns reflected methods with zero, one or two parameters into typed delegates that can be called
 * with arguments read from a binary stream. Each subclass binds a MethodInfo to its private
 * Callback delegate: static methods in the constructor, instance methods later through
 * createMethodCallback with a target. dispatch reads the arguments with ParameterParser instances
 * and invokes the bound delegate.
 */
using System.IO;
using System.Reflection;
using MessagePack;
using MessagePack.Resolvers;
using UnityEngine;
using UnityEngine.Scripting;
using Debug = UnityEngine.Debug;

/// <summary>
/// Lets dispatchers of any arity be held and invoked through one base type without knowing their
/// parameter types.
/// </summary>
internal abstract class RPCDispatcher
{
    public abstract void dispatch(BinaryReader reader);

    public abstract void createMethodCallback(object target, MethodInfo method);

    public abstract void clearCallback();
}

internal class RPCDispatcher_Params0 : RPCDispatcher
{
    /// <summary>
    /// [Preserve] keeps this constructor from Unity's code stripping, which matters when it is
    /// reached only through reflection. For an instance method, cb stays null until
    /// createMethodCallback supplies a target.
    /// </summary>
    [Preserve]
    public RPCDispatcher_Params0(MethodInfo method)
    {
        if (method.IsStatic)
        {
            cb = (Callback) method.CreateDelegate(typeof(Callback));
        }
    }

    /// <summary>
    /// Replaces any earlier binding; CreateDelegate throws if the method's signature does not match
    /// Callback.
    /// </summary>
    public override void createMethodCallback(object target, MethodInfo method)
    {
        cb = (Callback) method.CreateDelegate(typeof(Callback), target);
    }

    public override void clearCallback()
    {
        cb = null;
    }

    public override void dispatch(BinaryReader reader)
    {
        cb();
    }

    private Callback cb;

    private delegate void Callback();
}

internal class RPCDispatcher_Params1<T0> : RPCDispatcher
{
    [Preserve]
    public RPCDispatcher_Params1(MethodInfo method)
    {
        if (method.IsStatic)
        {
            cb = (Callback) method.CreateDelegate(typeof(Callback));
        }

        this.parser0 = ParameterParser<T0>.createParser();
    }

    public override void createMethodCallback(object target, MethodInfo method)
    {
        cb = (Callback) method.CreateDelegate(typeof(Callback), target);
    }

    public override void clearCallback()
    {
        cb = null;
    }

    public override void dispatch(BinaryReader reader)
    {
        cb(parser0.parse(reader));
    }

    private Callback cb;

    private ParameterParser<T0> parser0;

    private delegate void Callback(T0 p0);
}

internal class RPCDispatcher_Params2<T0, T1> : RPCDispatcher
{
    [Preserve]
    public RPCDispatcher_Params2(MethodInfo method)
    {
        if (method.IsStatic)
        {
            cb = (Callback) method.CreateDelegate(typeof(Callback));
        }

        this.parser0 = ParameterParser<T0>.createParser();
        this.parser1 = ParameterParser<T1>.createParser();
    }

    public override void createMethodCallback(object target, MethodInfo method)
    {
        cb = (Callback) method.CreateDelegate(typeof(Callback), target);
    }

    public override void clearCallback()
    {
        cb = null;
    }

    public override void dispatch(BinaryReader reader)
    {
        // C# evaluates arguments left to right, so parser0 consumes its bytes before parser1, and
        // the stream must hold the values in parameter order.
        cb(parser0.parse(reader), parser1.parse(reader));
    }

    private Callback cb;

    private ParameterParser<T0> parser0;
    private ParameterParser<T1> parser1;

    private delegate void Callback(T0 p0, T1 p1);
}
