/*
 * Pulses the color of a set of renderers back and forth between their starting color and
 * emissiveColor, forever. Start gathers the materials, reads the start color from the first one,
 * then tweens emission, whose setter writes the blended color to every gathered material.
 */
using DG;
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine;
using System.Collections.Generic;
	
public class LightProbeMoverTest : MonoBehaviour
{
	public Transform endPoint;
	public Renderer[] renderers;
    public Color emissiveColor;

	Material[] materials;
    Color startColor;
	
    /// <summary>
    /// 1 gives emissiveColor and 0 the start color. The tween runs from 1 to 0 in one second, then
    /// back again.
    /// </summary>
    public float emission
    {
		set {
			currEmeission = value;
			Color newCol = Color.Lerp(startColor, emissiveColor, currEmeission);
			for (int i = 0, len = materials.Length; i < len; i++)
			{
                materials[i].color = newCol;
            }
		}
        get { return currEmeission;}
    }

    float currEmeission = 1.0f;

	// Use this for initialization
	void Start ()
	{
		List<Material> matList = new List<Material>();
		for (int i = 0, len = renderers.Length; i < len; i++)
		{
			// Only renderers whose own GameObject is active are included, and at least one must
			// be, because the start color is read from materials[0].
			if (renderers[i].gameObject.activeSelf)
			{
				matList.Add(renderers[i].material);
			}
		}

		materials = matList.ToArray();
        startColor = materials[0].color;
		
		
		DOTween.To(()=>emission, x=>emission = x, 0f, 1f)
		.SetEase(Ease.OutSine)
		.SetLoops(-1, LoopType.Yoyo);
	}
	
	// Update is called once per frame
	void Update ()
	{
    }
}
