// Stand-in for the asset-store script MeleeWeaponTrail (no trail mesh; only the emit timing).
using UnityEngine;

public class MeleeWeaponTrail : MonoBehaviour
{
    public bool Emit;
    public Transform root;
    public float emitTime;

    void Update()
    {
        if (emitTime <= 0f) return;
        emitTime -= Time.deltaTime;
        if (emitTime <= 0f) { emitTime = 0f; Emit = false; }
    }
}
