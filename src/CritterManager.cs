/*
 * On the host, starts the SpawnTestCritters coroutine once more than a second has passed since
 * Start; the coroutine sets the spawned flag and waits for the end of the frame. SpawnCritter
 * instantiates a template at a position with no rotation and keeps the template's name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CritterManager : MonoBehaviour
{
    private static CritterManager singleton;

    public static void Init()
    {

    }

    public CritterController[] critterTemplates;

    private List<CritterController> critters = new List<CritterController>();

    private float initializationTime;
    private bool spawnedTestCritters = false;

    void Start()
    {
        this.initializationTime = Time.time;
    }

    IEnumerator SpawnTestCritters()
    {
        this.spawnedTestCritters = true;

        yield return new WaitForEndOfFrame();
    }

    CritterController SpawnCritter(CritterController critterTemplate, Vector3 position)
    {
        var critter = Instantiate(critterTemplate, position, Quaternion.identity);
        // Resetting the name removes the "(Clone)" suffix that Instantiate adds.
        critter.name = critterTemplate.name;
        return critter;
    }

    void Update()
    {
        // StartCoroutine runs the coroutine up to its first yield at once, so the flag is already
        // set by the next Update and the coroutine starts only once.
        if(this.spawnedTestCritters == false && (Time.time - initializationTime) > 1f && GameRoot.IsHostMode)
        {
            StartCoroutine(this.SpawnTestCritters());
        }
    }
}
