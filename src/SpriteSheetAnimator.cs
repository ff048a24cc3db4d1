using UnityEngine;

/// <summary>
/// Steps a material's texture offset through a rows by columns sprite sheet at about fps frames per
/// second.
/// </summary>
public class SpriteSheetAnimator : MonoBehaviour 
{
	public Renderer m_render;

	//amount of rows in spritesheet
	public int m_rows = 1;

	//amount of columns in spritesheet
	public int m_columns = 1;

	//fps
	public int fps = 30;
    public bool isEnabled = true;

	private Material mat;
	//waitframes
	private int waitFrames;
	//cntr on how man frames have passed
	private int currFrame = 0;
	//row size
	private float rowPart;
	//column size
	private float colPart;
	//current column number
	private int currCol = 0;
	//current row number
	private int currRow = 0;

	void Start () 
	{
		if (m_render == null)
		{
			m_render = GetComponent<Renderer>();
		}

        if (m_render == null)
		{
			Debug.LogWarning("No Renderer found", this);
			return;
		}

        SetupMaterial();
	}

	public void SetupMaterial()
    {
        // A single frame or zero fps leaves nothing to animate, so Update stops early.
        if((m_rows == 1 && m_columns == 1) || fps == 0)
        {
            isEnabled = false;
        }
        else
        {
            isEnabled = true;
        }

        rowPart = 1 / (float)m_rows;
        colPart = 1 / (float)m_columns;
        mat = m_render.material;
        mat.mainTextureScale = new Vector2(colPart, rowPart);
        mat.mainTextureOffset = new Vector2(0, 1 - rowPart);
        // Example: target 60 and fps 15 waits 4 frames; an unset target is treated as 30. Integer
        // division means fps above the target gives 0 and advances every frame.
        waitFrames = fps == 0 ? 0 : (Application.targetFrameRate <= 0 ? 30 : Application.targetFrameRate) / fps;
    }

    public void Reset()
    {
        currFrame = 0;
        currCol = 0;
        currRow = 0;
    }

	void Update () 
	{
        if (!isEnabled)
        {
            return;
        }

		currFrame++;
		// Scaling by timeScale slows the sheet with game time; with timeScale 0 it stops unless
		// waitFrames is 0.
		if (currFrame * Time.timeScale >= waitFrames)
		{
			Vector2 offset = mat.mainTextureOffset;

			//increment column number
			currCol++;
			//if col number is max, set to 0 and go to next row
			if (currCol >= m_columns)
			{
				currCol = 0;
				currRow++;
			}
			//if row number is max, set to 0
			if (currRow >= m_rows)
			{
				currRow = 0;
			}
			//set position
			offset.x = currCol * colPart;
			// Row 0 is the top strip of the texture since UV y starts at the bottom.
			offset.y = 1 - rowPart - (currRow * rowPart);
			//assign offset
			mat.mainTextureOffset = offset;

			//reset frames
			currFrame = 0;
		}

		
	}
}
