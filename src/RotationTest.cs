/*
 * Rotates this object by rotationValue degrees about a world axis chosen by an arrow key, easing
 * over RotationSeconds. Key presses are ignored while a turn is running. A key pressed on the
 * frame a turn finishes starts the next turn at once.
 */
using UnityEngine;

public class RotationTest : MonoBehaviour
{

    public float RotationSeconds = 0.7f;
    public float rotationValue = 90.0f;
    private float rotationT;

    private Quaternion initialRotation;
    private Quaternion targetRotation;

    private bool isRotating;

    private Transform cachedTransform;

    // Use this for initialization
    void Start()
    {
        cachedTransform = transform;
    }

    void InitializeRotation(Vector3 axis)
    {
        rotationT = 0.0f;
        initialRotation = cachedTransform.rotation;

        // Rotate around upAxis at the current rotation
        Vector3 eulerAxis = Quaternion.Inverse(initialRotation) * axis;
        // The world axis is first mapped into local space, so multiplying on the right turns the
        // object about the world axis and not about its own axis.
        Quaternion upRotation = Quaternion.AngleAxis(rotationValue, eulerAxis);
        targetRotation = initialRotation * upRotation;
    }

    // Update is called once per frame
    void Update()
    {
        if (isRotating)
        {
            PerformRotation();
            if (rotationT >= 1.0f)
            {
                isRotating = false;
            }
        }
        if (!isRotating)
        {
            // When several arrows go down in one frame, each one reinitializes from the same
            // rotation, and the last one checked, DownArrow, wins.
            if (Input.GetKeyDown(KeyCode.LeftArrow))
            {
                isRotating = true;
                InitializeRotation(Vector3.forward);

            }
            if (Input.GetKeyDown(KeyCode.RightArrow))
            {
                isRotating = true;
                InitializeRotation(Vector3.back);
            }
            if (Input.GetKeyDown(KeyCode.UpArrow))
            {
                isRotating = true;
                InitializeRotation(Vector3.right);
            }
            if (Input.GetKeyDown(KeyCode.DownArrow))
            {
                isRotating = true;
                InitializeRotation(Vector3.left);
            }
        }
    }

    public void PerformRotation()
    {
        // Quaternion.Slerp clamps t to 0..1, so an overshoot past 1 still ends exactly on the
        // target. At 0.7 seconds and 60 frames per second, a turn takes about 42 frames.
        rotationT += (Time.deltaTime / RotationSeconds);
        cachedTransform.rotation = Quaternion.Slerp(initialRotation, targetRotation, rotationT);
    }

}
