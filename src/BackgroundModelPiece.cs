/*
 * Scrolls a stack of three pieces vertically, moving the center piece by the scaled offset and
 * snapping it back by whole piece heights so that it stays near its start, with the top piece one
 * height above and the optional bottom piece one height below.
 */
using UnityEngine;

public class BackgroundModelPiece : MonoBehaviour {

	public Transform topPiece;
	public Transform centerPiece;
	public Transform bottomPiece;
	public float scrollSpeed = 1;

	private Vector3 piece1StartPos;
	private float pieceHeight;
    private float lastOffset;

	// Use this for initialization
	void Start () {
	
		piece1StartPos = centerPiece.localPosition;
		// Piece height is the center piece's local y scale times 20, so a scale of 2 gives 40.
		pieceHeight = centerPiece.localScale.y * 20;
	}

	public void SetOffset(float offset)
	{
	    // Skips repeated offsets; since lastOffset starts at 0, a first call with 0 leaves the
	    // Start positions as they are.
	    if (offset != lastOffset)
	    {
	        Vector3 offsetVec = new Vector3(0, offset * scrollSpeed, 0);
	        float piecesToMove = (piece1StartPos.y - offsetVec.y - (1 * pieceHeight))/pieceHeight;
	        // Example with start y 0, height 40 and speed 1: offset 100 gives (0 - 100 - 40) / 40
	        // = -3.5, floored magnitude 3, so the piece is pushed back 120 and ends at 20.
	        float pieceOffset = (Mathf.Floor(Mathf.Abs(piecesToMove))*1*pieceHeight);
	        Vector3 pieceOffsetVec = new Vector3(0, pieceOffset, 0);

	        centerPiece.localPosition = (piece1StartPos - offsetVec) + pieceOffsetVec;
	        topPiece.localPosition = centerPiece.localPosition + new Vector3(0, pieceHeight, 0);
	        if (bottomPiece != null)
	        {
	            bottomPiece.localPosition = centerPiece.localPosition - new Vector3(0, pieceHeight, 0);
	        }

	        lastOffset = offset;
	    }
	}
}
