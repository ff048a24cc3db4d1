/*
 * Shows a remaining-seconds count as a localized duration string on a Text label. The string uses
 * the two largest units (days/hours, hours/minutes or minutes/seconds) or a single unit, and can
 * be wrapped in an extra localized format. Every assignment to secondsLeft, whether direct, via
 * OnTick or from a bound timer model's tick event, clamps the value, rebuilds timeSpan and calls
 * Refresh. Refresh lazily initializes, reloads localized patterns when the language has changed,
 * picks a pattern and arguments, shrinks the font to fit and places an optional icon beside the
 * text. Language and tick subscriptions are added on enable and removed on disable and destroy.
 */
using System;


namespace UnityEngine.UI
{
	public class LocalizedTimer : Text
	{
		#region Inspector Settings

		// Text Keys
		[HideInInspector] public string DHkey = "ID_TIME_D_H";
		/// <summary>
		/// Each key's localized text is used as a string.Format pattern: the two-unit keys receive
		/// two arguments and the single-unit keys one.
		/// </summary>
		[HideInInspector] public string Dkey = "ID_TIME_D";
		[HideInInspector] public string HMkey = "ID_TIME_H_M";
		[HideInInspector] public string Hkey = "ID_TIME_H";
		[HideInInspector] public string MSkey = "ID_TIME_M_S";
		[HideInInspector] public string Mkey = "ID_TIME_M";
		[HideInInspector] public string Skey = "ID_TIME_S";

		/// <summary>
		/// When set, its localized text is an outer pattern whose {0} receives the already
		/// formatted duration.
		/// </summary>
		[HideInInspector] protected string m_appendedKey = string.Empty;

		/// <summary>
		/// Writing this field directly does not refresh the label; only the secondsLeft property
		/// does. In edit mode with m_updateInEditor, Refresh reads it directly.
		/// </summary>
		public int m_secondsLeft;
		[SerializeField] protected bool m_updateInEditor;

		// icon
		[SerializeField] protected RectTransform m_icon;
		[SerializeField] protected Vector2 m_iconOffset = Vector2.zero;
		[SerializeField] protected bool m_alignIconLeft = true;

		/// <summary>
		/// When true, a zero second unit is dropped, so 2 days 0 hours uses Dkey with one argument
		/// instead of DHkey.
		/// </summary>
		[SerializeField] protected bool m_minimizeZeros;

		[SerializeField] protected bool m_autoResizeFont;

		/// <summary>
		/// -1 means the rect's own width is the limit; any larger value replaces that width when
		/// fitting the font.
		/// </summary>
		[SerializeField] protected float m_maxWidth = -1;

		#endregion

		/// <summary>
		/// Empty means no language has been captured yet; later it is compared with
		/// Localization.language to detect switches.
		/// </summary>
		private string currLanguage = string.Empty;
		/// <summary>
		/// -1 marks the baseline size as not yet captured; once set, auto-resizing always scales
		/// from it, so repeated shrinking never compounds.
		/// </summary>
		private int orgFontSize = -1;

		// Localized strings:
		private string currLocalizedString;
		private string localizedDHkey;
		private string localizedDkey;
		private string localizedHMkey;
		private string localizedHkey;
		private string localizedMSkey;
		private string localizedMkey;
		private string localizedSkey;
		private string localizedAppendedKey;

		// Members:
		private TimeSpan timeSpan;
		private TimeSpan aSecondtimeSpan;
		/// <summary>
		/// Reused between refreshes and reallocated only when the needed argument count changes
		/// between one and two.
		/// </summary>
		private object[] parameters;
		/// <summary>
		/// False forces RefreshKeys on the next Refresh; LanguageChanged clears it.
		/// </summary>
		private bool keysRefreshed;

		private Image m_iconImage;
		private bool initialized;

		private string m_timerID;
		private Backend.Model.TimerModel m_timerModel;

		/// <summary>
		/// Runs once per instance: captures the font size and language and subscribes to language
		/// changes.
		/// </summary>
		protected void Init()
		{
			if (initialized)
				return;

			if (orgFontSize == -1)
				orgFontSize = fontSize;

			text = string.Empty;

			if (currLanguage == string.Empty)
				currLanguage = Localization.language;

			global::LocalizationEvents.languageChangedEvent += LanguageChanged;

			if (currLanguage != Localization.language)
				LanguageChanged(Localization.language);

			initialized = true;
		}

