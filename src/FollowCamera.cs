/*
 * Each frame, the camera eases toward the target's position plus its own starting position,
 * shifted against the target's x by horizontalFactor.
 */
using UnityEngine;
public class FollowCamera : MonoBehaviour
{
    [HideInInspector]
    public Transform Target;

    public float horizontalFactor = 0.1f;
    public float smoothness = 8;

    Vector3 mInitialOffset = Vector3.zero;

    void Awake ()
    {
        mInitialOffset = transform.position;
    }

    void Update ()
    {
        if (Target)
        {
            // With a factor of 0.1, a target at x=10 puts the camera 9 units right of its start.
            transform.position = Vector3.Lerp(
                transform.position,
                Target.position + mInitialOffset + Vector3.left * Target.position.x * horizontalFactor,
                Time.unscaledDeltaTime * smoothness);
        }
    }
}
