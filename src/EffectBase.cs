/*
 * Base component for a one-shot effect that either fires on enable or waits for a manual Trigger
 * call. All Trigger overloads funnel into Trigger(Transform, float). That overload moves the
 * effect to the given transform, at once or after a coroutine delay, and then OnTrigger restarts
 * the container and emits the listed particle bursts. Update counts time only while isAlive, and
 * Destroy ends the effect according to onDestroy.
 */
using System;
using System.Collections;
using UnityEngine;

public class EffectBase : MonoBehaviour
{
    public TriggerType trigger = TriggerType.OnEnable;
    public DestroyType onDestroy = DestroyType.Pool;
    [Tooltip("If the effect uses autoplay and delays using a container to trigger it all is the easiest solution")]
    public GameObject effectContainer;
    [Tooltip("If one or more effect needs to be triggered reliably triggering the ParticleSystems directly is the safest solution")]
    public Effect[] effects;
    
    public Action onTrigger;
    public bool isAlive;
    protected float currentTime;

    [Header("Settings")]
    public float duration = 3;

    void OnEnable()
    {
        if (trigger == TriggerType.OnEnable)
        {
            Trigger();
        }
        else
        {
            // In manual mode the container is hidden on enable so that autoplaying children wait
            // for Trigger.
            if (effectContainer != null)
            {
                effectContainer.SetActive(false);
            }
        }
    }

    void Update()
    {
        // Before the first trigger, and after Destroy, the lifetime timer does not advance.
        if (!isAlive)
        {
            return;
        }

        if (currentTime >= duration)
        {
            Destroy();
        }
        else 
        {
            currentTime += Time.deltaTime;
        }
    }

    public virtual void Trigger()
    {
        Trigger(transform, 0);
    }

    public virtual void Trigger(float delay)
    {
        Trigger(transform, delay);
    }

    public virtual void Trigger(Transform transform)
    {
        Trigger(transform, 0f);
    }

    /// <summary>
    /// The parameter shadows the component's own transform, so this.transform is the effect being
    /// moved and transform is the target position.
    /// </summary>
    public virtual void Trigger(Transform transform, float delay)
    {
        if (delay <= 0)
        {
            this.transform.position = transform.position;
            OnTrigger();
        }
        else
        {
            StartCoroutine(TriggerDelay(transform, delay));
        }
    }

    IEnumerator TriggerDelay(Transform transform, float delay)
    {
        yield return new WaitForSeconds(delay);

        this.transform.position = transform.position;
        OnTrigger();
    }

    protected virtual void OnTrigger()
    {
        isAlive = true;
        currentTime = 0;

        if (effectContainer != null)
        {
            // Deactivating before activating re-enables the children even when the container was
            // already active, so autoplay effects start again.
            if (effectContainer.activeSelf)
            {
                effectContainer.SetActive(false);
            }

            effectContainer.SetActive(true);
        }
        
        if (effects != null && effects.Length > 0)
        {
            foreach (Effect effect in effects)
            {
                // Simulate restarts the system and advances it by a tiny step before the fixed
                // burst is emitted.
                effect.particles.Simulate(0.0001f);
                effect.particles.Emit(effect.amount);
            }
        }

        // The callback runs after the effect has visibly started.
        if (onTrigger != null)
        {
            onTrigger();
        }
    }

    

    public void Destroy()
    {
        isAlive = false;
        // Stopping coroutines also cancels a delayed trigger that is still pending.
        StopAllCoroutines();

        if (effectContainer != null)
        {
            effectContainer.SetActive(false);
        }
        
        switch (onDestroy)
        {
            case DestroyType.Deactivate:
            {
                gameObject.SetActive(false);
                break;
            }
            case DestroyType.Pool:
            {
                ObjectPool.Return(gameObject);
                break;
            }
            case DestroyType.Destroy:
            {
                Destroy(gameObject);
                break;
            }
        }   
    }

    [System.Serializable]
    public class Effect
    {
        public ParticleSystem particles;
        public int amount;
    }

    public enum TriggerType
    {
        OnEnable,
        Manually
    }

    public enum DestroyType
    {
        Deactivate,
        Pool,
        Destroy
    }
}
