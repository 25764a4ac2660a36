/*
 * Reuses instances of one prefab. Instances wait under an inactive container in a queue: getObject
 * takes from the front, and returnObject puts them back at the end. The pool is filled to initSize
 * after loading and topped up one object at a time through regenerate. Counters track objects
 * handed out and objects created on demand for the editor view. Pools come either from a scene
 * with serialized fields, or from CreateNewObjectPool followed by initDynamically.
 */
using System.Collections.Generic;
using System.Linq;
using RENMETIX;
using C3.Profiling;
using UnityEngine;

public class GameObjectPool : MonoBehaviour
{
    [SerializeField]
    private GameObject prefabToPool;
    [SerializeField]
    private GameObject container;
    [SerializeField]
    private int initSize;
    [SerializeField]
    private bool enableRegeneration;

    public static GameObjectPool CreateNewObjectPool(GameObject prefabToPool, int initSize, bool enableRegeneration)
    {
        var container = Instantiate(ResourceDB.gameObjectPool); //hardcoded, yes, but needs deal. This can be done if the Prefab is a Resource. But Dynamically lanching pools shouldn't be a runtime thing anyway
        var newObjectPool = container.GetComponent<GameObjectPool>();
        newObjectPool.initDynamically(prefabToPool, initSize, enableRegeneration);
        return newObjectPool;
    }

    public void initDynamically(GameObject prefabToPool, int initSize, bool enableRegeneration) {
        if(this.prefabToPool != null) { //Dynamic pool can't repurposed
            UnityEngine.Debug.LogError("wrong usage!");
            return;
        }
        this.prefabToPool = prefabToPool;
        this.initSize = initSize;
        this.enableRegeneration = enableRegeneration;
        
        profilerMarker = new ProfilerMarker(prefabToPool.name);
    }
    
    private void Awake()
    {
        // Pools made by CreateNewObjectPool have no prefab yet when Awake runs, so their marker is
        // created in initDynamically instead.
        if (prefabToPool != null) {
            profilerMarker = new ProfilerMarker(prefabToPool.name);
        }

        // Instances parented to this inactive container stay inactive in the hierarchy.
        container.SetActive(false);
    }

    private LinkedList<GameObject> list_objectsAvailable = new LinkedList<GameObject>();

    int numberAllocated = 0;
    int numberOfUnpooledAllocations = 0;

    ProfilerMarker profilerMarker;

    public GameObject getObject() {
        numberAllocated++;

        // An empty pool instantiates one extra object on the spot and counts it as unpooled.
        if(list_objectsAvailable.Count == 0) {
            instantiateNewObjectAndAddItToPool();
            numberOfUnpooledAllocations++;
        }

        GameObject obj = list_objectsAvailable.First.Value;
        list_objectsAvailable.RemoveFirst();
        // The returned object is still a child of the inactive container. The caller must reparent
        // it for it to become active in the hierarchy.
        return obj;
    }

    public void returnObject(GameObject go) {
        numberAllocated--;

        go.transform.SetParent(container.transform, false); // moves the object as well
        list_objectsAvailable.AddLast(go);
    }


    public void fillPoolToInitSize() {
        using (profilerMarker.Auto()) {
            // Tops up from the current count, e.g. 3 available with initSize 10 adds 7 objects.
            for (int i = list_objectsAvailable.Count; i < initSize; i++) {
                instantiateNewObjectAndAddItToPool();
            }
        }
    }

    public void debugFillPool() {
        using (profilerMarker.Auto()) {
            // Adds initSize more objects, regardless of how many are already available.
            for (int i = 0; i < initSize; i++) {
                instantiateNewObjectAndAddItToPool();
            }
        }
    }

    void instantiateNewObjectAndAddItToPool() {
        GameObject newObj = Instantiate(prefabToPool, container.transform);
        list_objectsAvailable.AddLast(newObj);
    }

    public bool regenerate() {
        // Returning true means nothing was created. Returning false means one object was added,
        // which GameObjectPoolSystem uses to stop after a single instantiation.
        if (!enableRegeneration) return true;
        if (list_objectsAvailable.Count >= initSize) return true; //pool is full

        instantiateNewObjectAndAddItToPool();
        return false;
    }


    public void drawEditor( EditorGUI gui ) {
        gui.Text( prefabToPool.name ); //for instantiated_pools this is confusing
        using( gui.AutoIndent()) {
            gui.Text( string.Format("Allocated:{0}",numberAllocated));
            gui.Text( string.Format( "Unpooled Allocations:{0}", numberOfUnpooledAllocations ));
            gui.Text( string.Format( "Available:{0}", list_objectsAvailable.Count ));
        }
    }
}
