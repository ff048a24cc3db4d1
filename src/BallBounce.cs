/*
 * Plays a pooled impact effect: a caller fills in the hidden width, force and color fields, then
 * calls Play. Play bursts two debris particles and starts one coroutine per side, each emitting a
 * row of particles outward, one every particleDelay seconds. LateUpdate counts frame time from the
 * reset in Play and returns the object to ObjectPool once duration has passed.
 */
using System.Collections;
using UnityEngine;

public class BallBounce : MonoBehaviour
{
    [Header("Components")]
    public ParticleSystem effectLeft;
    public ParticleSystem effectRight;
    public ParticleSystem debris;
    private float currentTime;
    
    [Header("Settings")]
    public float duration = 3;

    [Header("Particle wave settings")]
    [Tooltip("Maximum width the particles will expand from the center (each direction will be allowed this width)")] public float maxWidth = 3f;
    [Tooltip("How long each particle lives")] public float particleLifetime = 0.3f;
    [Tooltip("Size of each particle")] public float particleSize = 0.4f;
    [Tooltip("Particle velocity multiplier")] public float particleVelocity = 5f;
    [Tooltip("Time between particles (in seconds)")] public float particleDelay = 0.025f;
    [Tooltip("Amount of color to include at peak velocity (1 = completely white)")] public float particleColorTint = 0.8f;
    [Tooltip("Wave velocity curve")] public AnimationCurve waveCurve;
    [Tooltip("If enabled each particle will have lower velocity than the last")] public bool decreaseVelocityOverTime = false;

    /// <summary>
    /// Set by the caller before Play. For the particle rows each side is capped at maxWidth, but
    /// the debug lines draw the uncapped values.
    /// </summary>
    [HideInInspector] public float leftWidth;
    [HideInInspector] public float rightWidth;
    [HideInInspector] public float impactForce;
    [HideInInspector] public Color mainColor = Color.white;

    void OnEnable()
    {
    }

    public void Play()
    {
        // The timer is reset here rather than in OnEnable, so a reused pooled instance restarts
        // its lifetime from Play.
        currentTime = 0;
        debris.startColor = mainColor;
        debris.Emit(2);

        // Both sides run in parallel. Only the left side passes reverse, so its positions are
        // mirrored to negative x.
        StartCoroutine(PlayParticles(effectLeft, Mathf.Min(leftWidth, maxWidth), impactForce, true));
        StartCoroutine(PlayParticles(effectRight, Mathf.Min(rightWidth, maxWidth), impactForce));
        // Scene-view lines show the requested widths for the whole lifetime of the effect.
        Debug.DrawLine(transform.position, transform.position + transform.right * rightWidth, Color.magenta, duration);
        Debug.DrawLine(transform.position, transform.position + -transform.right * leftWidth, Color.magenta, duration);
    }

    void LateUpdate()
    {
        if (currentTime >= duration)
        {
            Destroy();
        }
        else
        {
            currentTime += Time.deltaTime;
        }
    }

    IEnumerator PlayParticles(ParticleSystem system, float width, float forceMultiplier, bool reverse = false)
    {
        // The width is filled with whole particle slots; for example, width 3 with size 0.4 gives
        // floor(7.5) = 7 particles.
        int amount = Mathf.FloorToInt(width / particleSize);

        // When the width is smaller than one particle, this waits a frame, and the loop below then
        // runs zero times.
        if (amount == 0)
        {
            yield return null;
        }

        Gradient gradient = new Gradient();
        // Color.Lerp(white, mainColor, t) gives white at t = 0 and mainColor at t = 1, so the
        // default 0.8 keeps a fifth of white at mid-life.
        gradient.colorKeys = new GradientColorKey[]{
            new GradientColorKey(mainColor, 0),
            new GradientColorKey(Color.Lerp(Color.white, mainColor, particleColorTint), 0.5f),
            new GradientColorKey(mainColor, 1),
        };

        ParticleSystem.MinMaxGradient colorGradient = new ParticleSystem.MinMaxGradient(gradient);
        var colorModule = system.colorOverLifetime;
        colorModule.color = colorGradient;
        
        float velocityMultiplier = 1;

        for (int i = 0; i < amount; i++)
        {
            ParticleSystem.EmitParams emitParams = new ParticleSystem.EmitParams();
            emitParams.startLifetime = particleLifetime;
            // Centers particle i in its own slot; with size 0.4 the x positions are 0.2, 0.6, 1.0
            // and so on.
            emitParams.position = new Vector3(particleSize / 2 + particleSize * i, 0, 0);
            emitParams.startSize = particleSize;

            if (reverse)
            {
                emitParams.position = -emitParams.position;
            }

            if (decreaseVelocityOverTime)
            {
                // Falls linearly from 1 for the first particle to 1/amount for the last; with 7
                // particles that runs 1, 0.857, down to 0.143.
                velocityMultiplier = (1f - (float)i / amount);
            }

            ParticleSystem.MinMaxCurve velocityCurve = new ParticleSystem.MinMaxCurve(particleVelocity * velocityMultiplier, waveCurve);

            var velocityModule = system.velocityOverLifetime;
            velocityModule.y = velocityCurve;
            velocityModule.enabled = true;
            system.Emit(emitParams, 1);
            // Spacing out the emissions turns the row into an outward wave; 7 particles 0.025 s
            // apart finish 0.15 s after the start.
            yield return new WaitForSeconds(particleDelay);
        }
    }

    public void Destroy()
    {
        ObjectPool.instance.PoolObject(gameObject);
    }
}
