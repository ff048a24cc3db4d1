/*
 * Slides the object along y around its start and dims its light toward black the farther it is
 * from the start: full color at the start, black at plus or minus limit.
 */
using UnityEngine;
using UnityEngine.Events;
public class PipeLightMover : MonoBehaviour
{
    public Light lightComponent;
    public float speed;
    public float limit;

    private Vector3 startPos;
    private float currOffset;
    private Color startColor;

    void Start()
    {
        startPos = transform.position;
        startColor = lightComponent.color;
    }

    void Update()
    {
        if (speed != 0)
        {
            float val = currOffset + (Time.time * speed);
            if (val / limit > 1)
            {
                // Once val passes limit, later frames are shifted down by two limits, so the
                // motion restarts near minus limit.
                currOffset += -limit * 2;
            }

            float t;

            if (val / limit > 0)
            {
                t = 1 - (val / limit);
            }
            else
            {
                t = 1 - (val / -limit);
            }

            lightComponent.color = Color.Lerp(Color.black, startColor, t);

            Vector3 pos = startPos + new Vector3(0, val, 0);
            transform.position = pos;
        }
    }
}
