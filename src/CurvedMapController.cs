/*
 * Drives the global world-curve shader values from a texture as the object moves along Z. Append
 * loads the texture and attaches the controller only when it exists. Every frame, the object's Z
 * position is mapped onto the texture's vertical axis, and the red and green channels become the X
 * and Z curve values.
 */
using UnityEngine;

public class CurvedMapController : MonoBehaviour
{
    private Texture2D mCurvedMapTex;
    private int mGlobalWorldCurvedX_ID;
    private int mGlobalWorldCurvedZ_ID;
    private Transform mSelfTrans;
    private float mSampleFactor;

    public static void Append(GameObject node, string curvedMap, float mapLength)
    {
        var curvedMapTex = Resources.Load<Texture2D>(curvedMap);
        if (curvedMapTex)
        {
            node.AddComponent<CurvedMapController>().Init(curvedMapTex, mapLength);
        }
    }

    private void Init(Texture2D tex2d, float mapLength)
    {
        // The length is clamped to at least 1, so a zero or negative length cannot divide by zero.
        // For a length of 1000, z = 250 samples v = 0.25.
        mSampleFactor = 1.0f / Mathf.Max(1.0f, mapLength);
        mCurvedMapTex = tex2d;
        mGlobalWorldCurvedX_ID = Shader.PropertyToID("_Global_WorldCurved_X");
        mGlobalWorldCurvedZ_ID = Shader.PropertyToID("_Global_WorldCurved_Z");
        mSelfTrans = transform;
    }

    //-----------------UNITY DELEGATE--------------
    void Update()
    {
        Color curColor = mCurvedMapTex.GetPixelBilinear(0.5f, mSelfTrans.position.z * mSampleFactor);
        // Channel values in 0..1 are centred to -0.5..0.5, so mid-grey means no bend.
        Shader.SetGlobalFloat(mGlobalWorldCurvedX_ID, curColor.r - 0.5f);
        Shader.SetGlobalFloat(mGlobalWorldCurvedZ_ID, curColor.g - 0.5f);
    }
}
