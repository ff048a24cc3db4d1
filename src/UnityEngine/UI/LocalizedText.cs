/*
 * A UI Text label that shows the localized string for its key and keeps it up to date. Refresh
 * resolves the key: it looks up the string, formatted with any stored parameters, lets
 * AutoResizeLabel shrink the font when that mode is set, and then resizes the rect to the
 * preferred width, height or both. Refresh runs from Awake or Start depending on the init scope.
 * It also runs on re-enable after a language change, on the language-changed and
 * localization-updated events, and when the key, parameters or localize flag change. With
 * localization off, assigning text applies the font fit and rect resize instead.
 */
#define LOCALIZE
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.UI
{
	/// <summary>
	/// Localized label, respects a key from Localize, updates when language changes.
	/// </summary>
	public class LocalizedText : Text
	{

		/// <summary>
		/// fontSize shrinks the font in AutoResizeLabel; width, height and both resize the rect
		/// after the text is set; none does neither.
		/// </summary>
		protected enum AutoResizes
		{
			none,
			width,
			height,
			both,
			fontSize
		}

		/// <summary>
		/// Chooses whether Awake or Start makes the first Refresh; none leaves it to OnEnable, the
		/// events or the property setters.
		/// </summary>
		protected enum InitScope
		{
			none,
			awake,
			start
		}

		[SerializeField]
		protected AutoResizes m_autoResize;
		private List<object> m_parameters = null;
		[SerializeField]
		protected bool m_updateInEditor = false;
		[SerializeField]
		protected InitScope m_initScope = InitScope.start;
		/// <summary>
		/// A value above -1 replaces the rect width as the limit used when fitting the font size.
		/// </summary>
		[SerializeField]
		protected float m_maxWidth = -1f;
		[SerializeField]
		protected bool m_localize = true;
		[SerializeField]
		protected string m_category = string.Empty;
		[SerializeField]
		protected string m_key = Localization.EMPTY_KEY;

		/// <summary>
		/// Language the text was last built for, compared with the current language to catch
		/// changes made while disabled.
		/// </summary>
		private string currLanguage = string.Empty;
		/// <summary>
		/// Captured on the first Refresh or AutoResizeLabel, so every font fit starts from the
		/// designed size rather than an already shrunk one.
		/// </summary>
		private int orgFontSize = -1;

		protected override void Awake()
		{
			base.Awake();
			// A label left at the empty key refreshes in Awake whatever the init scope.
			if(m_initScope == InitScope.awake || m_key == Localization.EMPTY_KEY)
				Refresh();
		}

		protected override void Start()
		{
			base.Start();
			if(m_initScope == InitScope.start)
				Refresh();
		}

		public void Init(string newKey)
		{
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			// Events are joined only in play mode; OnDisable and OnDestroy remove them, and
			// removing a handler that was never added has no effect.
			if(Application.isPlaying)
			{
				if(currLanguage == string.Empty)
					currLanguage = Localization.language;

				LocalizationEvents.languageChangedEvent += LanguageChanged;
				LocalizationEvents.localizationUpdatedEvent += OnLocalizationUpdatedEvent;

				// A language switch made while disabled is caught here, since its event was not
				// received.
				if(currLanguage != Localization.language)
					LanguageChanged(Localization.language);
				else if (m_key != Localization.EMPTY_KEY && text == string.Empty) // if the key has been changed before the Language Initialized
					Refresh();

			}
		}

		protected override void OnDisable()
		{
			LocalizationEvents.languageChangedEvent -= LanguageChanged;
			LocalizationEvents.localizationUpdatedEvent -= OnLocalizationUpdatedEvent;
			base.OnDisable();
		}

		protected override void OnDestroy()
		{
			LocalizationEvents.languageChangedEvent -= LanguageChanged;
			LocalizationEvents.localizationUpdatedEvent -= OnLocalizationUpdatedEvent;
			base.OnDestroy();
		}

		private void OnLocalizationUpdatedEvent()
		{
			Refresh();
		}

		private void LanguageChanged(string language)
		{
			if(currLanguage != language)
			{
				currLanguage = language;
				Refresh();
			}
		}

		/// <summary>
		/// SetParam replaces all parameters with this one, while AddParam appends; a string
		/// parameter is localized now, so it does not follow a later language change.
		/// </summary>
		public void SetParam(string param, bool localize = true, bool apply = true)
		{
			if(localize)
			{
				AddObjectParam(Localization.GetLocalizedString(param), apply, true);
			}
			else
			{
				AddObjectParam(param, apply, true);
			}
		}

		public void SetParam(float param, bool apply = true)
		{
			AddObjectParam(param, apply, true);
		}

		public void SetParam(int param, bool apply = true)
		{
			AddObjectParam(param, apply, true);
		}

		public void SetParam(System.DateTime param, bool apply = true)
		{
			AddObjectParam(param, apply, true);
		}

		/// <summary>
		/// Passing apply as false lets several parameters be added before a single ApplyParams
		/// call.
		/// </summary>
		public void AddParam(string param, bool localize = true, bool apply = true)
		{
			if(localize)
			{
				AddObjectParam(Localization.GetLocalizedString(param), apply);
			}
			else
			{
				AddObjectParam(param, apply);
			}
		}

		public void AddParam(float param, bool apply = true)
		{
			AddObjectParam(param, apply);
		}

		public void AddParam(int param, bool apply = true)
		{
			AddObjectParam(param, apply);
		}

		public void AddParam(System.DateTime param, bool apply = true)
		{
			AddObjectParam(param, apply);
		}

		/// <summary>
		/// A new list needs no clearing, so clear only matters when parameters already exist.
		/// </summary>
		private void AddObjectParam(object param, bool apply = true, bool clear = false)
		{
			if(m_parameters == null)
				m_parameters = new List<object>();
			else if(clear)
				ClearParams();

			m_parameters.Add(param);

			if(apply)
				ApplyParams();
		}

		public void ApplyParams()
		{
			Refresh();
		}

		public void ClearParams()
		{
			if(m_parameters != null)
				m_parameters.Clear();
		}

		/// <summary>
		/// The getter returns a copy, so editing the array leaves the label unchanged; the setter
		/// copies the input and refreshes.
		/// </summary>
		public object[] parameters
		{
			get
			{
				if(m_parameters == null) m_parameters = new	List<object>();
				return m_parameters.ToArray();
			}
			set
			{
				m_parameters = value.ToList();
				Refresh();
			}
		}

		public string key
		{
			get { return m_key; }
			set
			{
				// Assigning the same key still refreshes when the text was built for another
				// language.
				if(value != key || currLanguage != Localization.language)
				{
					m_key = value;
					Refresh();
				}
			}
		}

		/// <summary>
		/// Changes the key without a refresh; the text follows on the next Refresh, or in OnEnable
		/// if the text is still empty.
		/// </summary>
		public string silentKey
		{
			set { m_key = value; }
		}

		public bool localize
		{
			get { return m_localize; }
			set
			{
				// Only turning localization on refreshes; turning it off keeps the current text
				// until new text is assigned.
				bool old = m_localize;
				m_localize = value;
				if(m_localize && !old) Refresh();
			}
		}

		public void Refresh()
		{
			if (orgFontSize == -1)
			{
				orgFontSize = this.fontSize;
			}

			if(m_localize)
			{
				currLanguage = Localization.language;
				// Until the data is ready, the raw key is shown at the original size, and a load
				// starts unless one is already running.
				if(!Localization.localizationReady)
				{
					if(Localization.localizationLoading == false)
						Localization.UpdateData();

					this.fontSize = orgFontSize;
					this.text = key;
					return;
				}

				// In the editor outside play mode, the key itself is shown unless m_updateInEditor
				// is set.
				if(!Application.isPlaying && !m_updateInEditor)
				{
					this.fontSize = orgFontSize;
					this.text = key;
					return;
				}

				// The parameters getter never returns null, so only the length decides between
				// plain and formatted lookup.
				if(parameters == null || parameters.Length == 0)
					this.text = AutoResizeLabel(key);
				else
					this.text = AutoResizeLabel(key, parameters);
				
				switch(m_autoResize)
				{
				case AutoResizes.width:
					UpdateToPreferedWidth();
					break;
				
				case AutoResizes.height:
					UpdateToPreferedHeight();
					break;
				
				case AutoResizes.both:
					UpdateToPreferedSize();
					break;
				}
			}
		}

		public override string text
		{
			get
			{
				return base.text;
			}
			set
			{
				// With localization off, assigned text gets the font fit and rect resize that
				// Refresh would do; with it on, Refresh has already done them, so the value is
				// stored as is.
				if(!m_localize)
				{
					base.text = AutoResizeLabel(value);
					
					switch(m_autoResize)
					{
					case AutoResizes.width:
						UpdateToPreferedWidth();
						break;
					
					case AutoResizes.height:
						UpdateToPreferedHeight();
						break;
					
					case AutoResizes.both:
						UpdateToPreferedSize();
						break;
					}
				}
				else
				{
					base.text = value;
				}
			}
		}

		public virtual string AutoResizeLabel(string key, object[] parameters = null)
		{
			var label = key;

			if (orgFontSize == -1)
			{
				orgFontSize = this.fontSize;
			}

			if(m_localize)
			{
				if(parameters == null || parameters.Length == 0)
					label = Localization.GetLocalizedString(key);
				else
					label = Localization.GetLocalizedString(key, parameters);
			}

			// The width is measured at the original size, multiplied by
			// UIManager.screenHeightScaleOffset during play; with size 30, area width 200 and
			// measured width 300, the font becomes FloorToInt(30 * 200 / 300) = 20.
			if(m_autoResize == AutoResizes.fontSize)
			{
				TextGenerator generator = new TextGenerator();
				Vector2 areaSize = this.rectTransform.rect.size;
				if(m_maxWidth > -1f)
					areaSize.x = m_maxWidth;

				TextGenerationSettings settings = GetGenerationSettings(areaSize);
				settings.fontSize = orgFontSize;
				var length = generator.GetPreferredWidth(label, settings)*(Application.isPlaying ? UIManager.screenHeightScaleOffset : 1f);

				if(length > areaSize.x)
					this.fontSize = Mathf.FloorToInt(orgFontSize * (areaSize.x / length));
				else
					this.fontSize = orgFontSize;
			}

			return label;
		}

		/// <summary>
		/// These three methods copy the text's preferred height, width or both into the rect's
		/// sizeDelta.
		/// </summary>
		public void UpdateToPreferedHeight()
		{
			var newSize = this.rectTransform.sizeDelta;
			newSize.y = this.preferredHeight;
			this.rectTransform.sizeDelta = newSize;
		}

		public void UpdateToPreferedWidth()
		{
			var newSize = this.rectTransform.sizeDelta;
			newSize.x = this.preferredWidth;
			this.rectTransform.sizeDelta = newSize;
		}

		public void UpdateToPreferedSize()
		{
			var newSize = this.rectTransform.sizeDelta;
			newSize.x = this.preferredWidth;
			newSize.y = this.preferredHeight;
			this.rectTransform.sizeDelta = newSize;
		}
	}
}
