using System;
using UnityEngine;
using DG.Tweening;

namespace Common.Toolkit
{
	/// <summary>
	/// The plate that the treatment level's tweezers drop ice shards into. It pops in and out with
	/// a short scale tween; each placed sprite becomes a child SpriteRenderer that drops in.
	/// </summary>
	public class Plate : MonoBehaviour
	{
		const float TweenTime = 0.3f;

		bool m_inited;
		Vector3 m_scale;
		int m_placedCount;

		void InitScale()
		{
			if (!m_inited)
			{
				m_inited = true;
				m_scale = transform.localScale;
			}
		}

		public void ShowPlate()
		{
			InitScale();
			transform.DOKill();
			if (!gameObject.activeSelf)
			{
				transform.localScale = Vector3.zero;
				gameObject.SetActive(true);
			}
			transform.DOScale(m_scale, TweenTime).SetEase(Ease.OutBack);
		}

		public void HidePlate()
		{
			InitScale();
			transform.DOKill();
			if (!gameObject.activeSelf)
			{
				return;
			}
			transform.DOScale(Vector3.zero, TweenTime).SetEase(Ease.InBack).OnComplete(() =>
			{
				gameObject.SetActive(false);
			});
		}

		/// <summary>
		/// Puts sprite into the plate: a new child drops in from above, and onPlaced runs when it
		/// lands.
		/// </summary>
		public void SetSpriteInPlate(Sprite sprite, Action onPlaced)
		{
			m_placedCount++;
			GameObject item = new GameObject("Placed" + m_placedCount);
			item.transform.SetParent(transform, false);
			SpriteRenderer sr = item.AddComponent<SpriteRenderer>();
			sr.sprite = sprite;
			SpriteRenderer plateRenderer = GetComponent<SpriteRenderer>();
			if (plateRenderer != null)
			{
				sr.sortingLayerName = plateRenderer.sortingLayerName;
				sr.sortingOrder = plateRenderer.sortingOrder + 1;
			}
			// Shards lie side by side, a little apart, around the plate's centre.
			Vector3 place = new Vector3(((m_placedCount - 1) % 4 - 1.5f) * 0.3f, 0, 0);
			item.transform.localPosition = place + Vector3.up;
			item.transform.localScale = Vector3.zero;
			item.transform.DOScale(Vector3.one, TweenTime);
			item.transform.DOLocalMove(place, TweenTime).SetEase(Ease.OutQuad).OnComplete(() =>
			{
				if (onPlaced != null)
				{
					onPlaced();
				}
			});
		}
	}
}
