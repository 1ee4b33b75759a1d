/*
 * Shared scene start-up: each derived scene names its Page, and Awake uses it to reset time scale,
 * world-curve globals, background audio and shadows.
 */
using UnityEngine;


public abstract class SceneBase : MonoBehaviour
{
	public enum Page
	{
        GameScene,
        MotorcycleScene,
        EditorScene,
        WeaponScene,
	}

	#region UNITY_DELEGATE

	protected virtual void Awake()
	{
        Time.timeScale = 1.0f;
	    // Only the game scene gets vertical curvature; X and Z restart flat.
	    Shader.SetGlobalFloat("_Global_WorldCurved_Y", page == Page.GameScene ? -14 : 0);
        Shader.SetGlobalFloat("_Global_WorldCurved_X", 0);
        Shader.SetGlobalFloat("_Global_WorldCurved_Z", 0);
        SampleSound2D.PlayBackground("2001");
        GameWorldUtils.SetDefaultShadowMap();
	}

	protected virtual void Start() { }

	protected virtual void Update() { }

	protected virtual void OnDestroy() { }
	#endregion

	protected abstract Page page { get; }
}
