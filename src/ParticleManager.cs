using UnityEngine;

namespace QUAROBEX
{
	public static class ParticleManager
	{
		const float LifeTime = 3f;

		/// <summary>
		/// Plays a copy of the particle prefab under parent at worldPos; the copy is destroyed a
		/// few seconds later.
		/// </summary>
		public static void ParticlePlay(string prefabPath, Transform parent, Vector3 worldPos)
		{
			GameObject prefab = Resources.Load<GameObject>(prefabPath);
			if (prefab == null)
			{
				Debug.Log("ParticleManager: missing prefab " + prefabPath);
				return;
			}
			GameObject go = Object.Instantiate(prefab, parent);
			go.transform.position = worldPos;
			ParticleSystem ps = go.GetComponentInChildren<ParticleSystem>(true);
			if (ps != null)
			{
				ps.Play();
			}
			Object.Destroy(go, LifeTime);
		}
	}
}
