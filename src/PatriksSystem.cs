/*
 * Adds an editor tree that lists every buildable object template that must sit on a foundation.
 * The template list is fetched from the asset manager the first time the tree's contents are drawn
 * and cached after that.
 */
using RENMETIX;
using System.Collections.Concurrent;
using System.Linq;
using UnityEngine;

public class PatriksSystem : SystemManager.System
{
   BuildableObjectTemplate[] bots;

   public override void DrawEditor(EditorGUI gui)
   {
      gui.TreeNode("Requires Foundation", () =>
      {
         if (bots == null)
            bots = AssetManager.getAllAssetsOfType<BuildableObjectTemplate>().Values.ToArray();
         foreach (var bot in bots)
         {
            if (bot.hasToBeOnFoundation)
            {
               var key = bot;
               gui.Object(bot.name, key);
            }
         }
      });
   }
}
