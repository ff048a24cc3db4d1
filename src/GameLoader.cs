using UnityEngine;
using UnityEngine.SceneManagement;

public class GameLoader : MonoBehaviour
{
    public string scene; // The scene to be loaded after the bootstrap.

    void Awake()
    {

        if (!string.IsNullOrEmpty(this.scene))
        {
            SceneManager.LoadScene(this.scene);
        }
        else
        {
            // With no scene name set, build index 1 is loaded, the scene right after the bootstrap
            // at index 0.
            SceneManager.LoadScene(1);
        }
    }
}
