/*
 * Forwards this system's editor drawing to AssetProcessorManager's static DrawEditor method.
 */
namespace RENMETIX
{
	public sealed class AssetProcessorManagerInspectorSystem : SystemManager.System
	{
		public override void DrawEditor(EditorGUI gui)
		{
			AssetProcessorManager.DrawEditor(gui);
		}
	}
}
