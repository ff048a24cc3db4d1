/*
 * Each frame, pins this object to the camera's y plus cameraOffset and passes the distance it has
 * risen since Start to every model piece and background object. Level offset events shift the
 * position and the start point together, so that distance does not jump.
 */
using UnityEngine;

public class BackgroundModelScroller : MonoBehaviour {

	public Transform sceneCamera;
	public float cameraOffset = 72;

	public BackgroundModelPiece[] pieces;
	public BackgroundObject[] objects;

	private float startPos;

	// Use this for initialization
	void Start () {
		startPos = transform.position.y;
	}

	private void OnEnable()
	{
		LevelEvents.offsetEvent += OnLevelOffset;
	}

	private void OnDisable()
	{
		LevelEvents.offsetEvent -= OnLevelOffset;
	}

	// Update is called once per frame
	void Update () {

		if (sceneCamera != null)
		{
			Vector3 currPos = transform.position;
			Vector3 camPos = sceneCamera.position;


			currPos.y = camPos.y + cameraOffset;
			transform.position = currPos;

			// Offset is relative to the start y, so for example a camera that has climbed 30 gives
			// an offset of 30.
			float offset = currPos.y - startPos;
			for (int i = 0, length = pieces.Length; i < length; i++)
			{
				pieces[i].SetOffset(offset);
			}
			for (int i = 0, length = objects.Length; i < length; i++)
			{
				objects[i].SetOffset(offset);
			}
		}
	}

	void OnLevelOffset(Vector3 offset)
	{
		transform.position = transform.position + offset;
		// Moving startPos by the same y as the transform keeps currPos.y - startPos unchanged
		// across the shift.
		startPos += offset.y;
	}
}
