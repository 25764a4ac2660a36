/*
 * Pushes a configured list of named values into global shader properties when the component is
 * enabled or UpdateGlobalShaderProperties is called, so every material reading those globals sees
 * them.
 */
using UnityEngine;

public class GlobalShaderModifier : MonoBehaviour
{
    /// <summary>
    /// One global shader property. Only the value field matching VariableType is used; the others
    /// are ignored.
    /// </summary>
    [System.Serializable]
    public struct tGlobalShaderTweakable
    {
        public enum eType
        {
            FLOAT = 0,
            INT = 1,
            COLOR = 2,
            VECTOR = 3,
            TEXTURE = 4
        }

        public string VariableName;
        public eType VariableType;
        public float floatValue;
        public int intValue;
        public Color colorValue;
        public Vector4 vectorValue;
        public Texture textureValue;
    }

    public tGlobalShaderTweakable[] globalShaderTweakables;

    /// <summary>
    /// Runs again on every enable, so values overwritten by other code come back when the object is
    /// toggled.
    /// </summary>
    public void OnEnable()
    {
        UpdateGlobalShaderProperties();
    }

    public void UpdateGlobalShaderProperties()
    {
        tGlobalShaderTweakable[] array = globalShaderTweakables;
        for (int i = 0; i < array.Length; i++)
        {
            tGlobalShaderTweakable tGlobalShaderTweakable = array[i];
            // Entries without a name are skipped rather than set.
            if (string.IsNullOrEmpty(tGlobalShaderTweakable.VariableName))
            {
                continue;
            }
            // An eType value outside the five cases falls through and sets nothing.
            switch (tGlobalShaderTweakable.VariableType)
            {
                case tGlobalShaderTweakable.eType.FLOAT:
                    Shader.SetGlobalFloat(tGlobalShaderTweakable.VariableName, tGlobalShaderTweakable.floatValue);
                    break;
                case tGlobalShaderTweakable.eType.INT:
                    Shader.SetGlobalInt(tGlobalShaderTweakable.VariableName, tGlobalShaderTweakable.intValue);
                    break;
                case tGlobalShaderTweakable.eType.COLOR:
                    Shader.SetGlobalColor(tGlobalShaderTweakable.VariableName, tGlobalShaderTweakable.colorValue);
                    break;
                case tGlobalShaderTweakable.eType.VECTOR:
                    Shader.SetGlobalVector(tGlobalShaderTweakable.VariableName, tGlobalShaderTweakable.vectorValue);
                    break;
                case tGlobalShaderTweakable.eType.TEXTURE:
                    Shader.SetGlobalTexture(tGlobalShaderTweakable.VariableName, tGlobalShaderTweakable.textureValue);
                    break;
            }
        }
    }
}