		protected override void OnEnable()
		{
			base.OnEnable();

			if (Application.isPlaying)
			{
				Init();

				// Removing before adding leaves exactly one subscription, even though Init may
				// have just added one.
				global::LocalizationEvents.languageChangedEvent -= LanguageChanged;
				global::LocalizationEvents.languageChangedEvent += LanguageChanged;

				if (timerModel != null)
				{
					timerModel.TimerTickEvent -= OnUpdateTime;
					timerModel.TimerTickEvent += OnUpdateTime;

					// Assigning through the property refreshes the label with the model's current
					// remaining time.
					secondsLeft = timerModel.secondsRemaining;
				}

				// Catches a language switch that happened while disabled, since the handler is
				// removed in OnDisable.
				if (currLanguage != Localization.language)
					LanguageChanged(Localization.language);
			}
		}

		protected override void OnDisable()
		{
			global::LocalizationEvents.languageChangedEvent -= LanguageChanged;

			if (timerModel != null)
				timerModel.TimerTickEvent -= OnUpdateTime;

			base.OnDisable();
		}

		protected override void OnDestroy()
		{
			global::LocalizationEvents.languageChangedEvent -= LanguageChanged;

			if (timerModel != null)
				timerModel.TimerTickEvent -= OnUpdateTime;

			base.OnDestroy();
		}

		private void LanguageChanged(string language)
		{
			// Skips reloading patterns when the language did not really change.
			if (currLanguage == language)
				return;

			currLanguage = language;
			keysRefreshed = false;
			Refresh();
		}

		/// <summary>
		/// Local countdown for use without a timer model; the setter clamps at zero and refreshes.
		/// </summary>
		public void OnTick()
		{
			secondsLeft -= 1;
		}

		private void OnUpdateTime()
		{
			secondsLeft = timerModel.secondsRemaining;
		}

		private void RefreshKeys()
		{
			localizedDHkey = Localization.GetLocalizedString(DHkey);
			localizedDkey = Localization.GetLocalizedString(Dkey);
			localizedHMkey = Localization.GetLocalizedString(HMkey);
			localizedHkey = Localization.GetLocalizedString(Hkey);
			localizedMSkey = Localization.GetLocalizedString(MSkey);
			localizedMkey = Localization.GetLocalizedString(Mkey);
			localizedSkey = Localization.GetLocalizedString(Skey);

			if (!string.IsNullOrEmpty(m_appendedKey))
				localizedAppendedKey = Localization.GetLocalizedString(m_appendedKey);

			keysRefreshed = true;
		}

		/// <summary>
		/// Picks the largest non-zero unit. For example, 90061 seconds gives 1d 1h 1m 1s, so DHkey
		/// with (1, 1). 3600 seconds gives 1h 0m: with m_minimizeZeros that is Hkey with (1),
		/// otherwise HMkey with (1, 0).
		/// </summary>
		private void UpdateParameters()
		{
			if (timeSpan.Days != 0)
			{
				if (timeSpan.Hours != 0 || !m_minimizeZeros)
				{
					currLocalizedString = localizedDHkey;
					if (parameters == null || parameters.Length != 2)
						parameters = new object[2];
					parameters[0] = timeSpan.Days;
					parameters[1] = timeSpan.Hours;
				}
				else
				{
					if (parameters == null || parameters.Length != 1)
						parameters = new object[1];
					parameters[0] = timeSpan.Days;
					currLocalizedString = localizedDkey;
				}
			}
			else if (timeSpan.Hours != 0)
			{
				if (timeSpan.Minutes != 0 || !m_minimizeZeros)
				{
					currLocalizedString = localizedHMkey;
					if (parameters == null || parameters.Length != 2)
						parameters = new object[2];
					parameters[0] = timeSpan.Hours;
					parameters[1] = timeSpan.Minutes;
				}
				else
				{
					if (parameters == null || parameters.Length != 1)
						parameters = new object[1];
					parameters[0] = timeSpan.Hours;
					currLocalizedString = localizedHkey;
				}
			}
			else if (timeSpan.Minutes != 0)
			{
				if (timeSpan.Seconds != 0 || !m_minimizeZeros)
				{
					currLocalizedString = localizedMSkey;
					if (parameters == null || parameters.Length != 2)
						parameters = new object[2];

					parameters[0] = timeSpan.Minutes;
					parameters[1] = timeSpan.Seconds;
				}
				else
				{
					if (parameters == null || parameters.Length != 1)
						parameters = new object[1];

					parameters[0] = timeSpan.Minutes;
					currLocalizedString = localizedMkey;
				}
			}
			else
			{
				// Zero seconds also lands here, so a finished timer shows the seconds pattern with
				// 0.
				currLocalizedString = localizedSkey;
				if (parameters == null || parameters.Length != 1)
					parameters = new object[1];
				parameters[0] = timeSpan.Seconds;
			}
		}

