/*
 * On start, unloads unreferenced assets, then forces a managed garbage collection.
 */
using UnityEngine;
using DG.Tweening;

public class LoadingBlankScene : MonoBehaviour {
    private void Start() {
        Debug.Log("Loading Blank Scene: release resources.");
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }
}
