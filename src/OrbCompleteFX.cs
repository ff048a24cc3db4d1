using UnityEngine;
using DG.Tweening;

public class OrbCompleteFX : MonoBehaviour {

	#region Public Vars
	public Material material {
		get {
			if (m_mat == null) {
				m_mat = GetComponent<Renderer>().material;
			}
			return m_mat;
		}
	}

	private Material m_mat;

	#endregion

	#region Public methods
	private Sequence sequence;
	void OnEnable()
	{
		material.SetColor("_TintColor", ColorUtil.ClearWhite);
		transform.localScale = Vector3.zero;
		sequence = DOTween.Sequence();
		sequence.AppendInterval(Random.Range(0.0f, 0.4f));
		sequence.Append(material.DOColor(Color.white, "_TintColor", 0.2f));
		sequence.Join(transform.DOScale(1, 0.2f));
		sequence.Append(material.DOColor(ColorUtil.ClearWhite, "_TintColor", 0.4f));
		sequence.Join(transform.DOScale(0, 0.4f));
	}
	#endregion
}
