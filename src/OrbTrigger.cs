using UnityEngine;
using System.Collections;

public class OrbTrigger : MonoBehaviour {
    #region Public Vars
    public ItemOrb orb;
    #endregion

    #region Private Vars
    private Collider col;
    #endregion

    #region Unity Callbacks
    private void Awake()
    {
        col = GetComponent<Collider>();
    }

    #endregion

    #region Public Methods
    public void SetActive(bool active)
    {
        Debug.Log("Orb SetActive "+active+" "+col);
        col.enabled = active;
			if(active)
			{
				transform.LookAt(Camera.main.transform);
				StartCoroutine(delayEnable(0.1f));
			}
    }
    
    public IEnumerator delayEnable(float delay)
	{
		yield return new WaitForSeconds(delay);
		col.enabled = false;
		col.enabled = true;
	}
	
	

    private void OnMouseUp()
    {
        Debug.Log("Orb clicked");
        if (UIManager.uiBlockingInput) return;
        Debug.Log("Orb clicked 2");
        orb.OnClicked();
    }
    #endregion
}
