/*
 * Groups every BuildableObjectTemplate asset by the runtime type of the BuildableObjectGO on its
 * prefab. It then draws one editor tree node per type, listing each template next to its prefab.
 */
using System.Collections.Generic;
using RENMETIX;

[AddSystemToEditor]
public sealed class BuildableObjectsByTypeSystem : RENMETIX.SystemManager.System
{
    /// <summary>
    /// Null until the first draw builds it; after that it is reused, so templates loaded later are
    /// not picked up.
    /// </summary>
    private Dictionary<System.Type, List<BuildableObjectTemplate>> typeToBotList = null;

    private void initializeTypeToBotList()
    {
        if (typeToBotList != null)
        {
            return;
        }

        typeToBotList = new Dictionary<System.Type, List<BuildableObjectTemplate>>();

        AssetManager.initialize();
        foreach (var kvp in AssetManager.getAllAssetsOfType<BuildableObjectTemplate>())
        {
            BuildableObjectTemplate bot = kvp.Value;

            if (!bot.prefabOnDisk.TryGetComponent(out BuildableObjectGO botgo))
            {
                // Skips this template only; later templates are still grouped.
                continue;
            }

            // Uses the runtime type, so templates whose prefabs use different subclasses land in
            // separate groups.
            System.Type botType = botgo.GetType();
            if (!typeToBotList.TryGetValue(botType, out var list))
            {
                list = new List<BuildableObjectTemplate>();
                typeToBotList[botType] = list;
            }
            
            list.Add(bot);
        }
        
    }

    public override void DrawEditor(EditorGUI gui)
    {
        initializeTypeToBotList();

        foreach (var kvp in typeToBotList)
        {
            var type = kvp.Key;
            var botList = kvp.Value;

            gui.TreeNode(type.Name, () =>
            {
                foreach (var bot in botList)
                {
                    using (gui.AutoHorizontal())
                    {
                        // The 40-unit space indents each row under its tree node.
                        gui.Space(40);
                        gui.Object(bot);
                        gui.Space(10);
                        gui.Object(bot.prefabOnDisk);
                    }
                }
            });
        }
    }
}
