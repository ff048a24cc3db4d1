/*
 * UI grid cell whose icon gets a colour from ColorUtil.GetRandomColor(1f) at Start, with the
 * sprite property passing straight through to the icon.
 */
using UnityEngine;
using UnityEngine.UI;

public class GridItem : MonoBehaviour
{
    public Image icon;

    private void Start()
    {
        icon.color = ColorUtil.GetRandomColor(1f);
    }

    public Sprite sprite
    {
        get { return icon.sprite; }
        set { icon.sprite = value; }
    }
}
