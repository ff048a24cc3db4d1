/*
 * Makes the most recently awakened light object reachable through static members, and destroys the
 * GameObject of any instance it replaces.
 */
using UnityEngine;

// This is used to reference the level's directional light for lighting overrides
public class LevelDirectionalLight : MonoBehaviour
{
  private static LevelDirectionalLight instance;
  private static Light m_light;

  void Awake()
  {
    if (instance != null)
      Destroy(instance.gameObject);

    instance = this;
  }

  void OnDestroy()
  {
    if (instance == this)
      instance = null;
  }

  public static Light lightComponent
  {
    get
    {
      // The Light is cached statically and fetched again only once that reference reads as null,
      // as Unity reports for a destroyed component.
      if (m_light == null)
        m_light = instance.GetComponent<Light>();

      return m_light;
    }
  }

  public static Color color
  {
    get { return lightComponent.color; }
    set { lightComponent.color = value; }
  }

  public static bool exists
  {
    get { return instance != null; }
  }
}