		public void Refresh()
		{
			if (!initialized)
				Init();

			if (orgFontSize == -1)
				orgFontSize = fontSize;

			// !this uses Unity's destroyed-object equality. The model handler is removed so later
			// ticks stop reaching this label.
			if (!this || !gameObject.scene.IsValid())
			{
				Debug.LogError("Trying to update time on destroyed object : " + timerID);
				if (timerModel != null)
					timerModel.TimerTickEvent -= OnUpdateTime;
				return;
			}

			// In edit mode without live updating, a fixed placeholder is shown at the original
			// font size.
			if (!Application.isPlaying && !m_updateInEditor)
			{
				fontSize = orgFontSize;
				text = "0h 0m";
				UpdateIconPosition();

				return;
			}

			if (!Application.isPlaying && m_updateInEditor)
			{
				// In edit mode, timeSpan is rebuilt from the serialized field because the property
				// setter may not have run.
				timeSpan = TimeSpan.FromSeconds(m_secondsLeft);
			}

			if (!keysRefreshed)
			{
				RefreshKeys();
			}

			// Update member variables
			UpdateParameters();

			// Update the label
			if (string.IsNullOrEmpty(localizedAppendedKey))
				text = AutoResizeLabel(string.Format(currLocalizedString, parameters));
			else
				text = AutoResizeLabel(string.Format(localizedAppendedKey, string.Format(currLocalizedString, parameters)));

			UpdateIconPosition();
		}

		/// <summary>
		/// Measures the text at the original size and scales the font down proportionally. For
		/// example, with a 200-wide limit and text measuring 300 at size 30, the size becomes
		/// floor(30 × 196 / 300) = 19. The text is returned unchanged; only fontSize changes.
		/// </summary>
		public virtual string AutoResizeLabel(string text)
		{
			string newText = text;

			if (orgFontSize == -1)
				orgFontSize = fontSize;

			// resize font
			if (m_autoResizeFont)
			{
				TextGenerator fontSizeGenerator = new TextGenerator();
				var size = rectTransform.rect.size;
				if (m_maxWidth > -1)
					size.x = m_maxWidth;

				TextGenerationSettings fontGenerationSettings = GetGenerationSettings(size);
				fontGenerationSettings.fontSize = orgFontSize;
				// Measuring out of bounds keeps the rect from clipping the width that is returned.
				fontGenerationSettings.generateOutOfBounds = true;

				// In play mode the measured width is scaled by UIManager.screenHeightScaleOffset
				// before it is compared with the limit.
				float textWidth = fontSizeGenerator.GetPreferredWidth(newText, fontGenerationSettings) * (Application.isPlaying ? UIManager.screenHeightScaleOffset : 1.0f);

				if (textWidth > size.x)
				{
					fontSize = Mathf.FloorToInt(orgFontSize * ((size.x - 4.0f) / textWidth));
				}
				else
				{
					fontSize = orgFontSize;
				}
			}

			return newText;
		}

