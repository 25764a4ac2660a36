using System.Collections.Generic;
using UnityEngine;

/*
 * Used to intermediately handle the input that has been given from the Player
 * This class is used rather than accessing the key input directly. 
 * This allows player motion to queue the same movement commands externally, and for movement commands to be given through AI.
*/
public class InputProxy : MonoBehaviour
{
    public RenderCharacter renderCharacter;
    
    /*
     * Used by Forward...Crouch
     */
    public enum eKey
    {
        FORWARD,
        BACK,
        RIGHT,
        LEFT,
        JUMP,
        SPRINT,
        CROUCH,
    }

    // Each index corresponds to eKey by default...
    int[] isKeyDown = new int[64];
    /// <summary>
    /// Indexed by key id, which must be below 64; a larger id throws.
    /// </summary>
    int[] isKeyUp = new int[64];
    int[] isKeyPressed = new int[64];

    List<int> list_keyPressToUnset = new List<int>();



    // Update is called once per frame
    void Update()
    {
        // Down and up flags last only one frame. Released keys stay pressed until the next Update
        // clears them, so a press and release within one frame is still seen.
        System.Array.Clear(isKeyDown, 0, isKeyDown.Length);
        System.Array.Clear(isKeyUp, 0, isKeyUp.Length );
        foreach (int keyid in list_keyPressToUnset)
        {
            isKeyPressed[keyid] = 0;
        }
        list_keyPressToUnset.Clear();
    }

    public void queryKeyUp(int keyTypeId)
    {
        if (outputLog)
        {
            Debug.Log(System.DateTime.UtcNow.ToString() + " [UP] queryKey:" + keyTypeId);
        }

        isKeyUp[keyTypeId] = 1;

        list_keyPressToUnset.Add(keyTypeId);

    }

    public void queryKeyDown(int keyTypeId)
    {
        if (outputLog)
        {
            Debug.Log(System.DateTime.UtcNow.ToString() + " [DOWN] queryKey:" + keyTypeId);
        }


        isKeyDown[keyTypeId] = 1;
        isKeyPressed[keyTypeId] = 1;
    }    

    public bool getKeyPressed( eKey keyTypeId )
    {
        return isKeyPressed[(int)keyTypeId] == 1;
    }

    public bool outputLog = false;

    public void keyUpAll()
    {
        // Each held key is released locally and the release is relayed to the other players, so no
        // key stays stuck for them.
        for (int i = 0; i < 64; i++)
        {
            if (isKeyPressed[i] == 1)
            {
                queryKeyUp(i);
                GameRoot.initInputRelay(false, i, renderCharacter.relatedCharacter);
            }
        }
    }
}
