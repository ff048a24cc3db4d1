/*
 * Shows a percentage in a localized label, filled from the debug value on start and replaced
 * through SetData.
 */
using UnityEngine;
using UnityEngine.UI;

public class ActiveBonusTriangle : MonoBehaviour
{
    public LocalizedText percentageLabel;

	[Header ("Debug")]
	public int testPercentage;

	// Use this for initialization
	void Start ()
    {
        percentageLabel.AddParam(testPercentage);
    }

    public void SetData(int percentage)
    {        
        percentageLabel.ClearParams();
        percentageLabel.AddParam(percentage);
    }
}
