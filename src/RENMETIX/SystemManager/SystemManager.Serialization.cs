using System.Collections.Generic;
using System.IO;

namespace RENMETIX
{
	public partial class SystemManager
	{
		/// <summary>
		/// Writes which systems the world holds, in order. The systems save their own data on
		/// OnSaveGame.
		/// </summary>
		public void Serialize(Stream stream)
		{
			using (var writer = new BinaryWriter(stream, global::System.Text.Encoding.UTF8, leaveOpen: true))
			{
				writer.Write(m_systems.Count);
				foreach (System system in m_systems)
				{
					writer.Write(system.GetType().FullName);
				}
			}
		}

		/// <summary>
		/// Reads what Serialize wrote and warns about each saved system this world no longer holds.
		/// </summary>
		public void load(Stream stream, Dictionary<HashId, byte[]> serializedSections)
		{
			var names = new HashSet<string>();
			foreach (System system in m_systems)
			{
				names.Add(system.GetType().FullName);
			}

			using (var reader = new BinaryReader(stream, global::System.Text.Encoding.UTF8, leaveOpen: true))
			{
				int count = reader.ReadInt32();
				for (int i = 0; i < count; ++i)
				{
					string name = reader.ReadString();
					if (!names.Contains(name))
					{
						Dbg.LogWarning("Savegame holds system " + name + ", which is not in the world.");
					}
				}
			}
		}
	}
}
