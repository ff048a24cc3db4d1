/*
 * Spins the object each frame about direction, by speed degrees per second scaled by frame time.
 */
using UnityEngine;
using UnityEngine.Events;

public class Rotator : MonoBehaviour
{
    public float speed;
    private float speedVal;
    public Vector3 direction = Vector3.up;

    void Start()
    {
       
    }

    void Update()
    {
        speedVal = Time.deltaTime * speed;
        transform.Rotate(direction * speedVal);
    }
}
