/*
 * Keeps prefab instances inactive under the pool's object and hands them out by name. Awake fills
 * one stack per entry by instantiating amount copies and pushing each through PoolObject.
 * GetObject pops from the top of that stack and PoolObject pushes back onto it, with objectsInPool
 * serving as both the count and the next free slot. A per-name queue of handed-out objects, shared
 * by GetObject and PoolObject, records hand-out order so that ReuseOldest can recycle the earliest
 * one when a stack runs dry. The static Get and Return wrappers route through the instance set in
 * Awake.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

/// 
/// Create the object pool
/// Attach the pool to a manager in your game.
/// 
/// Use the designer elements with an ObjectPool.instance.GetObject(objectName);
/// Lets if you have a projectile;
/// ObjectPool.instance.GetObject("bullet01");
/// and if you want to
/// ObjectPool.instance.PoolObject(bullet01);
/// 
public class ObjectPool : MonoBehaviour
{
    /// <summary>
    /// Set in the Inspector; each entry's prefab name is the identifier that GetObject and
    /// PoolObject look up.
    /// </summary>
    public ObjectPoolEntry[] pool;

    // Active objects Queue
    private Dictionary<string, Queue<GameObject>> activeObjects = new Dictionary<string, Queue<GameObject>>();
    
    /// <summary>
    /// Set by the first ObjectPool to wake; while it is null the static wrappers do nothing or
    /// return default.
    /// </summary>
    public static ObjectPool instance { get; private set; }

    private void Awake()
    {
        if(instance == null )
        {
            instance = this;
        }

        PopulatePool();
    }

    #region Pooling

    /// <summary>
    /// Populate the pool with desired objects
    /// </summary>
    public void PopulatePool()
    {
        for(int i = 0; i < pool.Length; i++)
        {
            ObjectPoolEntry newPool = pool[i];
            newPool.pool = new GameObject[newPool.amount];

            // Dictionary.Add throws if two entries share a prefab name, so names must be unique
            // across the pool array.
            activeObjects.Add(newPool.prefab.name, new Queue<GameObject>());

            for(int j = 0; j < newPool.amount; j++)
            {
                GameObject obj = Instantiate(newPool.prefab);
                // Renaming drops Unity's "(Clone)" suffix so the name matches the prefab and
                // PoolObject can find this entry.
                obj.name = newPool.prefab.name;
                PoolObject(obj);
            }
        }
    }

    /// <summary>
    /// Gets an object from the pool by it's identifier/ object name.
    /// </summary>
    /// <param name="identifier">Name of the pooled object. This is case sensitive.</param>
    /// <returns>Pooled object</returns>
    public static GameObject Get(string identifier)
    {
        return Get<GameObject>(identifier, Vector3.zero, Quaternion.identity);
    }
    public static GameObject Get(string identifier, Vector3 position)
    {
        return Get<GameObject>(identifier, position, Quaternion.identity);
    }
    public static GameObject Get(string identifier, Vector3 position, Quaternion rotation)
    {
        return Get<GameObject>(identifier, position, rotation);
    }

    /// <summary>
    /// Gets an object from the pool by it's identifier/ object name.
    /// </summary>
    /// <typeparam name="T">Returns the desired prefabs component you need access to. If you want a specific component otherwise send in GameObject.</typeparam>
    /// <param name="identifier">Name of the pooled object. This is case sensitive.</param>
    /// <returns>Pooled object</returns>
    public static T Get<T>(string identifier)
    {
        return Get<T>(identifier, Vector3.zero, Quaternion.identity);
    }
    public static T Get<T>(string identifier, Vector3 position)
    {
        return Get<T>(identifier, position, Quaternion.identity);
    }
    public static T Get<T>(string identifier, Vector3 position, Quaternion rotation)
    {
        if (instance)
        {
            return instance.GetObject<T>(identifier, position, rotation);
        }
        return default;
    }

    /// <summary>
    /// Returns an object to it's object pool from its name.
    /// </summary>
    /// <param name="poolObject">GameObject to pool</param>
    public static void Return(GameObject poolObject)
    {
        if (instance)
        {
            instance.PoolObject(poolObject);
        }
    }
    
    public GameObject GetObject(string identifier)
    {
        return GetObject<GameObject>(identifier, Vector3.zero, Quaternion.identity);
    }
    public GameObject GetObject(string identifier, Vector3 position)
    {
        return GetObject<GameObject>(identifier, position, Quaternion.identity);
    }
    public GameObject GetObject(string identifier, Vector3 position, Quaternion rotation)
    {
        return GetObject<GameObject>(identifier, position, rotation);
    }

    public T GetObject<T>(string identifier)
    {
        return GetObject<T>(identifier, Vector3.zero, Quaternion.identity);
    }
    public T GetObject<T>(string identifier, Vector3 position )
    {
        return GetObject<T>(identifier, position, Quaternion.identity);
    }
    /// <summary>
    /// Scans the entries in order and compares names with ==, so lookup is case sensitive and the
    /// first entry whose prefab name matches wins.
    /// </summary>
    public T GetObject<T>(string identifier, Vector3 position, Quaternion rotation)
    {
        for(int i = 0; i < pool.Length; i++)
        {
            GameObject prefab = pool[i].prefab;
            if (prefab.name == identifier)
            {
                if(pool[i].objectsInPool > 0)
                {
                    // Pre-decrement pops the top of the stack: with objectsInPool 3, slot 2 is
                    // taken and the count becomes 2, which is also where the next returned object
                    // will go.
                    GameObject obj = pool[i].pool[--pool[i].objectsInPool];
                    obj.transform.SetParent(null);
                    // Vector3.zero means keep the current position, so this call can't place an
                    // object exactly at the world origin.
                    if (position != Vector3.zero)
                    {
                        obj.transform.position = position;
                    }
                    obj.transform.rotation = rotation;
                    obj.SetActive(true);
                    // Recording hand-out order lets ReuseOldest pick the earliest object still
                    // out.
                    activeObjects[prefab.name].Enqueue(obj);
                    
                    return ComponentOrObject<T>(obj);
                }
                else
                {
                    if(pool[i].ifEmpty == EmptyBehaviour.InstantiateNew)
                    {
                        GameObject obj = Instantiate(pool[i].prefab);
                        // The suffix makes the name differ from the prefab's, so PoolObject finds
                        // no entry for this copy and destroys it instead of storing it.
                        obj.name = obj.name + " (Not Pooled)";
                        if (position != Vector3.zero)
                        {
                            obj.transform.position = position;
                        }
                        obj.transform.rotation = rotation;
                        return ComponentOrObject<T>(obj);
                    }
                    else if(pool[i].ifEmpty == EmptyBehaviour.ReuseOldest)
                    {
                        // Dequeue then Enqueue moves the oldest handed-out object to the back:
                        // with queue A,B,C it takes A and leaves B,C,A.
                        var obj = activeObjects[prefab.name].Dequeue();
                        activeObjects[prefab.name].Enqueue(obj);
                        // Deactivating before the reactivation below gives the reused object a
                        // fresh disable and enable cycle, as a newly popped one gets.
                        obj.SetActive(false);
                        if (obj.transform is RectTransform)
                        {
                            // For UI objects, worldPositionStays false keeps the local layout
                            // values instead of converting them against the old canvas parent.
                            obj.transform.SetParent(null, worldPositionStays: false); // canvas
                        }
                        else
                        {
                            obj.transform.parent = null; // spatial
                        }
                        
                        if (position != Vector3.zero)
                        {
                            obj.transform.position = position;
                        }
                        obj.transform.rotation = rotation;
                        obj.SetActive(true);

                        return ComponentOrObject<T>(obj);
                    }
                }
            }
        }
        // Reached when no entry matches the name, or when the matching entry is empty and set to
        // DoNothing.
        Debug.LogWarning("Trying to get pooled object " + identifier + ", but no pooled objects exists");

        return default;
    }
    

    /// <summary>
    /// GameObject is not a component, so it is cast through object; any other T is looked up with
    /// GetComponent.
    /// </summary>
    private static T ComponentOrObject<T>(GameObject obj)
    {
        if (typeof(T) == typeof(GameObject))
        {
            return (T)(object)obj;
        }
        return obj.GetComponent<T>();
    }

    public void PoolObject(GameObject poolObject)
    {
        // An inactive object counts as already pooled and is ignored, which keeps one object from
        // filling two stack slots.
        if(!poolObject.activeSelf)
        {
            Debug.Log("Trying to pool an already pooled object");
            return;
        }

        for (int i = 0; i < pool.Length; i++)
        {
            if (pool[i].prefab.name == poolObject.name)
            {
                poolObject.SetActive(false);
                poolObject.transform.SetParent(transform);
                // Post-increment pushes onto the stack: with objectsInPool 2 the object lands in
                // slot 2 and the count becomes 3.
                pool[i].pool[pool[i].objectsInPool++] = poolObject;

                // This removes poolObject from the queue and keeps the others in hand-out order.
                Queue<GameObject> active = activeObjects[poolObject.name];
                // Runs exactly Count times, so each element is visited once; with queue A,B,C and
                // B returned, the result is A,C.
                for (int k = active.Count; k > 0; k--)
                {
                    GameObject activeObj = active.Dequeue();
                    if (activeObj != poolObject)
                    {
                        active.Enqueue(activeObj);
                    }
                }
                return;
            }
        }
        // Anything with no matching entry, including copies renamed as not pooled, is destroyed
        // rather than kept.
        Destroy(poolObject);
    }

    #endregion Pooling

    #region Classes

    /// <summary>
    /// A class for designer extension of the pool
    /// </summary>
    [System.Serializable]
    public class ObjectPoolEntry
    {
        public GameObject prefab;
        [Tooltip("How many items of this klind to pool")]
        public int amount = 1;
        public EmptyBehaviour ifEmpty;
        /// <summary>
        /// The stack storage and its fill count are filled at runtime by PopulatePool and are
        /// hidden from the Inspector.
        /// </summary>
        [HideInInspector] public GameObject[] pool;
        [HideInInspector] public int objectsInPool;
    }

    /// <summary>
    /// Chooses what GetObject does when an entry's stack is empty: DoNothing returns default after
    /// a warning, InstantiateNew makes an untracked copy, and ReuseOldest recycles the
    /// longest-active object.
    /// </summary>
    public enum EmptyBehaviour
    {
        DoNothing,
        InstantiateNew,
        ReuseOldest
    }

    #endregion Classes
}
