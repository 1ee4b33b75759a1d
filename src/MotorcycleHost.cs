/*
 * Runs the motorcycle that AI bikes pace against and collide with. Init adds tire-trace settings
 * from its template and the current theme, Play applies the game's horizontal sensitivity, and
 * Stop makes the bike coast and brake harder. A fast collision with an AI bike throws that bike
 * out of control, splits the impulse between the two bikes and raises onStrikeAI. Entering a
 * trigger on layer 16 disables that collider and raises onGetRocket.
 */
using UnityEngine;

public class MotorcycleHost : Motorcycle
{
    //------------------------------------------------------------
    public static MotorcycleHost Create(MotorcycleTemplate template, int motorLevel, GameWorldMap gameWorldMap)
    {
        return Create<MotorcycleHost>(template, motorLevel, gameWorldMap);
    }
    //------------------------------------------------------------
    protected override void Init(GameWorldMap map)
    {
        base.Init(map);
        //-------------------------------------------
        enableTireTrace = template.enableTireTrace;
        defaultTireEffectName = ThemeManager.Instance.currentTheme.template.defaultTireEffect;
    }
    //------------------------------------------------------------
    public override void Play()
    {
        base.Play();
        mcf_horizontal_sensitivity = GameManager.sensitivityValue;
    }
    //------------------------------------------------------------
    public override void Stop()
    {
        base.Stop();
        //-------------------------------------------
        drive = false;
        GetComponent<Rigidbody>().drag = 1;
        // Each Stop call doubles the brake torque again.
        mcf_max_brakeTorque *= 2;

    }
    //------------------------------------------------------------
    public event System.Action<float> onStrikeAI;
    //------------------------------------------------------------
    void OnCollisionEnter(Collision collision)
    {
        var ai = collision.gameObject.GetComponent<MotorcycleAI>();
        if (ai)
        {
            // A squared relative speed above 16 means the bikes closed faster than 4 units per
            // second.
            if (collision.relativeVelocity.sqrMagnitude > 16)
            {
                var effect = GameManager.PlayITOEffect("pengzhuang01", collision.transform, 2);
                effect.position = collision.contacts[0].point;
                effect.forward = -collision.contacts[0].normal;

                ai.mainFSM.NextState = "outControl";
                var strikeVelocity = collision.relativeVelocity * 0.5f;
                // Half the relative velocity is used, with its x part capped at ±12 so side hits
                // cannot fling the AI too far.
                strikeVelocity.x = Mathf.Clamp(strikeVelocity.x, -12, 12);

                ai.mainRigidbody.velocity -= strikeVelocity;
                // The host gets only the z part of the strike, so its sideways motion comes solely
                // from the targetX nudge below.
                mainRigidbody.velocity += new Vector3(0,0, strikeVelocity.z);

                // The nudge is 0.3 of the strike's x, capped at ±1.5; e.g. an x of 10 gives 3,
                // which is clamped to 1.5.
                targetX += Mathf.Clamp(strikeVelocity.x * 0.3f, -1.5f, 1.5f);

                if (onStrikeAI != null)
                    onStrikeAI(strikeVelocity.sqrMagnitude);
            }
        }
    }
    //------------------------------------------------------------
    public event System.Action<Collider> onGetRocket;
    //------------------------------------------------------------
    void OnTriggerEnter(Collider other)
    {
        if(other.gameObject.layer == 16)
        {
            // Disabling the collider first keeps the same pickup from firing again.
            other.enabled = false;
            if (onGetRocket != null)
                onGetRocket(other);
        }
    }
}
