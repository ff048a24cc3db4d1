/*
 * Shows progress as a label holding the value and the target, plus a bar whose width is the full
 * width times value over target. Init must be called first: it records the bar's full size,
 * creates the two label arguments and sets the target to 1 and the value to 0. Each set of Value
 * or Target reformats its argument, refreshes the label and resizes the bar.
 */
using System.Globalization;
using UnityEngine;

	public class ProgressBar : MonoBehaviour
	{
		public UnityEngine.UI.LocalizedText valueLabel;
		public RectTransform bar;
		public Sprite completeBarGraphics;
		
		int m_value;
		int m_target;
		float m_percentage;
		
		object[] labelParams;

		Vector2 barSize;
		private UnityEngine.UI.Image barImg;
		private Sprite defaultBarGraphics;

		public void Init()
		{
			barSize = bar.sizeDelta;

			labelParams = new object[2];

			m_target = 1;
			m_value = 0;

			valueLabel.silentKey = "ID_EVENTS_PROGRESSION_PROGRESS_BAR";

			UpdateLabel();
			UpdateProgressBar();
		}

		void UpdateLabel()
		{
			valueLabel.parameters = labelParams;
			valueLabel.Refresh();
		}

		void UpdateProgressBar()
		{
			// Value 3 with Target 4 gives 0.75, so the bar takes three quarters of the width
			// recorded in Init.
			Percentage = (float)Value/(float)Target;

			if (Percentage >= 1 && completeBarGraphics != null)
			{
				// The Image and its original sprite are cached only when the bar first fills, so
				// dropping below full later restores that sprite.
				if (barImg == null) barImg = bar.GetComponent<UnityEngine.UI.Image>();
				if (defaultBarGraphics == null) defaultBarGraphics = barImg.sprite;
				barImg.sprite = completeBarGraphics;
			}
			else if (Percentage < 1 && barImg != null && barImg.sprite != defaultBarGraphics)
			{
				barImg.sprite = defaultBarGraphics;
			}

			bar.sizeDelta = new Vector2(barSize.x * Percentage, barSize.y);
		}

		public int Target
		{
			get
			{
				return m_target;
			}
			set
			{
				m_target = value;
				
				labelParams [1] = m_target.ToString ("N0", CultureInfo.InstalledUICulture);
				UpdateLabel ();
				UpdateProgressBar();
			}
		}

		public int Value
		{
			get
			{
				return m_value;
			}
			set
			{
				// Caps the value at Target, so Value never exceeds the target that is set at that
				// moment.
				m_value = Mathf.Min(value, Target);
				labelParams[0] = m_value.ToString("N0", CultureInfo.InstalledUICulture);
				UpdateLabel();
				UpdateProgressBar();
			}
		}

		public float Percentage
		{
			get
			{
				return m_percentage;
			}
			private set
			{
				m_percentage = value;
			}
		}
	}
