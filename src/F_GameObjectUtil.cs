/*
 * Creates copies of a prefab that start inactive. Each copy is instantiated under a hidden,
 * inactive holder, switched off, and only then moved to the requested parent (or the scene root
 * when it is null), so it is never active while being created.
 */
using UnityEngine;

public static class F_GameObjectUtil {
    public static T InstantiateDisabled<T>(T prefabCmp, Transform parent = null) where T: Component {
        Init();
        T newInstance = GameObject.Instantiate( prefabCmp, disabledParent );
        newInstance.gameObject.SetActive( false );
        newInstance.transform.parent = parent;
        return newInstance;
    }
    public static GameObject InstantiateDisabled( GameObject prefab, Transform parent = null ) {
        Init();
        GameObject newInstance = GameObject.Instantiate( prefab, disabledParent );
        newInstance.SetActive( false );
        newInstance.transform.parent = parent;
        return newInstance;
    }

    static void Init() {
        if (disabledParent == null) {
            disabledParent = new GameObject("FoundryGameObject_DisabledParent").transform;
            disabledParent.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Created by Init on first use. A destroyed holder compares equal to null, so Init recreates
    /// it.
    /// </summary>
    private static Transform disabledParent;

}
