/*
 * Emits a burst of sparks and flashes a light when enabled, eases the light toward zero every
 * frame, and returns the object to ObjectPool after duration seconds.
 */
using UnityEngine;

public class BallExplosion : MonoBehaviour
{
    [Header("Components")]
    public ParticleSystem sparks;
    public Light explosionLight;
    private float currentTime;
    
    [Header("Settings")]
    public float duration = 3;
    public float lightIntensity = 5f;
    public int numberOfSparks = 50;

    void OnEnable()
    {
        currentTime = 0;
        sparks.Emit(numberOfSparks);
        explosionLight.intensity = lightIntensity;
    }

    void Update()
    {
        // Moves a fraction deltaTime*5 of the remaining intensity each frame; at 60 fps that is
        // about 8% per frame.
        explosionLight.intensity = Mathf.Lerp(explosionLight.intensity, 0, Time.deltaTime * 5f);

        if (currentTime >= duration)
        {
            Destroy();
        }
        else
        {
            currentTime += Time.deltaTime;
        }
    }

    public void Destroy()
    {
        ObjectPool.instance.PoolObject(gameObject);
    }
}
