using UnityEngine;
using UnityEngine.UI;

using TMPro;

public class UIText_PotHelper : MonoBehaviour
{
    public TextMeshProUGUI tmp;
    public string potIdentifier = "";
    public bool toUpper = false;

    /// <summary>
    /// Fills the text once from the translation table, in uppercase if requested; an empty
    /// identifier leaves the text as is.
    /// </summary>
    void Awake()
    {
        if (potIdentifier != "")
        {
            tmp.SetText(!toUpper ? POT_texts.getString(GameRoot.generateStringHash64(potIdentifier)) : POT_texts.getString(GameRoot.generateStringHash64(potIdentifier)).ToUpper(), true);
        }

        Destroy(this); // We only need this to run once on startup, so we remove it entirely afterward
    }
}
