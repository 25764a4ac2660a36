using System;

namespace RENMETIX
{
	/// <summary>
	/// Keeps a type or member that is only reached through reflection from being stripped. The
	/// attributes read by reflection derive from it, so they are kept too.
	/// </summary>
	[AttributeUsage(AttributeTargets.All, Inherited = false)]
	public class NoStrip : Attribute
	{
	}

	/// <summary>
	/// A system class the game world creates for every game, client or server
	/// (SystemManager.AddSystemsWithAttribute).
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = false)]
	public sealed class AddSystemToGameSimulation : Attribute
	{
	}

	/// <summary>
	/// A system class the game world creates except on a dedicated server.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = false)]
	public sealed class AddSystemToGameClient : Attribute
	{
	}

	/// <summary>
	/// A system class created in the main menu.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = false)]
	public sealed class AddSystemToMainMenu : Attribute
	{
	}

	/// <summary>
	/// An editor system class, created in the game world and in the main menu.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = false)]
	public sealed class AddSystemToEditor : Attribute
	{
	}

	/// <summary>
	/// An asset processor class the asset processor manager creates at start
	/// (AssetProcessorManager.AddProcessorsWithAttribute).
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddProcessorToManager : Attribute
	{
	}

	/// <summary>
	/// A field the game's own serialization leaves out, as it only refers to what is looked up
	/// again on load.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class DoNotSerializeAttribute : Attribute
	{
	}
}
