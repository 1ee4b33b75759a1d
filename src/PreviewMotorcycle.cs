/*
 * Builds a display-only copy of a motorcycle prefab. Create instantiates the prefab and adds this
 * component, Awake strips its colliders and Rigidbody so it takes no part in physics, and
 * PutInPlayer seats a new Player wearing the chosen hat, suit and weapon.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PreviewMotorcycle : MonoBehaviour
{
    public Player player;

    public static PreviewMotorcycle Create(MotorcycleTemplate template, Transform parent)
    {
        return YHUtils.Instantiate(template.prefabPath,parent).AddComponent<PreviewMotorcycle>();
    }

    void Awake()
    {
        Collider[] colliders = this.GetComponentsInChildren<Collider>();

        foreach(var cld in colliders)
        {
            // DestroyImmediate removes each part at once rather than at the end of the frame.
            DestroyImmediate(cld);
        }

        DestroyImmediate(this.gameObject.GetComponent<Rigidbody>());

    }

    public void PutInPlayer(HatTemplate hat, WeaponTemplate weapon, SuitTemplate suit)
    {
        player = Player.Create(this.transform);
        player.SetWeapon(weapon,1);
        player.suit = suit;
        player.hat = hat;
    }

}
