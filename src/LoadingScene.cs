/*
 * Switches scenes in two steps: GotoScene stores the target in a static field and opens the
 * loading scene, and this component in that scene loads the target one frame later.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadingScene : MonoBehaviour
{
    private static string sTargetScene;

    public static void GotoScene(string scene, string loadingScene)
    {
        Debug.Log("Loading scene: " + scene);
        sTargetScene = scene;
        SceneManager.LoadScene(loadingScene);
    }

    private void Start()
    {
        StartCoroutine(LoadTarget());
    }

    private IEnumerator LoadTarget()
    {
        yield return null;
        SceneManager.LoadScene(sTargetScene);
    }
}