		private void UpdateIconPosition()
		{
			if (m_icon == null)
				return;

			// Starts at the rect's left edge, with y centring the text line in the top band; each
			// alignment case then replaces or shifts these values.
			Vector2 desiredPosition = new Vector2(-rectTransform.rect.width * 0.5f, rectTransform.rect.height * 0.5f - preferredHeight*0.5f);

			switch (alignment)
			{
			case TextAnchor.UpperLeft:
				desiredPosition += new Vector2(!m_alignIconLeft ? preferredWidth : 0.0f, 0.0f);
				break;
			case TextAnchor.UpperCenter:
				// For centred text, the text spans ±preferredWidth/2, so the icon goes at the
				// start or the end of it.
				desiredPosition.x = preferredWidth * 0.5f * (!m_alignIconLeft ? 1 : -1);
				break;
			case TextAnchor.UpperRight:
				desiredPosition.x = m_alignIconLeft ? rectTransform.rect.width * 0.5f - preferredWidth : rectTransform.rect.width * 0.5f;
				break;
			case TextAnchor.MiddleLeft:
				desiredPosition += new Vector2(!m_alignIconLeft ? preferredWidth : 0.0f, 0.0f);
				desiredPosition.y = 0.0f;
				break;
			case TextAnchor.MiddleCenter:
				desiredPosition.x = preferredWidth * 0.5f * (!m_alignIconLeft ? 1 : -1);
				desiredPosition.y = 0.0f;
				break;
			case TextAnchor.MiddleRight:
				desiredPosition.x = m_alignIconLeft ? rectTransform.rect.width * 0.5f - preferredWidth : rectTransform.rect.width * 0.5f;
				desiredPosition.y = 0.0f;
				break;
			case TextAnchor.LowerLeft:
				desiredPosition += new Vector2(!m_alignIconLeft ? preferredWidth : 0.0f, 0.0f);
				desiredPosition.y = -rectTransform.rect.height * 0.5f + preferredHeight * 0.5f;
				break;
			case TextAnchor.LowerCenter:
				desiredPosition.x = preferredWidth * 0.5f * (!m_alignIconLeft ? 1 : -1);
				desiredPosition.y = -rectTransform.rect.height * 0.5f + preferredHeight * 0.5f;
				break;
			case TextAnchor.LowerRight:
				desiredPosition.x = m_alignIconLeft ? rectTransform.rect.width * 0.5f - preferredWidth : rectTransform.rect.width * 0.5f;
				desiredPosition.y = -rectTransform.rect.height * 0.5f + preferredHeight * 0.5f;
				break;
			}

			// Shifts by the icon's width share on the text side of its pivot, so its edge meets
			// the text. For example, MiddleCenter with text width 100, aligned left and an icon 20
			// wide with pivot 0.5 gives x = -50 - 10 = -60.
			Vector2 offset = new Vector2(m_icon.rect.width * (m_alignIconLeft ? 1.0f - m_icon.pivot.x : m_icon.pivot.x) * (!m_alignIconLeft ? 1 : -1), 0.0f);
			Vector2 scaledOffset = m_iconOffset;
			// The user offset's x is mirrored, so positive values move away from the text on
			// either side.
			scaledOffset.x = scaledOffset.x * (!m_alignIconLeft ? 1 : -1);
			// Rounded to whole units to keep the icon on exact positions.
			m_icon.anchoredPosition = RoundVector(desiredPosition + offset + scaledOffset);
		}

		private Vector2 RoundVector(Vector2 vector)
		{
			vector.x = Mathf.Round(vector.x);
			vector.y = Mathf.Round(vector.y);
			return vector;
		}

		#region properties

		public string timerID
		{
			// An empty or null ID is stored but leaves the current model bound.
			set
			{
				m_timerID = value;
				if (!string.IsNullOrEmpty(m_timerID))
				{
					timerModel = Backend.Services.TimerService.GetTimer(m_timerID, true);
				}
			}
			get
			{
				return m_timerID;
			}
		}

		public Backend.Model.TimerModel timerModel
		{
			set
			{
				// The subscription moves from the old model to the new one. Removing before adding
				// avoids a duplicate when the same model is reassigned. Assigning null only
				// unsubscribes and leaves secondsLeft as it was.
				var originModel = m_timerModel;
				m_timerModel = value;
				if (originModel != null)
					originModel.TimerTickEvent -= OnUpdateTime;
				if (m_timerModel != null)
				{
					m_timerModel.TimerTickEvent -= OnUpdateTime;
					m_timerModel.TimerTickEvent += OnUpdateTime;

					secondsLeft = m_timerModel.secondsRemaining;
				}
			}
			get
			{
				return m_timerModel;
			}
		}

		public int secondsLeft
		{
			// Negative values are clamped to 0, and every assignment refreshes, even when the
			// value is unchanged.
			set
			{
				m_secondsLeft = value;
				if (m_secondsLeft < 0)
					m_secondsLeft = 0;

				timeSpan = TimeSpan.FromSeconds(m_secondsLeft);
				Refresh();
			}

			get
			{
				return m_secondsLeft;
			}
		}

		public void AppendKey(string key)
		{
			m_appendedKey = key;
			// If the patterns are already loaded, this localizes at once because RefreshKeys will
			// not run again until the language changes. The label itself updates only on the next
			// refresh.
			if (keysRefreshed && !string.IsNullOrEmpty(m_appendedKey))
				localizedAppendedKey = Localization.GetLocalizedString(m_appendedKey);
		}

		public Image icon
		{
			get
			{
				if (m_icon == null)
					return null;

				// The Image is looked up once on m_icon and then cached.
				if (m_iconImage == null)
					m_iconImage = m_icon.GetComponent<Image>();

				return m_iconImage;
			}
		}

		#endregion
	}
}
