/*
 * Keeps the most recently awakened pipe reachable through static members, destroying any earlier
 * pipe's GameObject. The statics read its two loading targets or toggle the current pipe's
 * GameObject.
 */
using UnityEngine;

public class LoadingPipe : MonoBehaviour
{
  public Transform m_startLoadingTarget;
  public Transform m_endLoadingTarget;

  private static LoadingPipe instance;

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

  public static void SetActive(bool value)
  {
    instance.gameObject.SetActive(value);
  }

  public static Transform startLoadingTarget { get { return instance.m_startLoadingTarget; } }
  public static Transform endLoadingTarget { get { return instance.m_endLoadingTarget; } }
}
