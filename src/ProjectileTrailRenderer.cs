/*
 * Keeps the LineRenderer's points in a straight line from the object along its forward axis,
 * spacing apart. It can also step the line material through a rows by columns sprite sheet every
 * updateFrequency seconds. The point count comes from the LineRenderer's positionCount at Start.
 */
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class ProjectileTrailRenderer : MonoBehaviour
{
    public float updateFrequency = .16f;

    private LineRenderer line;

    [Header("Settings")]
    public float spacing;
    public float lagTime;

    [Header("Animation")]
    public bool animate;
    //amount of rows in spritesheet
    public int rows = 1;
    //amount of columns in spritesheet
    public int columns = 1;

    private Material material;
    private Vector3[] positions;
    //time of last update
    private float lastUpdateTime;
    //size of the frame
    private Vector2 frameSize;
    //current row
    private int currentRow;
    //current column
    private int currentColumn;

    void Start()
    {
        line = GetComponent<LineRenderer>();

        // Each cell is 1/columns wide and 1/rows tall. The starting offset picks the top left
        // cell, since texture y grows upward.
        frameSize.x = 1 / (float)(columns);
        frameSize.y = 1 / (float)(rows);

        material = line.material;

        material.mainTextureScale = frameSize;
        material.mainTextureOffset = new Vector2(0, 1 - frameSize.y);

        positions = new Vector3[line.positionCount];

        for (int i = 0, len = positions.Length; i < len; i++)
        {
            positions[i] = transform.position + (transform.forward * (spacing * i));
        }
    }

    void Update()
    {
        for (int i = 0, len = positions.Length; i < len; i++)
        {
            if (i == 0)
            {
                positions[i] = transform.position;
            }
            else
            {
                positions[i] = positions[i - 1] + (transform.forward * spacing);
            }

            line.SetPosition(i, positions[i]);
        }

        // Time accumulates here, so the sheet advances at most once per updateFrequency.
        lastUpdateTime += Time.deltaTime;

        if(lastUpdateTime < updateFrequency)
        {
            return;
        }

        lastUpdateTime = 0;

        // Columns advance each step, and the row advances when the column wraps to 0; e.g. with 2
        // rows, row 1 gives offset.y = 1 - 0.5 * 2 = 0.
        if (animate)
        {
            //get current offset
            Vector2 offset = material.mainTextureOffset;

            //increment column number
            currentColumn = ++currentColumn % columns;
            //if column number is 0, now it is next row
            if (currentColumn == 0) currentRow = ++currentRow % rows;
            //set position
            offset.x = currentColumn * frameSize.x;
            offset.y = 1.0f - frameSize.y * (currentRow + 1);
            //assign offset
            material.mainTextureOffset = offset;
        }
    }
}
