/*
 * Records each piece's local start position in Start, then SetOffset moves every piece down from
 * that start by offset times scrollSpeed.
 */
using UnityEngine;

public class BackgroundObject : MonoBehaviour {

	public Transform[] pieces;
	public float scrollSpeed = 1;
	private float lastOffset;

	private Vector3[] startPositions;

	// Use this for initialization
	void Start () {

		int length = pieces.Length;
		startPositions = new Vector3[length];
		for (int i = 0; i < length; i++)
		{
			startPositions[i] = pieces[i].localPosition;
		}
	}

	public void SetOffset(float offset)
	{
	    // Unchanged offsets are skipped. startPositions must already be filled by Start, or
	    // indexing it fails.
	    if (offset != lastOffset)
	    {
	        Vector3 offsetVec = new Vector3(0, offset*scrollSpeed, 0);
	        for (int i = 0, length = pieces.Length; i < length; i++)
	        {
	            pieces[i].localPosition = (startPositions[i] - offsetVec);
	        }
	        lastOffset = offset;
	    }
	}
}
