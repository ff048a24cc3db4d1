using UnityEngine;

public class TestPlayer : MonoBehaviour
{
    public Transform testSpawnpoint;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    void OnEnable()
    {
    }

    void OnDisable()
    {
    }

    /// <summary>
    /// Moves the player back to the test spawn point; every Transform field must be assigned or
    /// this throws.
    /// </summary>
    void OnCheckpointEvent()
    {
        transform.position = testSpawnpoint.position;
    }


}
