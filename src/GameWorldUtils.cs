/*
 * Sets global shader values for shadow strength, shadow direction and a half-transparent black
 * shadow color.
 */
using UnityEngine;

public static class GameWorldUtils
{
    //------------------------------------------------------------
    public static void SetDefaultShadowMap()
    {
        Shader.SetGlobalFloat("_ShadowStrength", 0.5f);
        Shader.SetGlobalVector("_ShadowDirection", new Vector4(0.3f, -1f, 0.2f, 0f));
        Shader.SetGlobalColor("_ShadowColor", new Color(0f, 0f, 0f, 0.5f));
    }
}
