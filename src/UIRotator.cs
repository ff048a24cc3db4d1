/*
 * Each frame, spins the object around its z axis at speed degrees per second.
 */
using UnityEngine;

public class UIRotator : MonoBehaviour
{
	public float speed;

	private float speedVal;

	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(speed != 0f && gameObject.activeInHierarchy)
		{
			speedVal = Time.deltaTime * speed;
			transform.Rotate( Vector3.forward * speedVal );
		}

	}
}
