using UnityEngine.UI;
using UnityEngine;


public class Row : MonoBehaviour
{
	public Text label; // Here we use Unity's default UI.Text Component


	public void SetData(string text)
	{
		label.text = text;
		// Also renames the GameObject to the shown text.
		name = text;
	}
}
