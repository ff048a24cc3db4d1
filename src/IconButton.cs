/*
 * Shows one sprite from iconTextures in an Image, optionally mirrored on either axis, and offsets
 * the Image so that a sprite with an off-center pivot still appears centered on its anchor.
 * Callers pick the sprite by index. The flip setters reapply the scale and recompute the offset,
 * because the sign of the offset depends on the flip.
 */
using UnityEngine;
using UnityEngine.UI;

	public class IconButton : UIButtonBase
	{
		/// <summary>Indices into iconTextures of the icons callers ask for by name.</summary>
		public enum Icons
		{
			NONE,
			CHECK
		}

		[Header("Icon Button")] public Image icon;
		public Sprite[] iconTextures;
		public bool flipH;
		public bool flipV;

		/// <summary>
		/// Starts at 0, so Awake shows the first sprite whenever any sprites exist.
		/// </summary>
		private int iconIndex;

		public override void Awake()
		{
			base.Awake();
			UpdateFlip();
			if (iconTextures.Length > 0)
			{
				SetIcon(iconIndex);
			}
		}
		public void SetIcon(int index)
		{
			// An out-of-range index only logs a warning and leaves both the index and the shown
			// sprite unchanged.
			if (index >= 0 && index < iconTextures.Length)
			{
				iconIndex = index;
				SetIcon(iconTextures[iconIndex]);
			}
			else
			{
				Debug.LogWarning("IconButton :: SetIcon :: Index " + index + " is out of range", this);
			}
		}

		private void SetIcon(Sprite iconTexture)
		{
			icon.sprite = iconTexture;
			icon.SetNativeSize();
			UpdateIconPosition();
		}

		void UpdateIconPosition()
		{
			var spr = icon.sprite;
			if (spr.pivot.x == 0.5f && spr.pivot.y == 0.5f) // default position - no need to set position
				return;

			var offset = Vector2.zero;
			// Sprite.pivot is in pixels, so dividing by the rect size gives a fraction. For a
			// 100-pixel-wide sprite with pivot.x 20, pivotX is 0.2 and offset.x is round(0.3 *
			// 100) = 30, or -30 when flipped, because a negative scale mirrors the sprite around
			// its pivot.
			float pivotX = spr.pivot.x / spr.rect.width;
			if (pivotX != 0.5f)
			{
				offset.x =  Mathf.Round((0.5f - pivotX) * spr.rect.width * (flipH ? -1 : 1));
			}

			float pivotY = spr.pivot.y / spr.rect.height;
			if (pivotY != 0.5f)
			{
				offset.y =  Mathf.Round((0.5f - pivotY) * spr.rect.height * (flipV ? -1 : 1));
			}
			icon.rectTransform.anchoredPosition = offset;
		}

		void UpdateFlip()
		{
			if (flipH || flipV)
			{
				icon.transform.localScale = new Vector3(flipH ? -1 : 1, flipV ? -1 : 1, 1);
			}
			else
			{
				icon.transform.localScale = Vector3.one;
			}
		}

		public void SetFlipH(bool value)
		{
			flipH = value;
			UpdateFlip();
			// UpdateIconPosition reads the sprite's pivot and rect, so it runs only once a sprite
			// is set.
			if (icon.sprite != null) UpdateIconPosition();
		}

		public void SetFlipV(bool value)
		{
			flipV = value;
			UpdateFlip();
			if (icon.sprite != null) UpdateIconPosition();
		}

		public void ToggleFlipH()
		{
			flipH = !flipH;
			UpdateFlip();
			if (icon.sprite != null) UpdateIconPosition();
		}

		public void ToggleFlipV()
		{
			flipV = !flipV;
			UpdateFlip();
			if (icon.sprite != null) UpdateIconPosition();
		}
	}
