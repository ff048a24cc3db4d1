/*
 * Builds a general message popup with a header, a message, buttons, an optional icon and an
 * optional image. Init records the original header and message layout, which AdaptSize later uses
 * as its baseline. ShowDefaultPopup applies the options, shows the popup and then calls AdaptSize.
 * AdaptSize moves the text down below the icon and any extra header height, and switches to a
 * scroll view when the message is taller than 640 or an image is set. It then grows the popup by
 * the height differences. Hide releases the input blocker and destroys the object, so each
 * instance is used only once.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;



    public class DefaultPopup : PopupBase {

		public Image m_icon;
		public LocalizedText m_header;
		public LocalizedText m_message;

		public RectTransform scroller;
		public RectTransform scrollbar;
		public RectTransform scrollerContent;
		public LocalizedText m_scrollableMessage;
		public Image scrollerImage;
		public GameObject closeButton;

		ScrollRect scrollRect;
		Vector2 orgHeaderPos;
		float orgHeaderHeight;
		Vector2 orgMessagePos;
		Vector2 orgMessageOffsetMin;
		/// <summary>
		/// A non-empty id forces the scroll layout and shows that image above the scrollable text.
		/// </summary>
		string imageId = string.Empty;
		UnityAction extCloseAction;

		public override void Init() {
			base.Init();
			rectTransform = GetComponent<RectTransform>();
			m_icon.gameObject.SetActive(false);

			orgHeaderPos = m_header.rectTransform.anchoredPosition;
			orgHeaderHeight = m_header.rectTransform.rect.height;

			orgMessagePos = m_message.rectTransform.anchoredPosition;
			orgMessageHeight = m_message.rectTransform.rect.height;
			orgMessageOffsetMin = m_message.rectTransform.offsetMin;

		}


	public void ShowDefaultPopup(string header, string message, PopupManager.PopupButtonData[] buttons, PopupManager.PopupOptions options = null, UnityAction closeAction = null) {


		// With null options the buttons use the default layout, and both the icon and the close
		// button are hidden.
		bool forceVerticalButtonLayout = false;
		if (options != null) {
			forceVerticalButtonLayout = options.forceVerticalButtonLayout;
		}
		base.Show(buttons, closeAction, forceVerticalButtonLayout);


		m_header.key = header;
		m_message.key = message;


		if (options != null) {
			if (options.icon != null) {
				m_icon.gameObject.SetActive(true);
				m_icon.sprite = options.icon;
				m_icon.SetNativeSize();
			} else {
				m_icon.gameObject.SetActive(false);
			}

			closeButton.SetActive(options.showCloseButton);
			extCloseAction = options.closeAction;
			imageId = options.imageId;
		} else {
			m_icon.gameObject.SetActive(false);
			closeButton.SetActive(false);
		}


		gameObject.SetActive(true);
		// Runs last, because it reads the icon's active state and the header and message set
		// above.
		AdaptSize();
		UIManager.SetInputBlocker("defaultPopup", true);

	}

	public void AdaptSize() {

		float iconHeight = 0f;
		if (m_icon.gameObject.activeSelf) {
			iconHeight = m_icon.preferredHeight;
		}

		//move text down if icon is shown
		m_header.rectTransform.anchoredPosition = (orgHeaderPos) - new Vector2(0f, iconHeight);


		// Header growth beyond its original height, never negative: with an original height of 60,
		// a preferred height of 95 gives 35, and 40 gives 0.
		float extraHeaderHeight = (m_header.preferredHeight - orgHeaderHeight) > 0f ? (m_header.preferredHeight - orgHeaderHeight) : 0f;
		Debug.Log("m_header.preferredHeight " + m_header.preferredHeight);
		m_header.rectTransform.sizeDelta = new Vector2(m_header.rectTransform.sizeDelta.x, orgHeaderHeight + extraHeaderHeight);

		m_message.rectTransform.anchoredPosition = (orgMessagePos) - new Vector2(0f, iconHeight + extraHeaderHeight);



		float newContentHeight = Mathf.Ceil(m_message.preferredHeight);

		float maxMessageHeight = 640f;

		// In scroll mode the message is counted as exactly 640 tall, so the popup stops growing
		// and the extra text scrolls instead.
		if (m_message.preferredHeight > maxMessageHeight || !string.IsNullOrEmpty(imageId)) {
			newContentHeight = maxMessageHeight;
			m_message.gameObject.SetActive(false);
			scroller.gameObject.SetActive(true);
			scrollbar.gameObject.SetActive(true);


			if (scrollRect == null) {
				scrollRect = scroller.GetComponent<ScrollRect>();
			}
			// Starts the scroll view at the top.
			scrollRect.verticalNormalizedPosition = 1;
			scroller.anchoredPosition = orgMessagePos - new Vector2(0f, iconHeight + extraHeaderHeight);

			scrollbar.anchoredPosition = new Vector2(scrollbar.anchoredPosition.x, scroller.anchoredPosition.y);

			scroller.offsetMin = orgMessageOffsetMin;

			scrollbar.offsetMin = new Vector2(scrollbar.offsetMin.x, orgMessageOffsetMin.y);
			m_scrollableMessage.text = m_message.text;


			float imgHeight = 0;
			if (!string.IsNullOrEmpty(imageId)) {
				scrollerImage.sprite = IconData.GetSprite(IconData.UiIconCollections.popupImages, imageId);
				scrollerImage.SetNativeSize();
				scrollerImage.gameObject.SetActive(true);
				// The space the image takes at the top of the content; the text's top offset is
				// pushed down by this amount.
				imgHeight = scrollerImage.rectTransform.sizeDelta.y - scrollerImage.rectTransform.anchoredPosition.y;
			} else {
				scrollerImage.gameObject.SetActive(false);
			}

			m_scrollableMessage.rectTransform.offsetMax = new Vector2(m_scrollableMessage.rectTransform.offsetMax.x, -imgHeight);

			// The content height is the message height plus the image plus 50 units of padding.
			scrollerContent.sizeDelta = new Vector2(m_message.rectTransform.rect.width, m_message.preferredHeight + imgHeight + 50);
			// Scrolling is turned on only when the content is taller than the 640 viewport.
			scrollRect.vertical = scrollerContent.sizeDelta.y > maxMessageHeight;





		} else {
			m_message.gameObject.SetActive(true);
			scroller.gameObject.SetActive(false);
			scrollbar.gameObject.SetActive(false);

		}


		float diffMessageHeight = newContentHeight - orgMessageHeight;
		float diffBtnHodlerHeight = m_buttonLayout.height - orgBtnHolderHeight;


		Vector2 sizeDelta = rectTransform.sizeDelta;
		// Example: orgHeight 500, orgMessageHeight 100 and content 300 add 200; with no button
		// change, an icon of 80 and 35 extra header height, the popup becomes 815.
		sizeDelta.y = orgHeight + diffMessageHeight + diffBtnHodlerHeight + iconHeight + extraHeaderHeight;
		rectTransform.sizeDelta = sizeDelta;
		// When the button holder shrinks, the visible text area's bottom edge is moved by the
		// change.
		if (diffBtnHodlerHeight < 0) {
			if (m_message.gameObject.activeSelf) {
				Vector2 offsetMin = m_message.rectTransform.offsetMin;
				offsetMin.y = offsetMin.y + (sizeDelta.y - orgHeight - diffMessageHeight);
				m_message.rectTransform.offsetMin = offsetMin;
			} else {
					Vector2 offsetMin = scroller.offsetMin;
					offsetMin.y = offsetMin.y + diffBtnHodlerHeight;
					scroller.offsetMin = offsetMin;
					Vector2 offsetMin2 = scrollbar.offsetMin;
					offsetMin2.y = offsetMin2.y + diffBtnHodlerHeight;
					scrollbar.offsetMin = offsetMin2;
			}
		}


		m_buttonLayout.rectTransform.anchoredPosition = orgBthHolderPos + new Vector3(0, diffBtnHodlerHeight, 0);

	}

	public override void Hide() {
		base.Hide();
		UIManager.SetInputBlocker("defaultPopup", false);
		// Destroying the object means a later popup needs a new instance.
		Destroy(this.gameObject);
	}

	public void OnClose() {
		Debug.Log("popup closed : " + (extCloseAction != null));
		// Runs before Hide, since Hide destroys this object.
		if (extCloseAction != null) {
			extCloseAction();
		}
		Hide();
	}
}
