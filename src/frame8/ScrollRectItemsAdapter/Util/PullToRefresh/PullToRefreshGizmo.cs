/*
 * A base indicator for pull-to-refresh whose visibility is its GameObject's active state; its pull
 * and awake hooks do nothing here.
 */
using UnityEngine;

namespace frame8.ScrollRectItemsAdapter.Util.PullToRefresh
{
	public class PullToRefreshGizmo : MonoBehaviour
	{
		bool _IsShown;
		/// <a>true</a>/<a>false</a> <para>Default: <a>false<a>.</para>
		public virtual bool IsShown
		{
			get { return _IsShown; }
			set
			{ 
				_IsShown = value;
				gameObject.SetActive(_IsShown);
			}
		}

		internal virtual void Awake() { }
		internal virtual void OnPull(float power) { }
		internal virtual void OnRefreshed(bool autoHide)
		{
			if (autoHide)
				IsShown = false;
		}

		/// <summary>
		/// Cancelling always hides the indicator, while a finished refresh hides it only when
		/// autoHide is set.
		/// </summary>
		internal virtual void OnRefreshCancelled()
		{
			IsShown = false;
		}
	}
}
