using UnityEngine;
using UnityEngine.UI;

public class SearchLightController : MonoBehaviour
{
    /// <summary>
    /// The hole is placed from this element's rect on every change of position or target.
    /// </summary>
    public RectTransform target;                         // the component the searchlight will surround.
    public Vector2 size = Vector2.zero;                  // size of texture used to pin size of cutout hole.
    public bool overrideSize;                            // whether to override size with custom size
    RectTransform rectTransform;                   // search light canvas
    Image img;                                     // search light image
    /// <summary>
    /// An own copy so that each searchlight sends its own _textureRect; setting it on the shared
    /// material would move the hole in every searchlight using it.
    /// </summary>
    Material mat;                                  // unique instance of shader allows multiple instances of this class.
    Vector2 textureSize;                           // size of the texture asset.
    RectTransform lastTarget;                      // The last target that we drew the searchlight around

    void Awake()
    {
        // cache off references
        rectTransform = GetComponent<RectTransform>();
        img = GetComponent<Image>();

        // instanitate a new material
        mat = Instantiate(img.material);
        img.material = mat;

        // grab texture dimensions
        textureSize = new Vector2(img.sprite.rect.width, img.sprite.rect.height);

        // send searchlight rect to shader
        mat.SetVector("_screenRect", new Vector4(rectTransform.rect.x,
                                                 rectTransform.rect.y,
                                                 rectTransform.rect.width,
                                                 rectTransform.rect.height));

        if (target != null)
        {
            lastTarget = target;
            targetRect = GetScreenCoordinates(target);
        }
    }

    void Update()
    {
        if (target != null && gameObject.activeInHierarchy)
        {
            // Recomputes only when the target moved or was swapped. hasChanged is reset below, so
            // a still target costs nothing per frame.
            if ((target.hasChanged || target != lastTarget))
            {
                lastTarget = target;
                targetRect = GetScreenCoordinates(target);
                target.hasChanged = false;
            }
        }
    }

    // sets target position for clear hole around g.oj
    Vector4 targetRect
    {
        set {
            mat.SetVector("_textureRect", value);
        }
    }

    public Vector4 GetScreenCoordinates(RectTransform uiElement)
    {
        Rect result = UIManager.GetScreenCoordinates(uiElement);

        // Position is scaled by the searchlight canvas, but size by the sprite texture. So a
        // 200-wide hole over a 100-wide texture gives width 2.
        result.x = result.x / rectTransform.rect.width;
        result.y = result.y / rectTransform.rect.height;

        // Only the hole size is overridden; its position still follows the target.
        if (overrideSize)
        {
            result.width = size.x / textureSize.x;  // final width of hole
            result.height = size.y / textureSize.y; // final height of hole
        }
        else
        {
            result.width /= textureSize.x;          // final width of hole
            result.height /= textureSize.y;         // final height of hole
        }

        return new Vector4(result.x, result.y, result.width, result.height);
    }

    public void SetActive(bool value)
    {
        gameObject.SetActive(value);
    }
}
