using UnityEngine;
using UnityEngine.UI;

namespace QUAROBEX
{
	/// <summary>
	/// Input blocker: a full-screen transparent Image on top of "/Canvas". Show puts it up (once),
	/// Remove takes it away, optionally after a delay.
	/// </summary>
	public static class BlockLayer
	{
		static GameObject m_layer;

		public static void Show(string name)
		{
			if (m_layer != null)
			{
				m_layer.transform.SetAsLastSibling();
				return;
			}
			m_layer = new GameObject(name, typeof(RectTransform));
			GameObject canvas = GameObject.Find("/Canvas");
			RectTransform rt = (RectTransform)m_layer.transform;
			if (canvas != null)
			{
				rt.SetParent(canvas.transform, false);
			}
			rt.anchorMin = Vector2.zero;
			rt.anchorMax = Vector2.one;
			rt.sizeDelta = Vector2.zero;
			rt.anchoredPosition = Vector2.zero;
			Image image = m_layer.AddComponent<Image>();
			image.color = Color.clear;
			image.raycastTarget = true;
		}

		public static void Remove(float delay = 0)
		{
			if (m_layer == null)
			{
				return;
			}
			Object.Destroy(m_layer, delay);
			m_layer = null;
		}
	}
}
