/*
 * Shows one friend's name in a list row and toggles the row's bottom divider.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConnectedFacebookFriendRow : MonoBehaviour
{
    public Text nameLabel;
    public GameObject bottomDivider;

	public void SetData(string name, bool isBottomRow = false)
	{
		nameLabel.text = name;
		bottomDivider.SetActive (isBottomRow);
	}
}
