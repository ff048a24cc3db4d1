using UnityEngine;

// The Spawnpoint is a singleton component which remembers 
// the transform position of this instance into a static variable, so
// other scripts can know where the current spawnPoint in the level is located
public class Spawnpoint : MonoBehaviour
{
    /// <summary>
    /// Static, so the last spawn point to run Awake wins, and the value remains after that object
    /// is gone.
    /// </summary>
    public static Vector3 position = Vector3.zero;

    void Awake()
    {
        // remember the position of this spawnPoint
        position = transform.position;
    }

    // just to return the spawnpoint position from another script
    public static Vector3 GetPosition()
    {
        return position;
    }
}
