/*
 * Init replaces the static instance with a new one on each call.
 */
using UnityEngine;

public class RecipeCopyToolManager {
    static RecipeCopyToolManager singleton = null;

    public static void Init() {
        singleton = new RecipeCopyToolManager();
    }
}
