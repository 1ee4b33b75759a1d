/*
 * Sizes a world-space canvas once on Awake, in edit mode as well as play mode, so that the visible
 * area covers at least MinWidth by MinHeight canvas units. It fixes the canvas scale, then adjusts
 * the camera's orthographic size, then sets the rect to the visible size.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CanvasScalerAdjust : MonoBehaviour
{
    public float Scale = 0.01f;
    public float MinWidth = 768;
    public float MinHeight = 1280;

    private void ResetCamera()
    {
        var camera = GetComponent<Canvas>().worldCamera;
        transform.localScale = Vector3.one * Scale;
        // Full viewport span in world units; this assumes an orthographic camera.
        var uv = camera.ViewportToWorldPoint(new Vector2(1.0f, 1.0f))
         - camera.ViewportToWorldPoint(new Vector2(0.0f, 0.0f));
        // uv is now the viewport span in canvas units per unit of orthographicSize.
        uv /= camera.orthographicSize * Scale;
        // Aspect 0.5, Scale 0.01: max(7.68, 6.4) gives 7.68, a visible area of 768 by 1536 units.
        camera.orthographicSize = Mathf.Max(MinWidth / uv.x, MinHeight / uv.y);
        uv = camera.ViewportToWorldPoint(new Vector2(1.0f, 1.0f))
         - camera.ViewportToWorldPoint(new Vector2(0.0f, 0.0f));
        uv /= Scale;
        // Round to the nearest whole unit.
        uv.x = (int)(uv.x + 0.5f);
        uv.y = (int)(uv.y + 0.5f);
        GetComponent<RectTransform>().sizeDelta = uv;
    }

    /*------------------UNITY DELEGATE-------------------*/
    private void Awake() { ResetCamera(); }
}
