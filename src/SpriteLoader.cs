using System;
using UnityEngine;
using UnityEngine.UI;

namespace QUAROBEX
{
	/// <summary>
	/// Puts the sprite of an image file on a SpriteRenderer or UI Image, then calls onLoaded.
	/// </summary>
	public static class SpriteLoader
	{
		public enum ResourceType
		{
			StreamingAssets
		}

		public static void LoadSpriteAndReplace(ResourceType type, string path, SpriteRenderer target, Action onLoaded = null)
		{
			LoadSpriteAndReplace(type, path, target, false, onLoaded);
		}

		/// <summary>
		/// With cache, the loaded sprite is kept by ResManager and given again for the same path.
		/// </summary>
		public static void LoadSpriteAndReplace(ResourceType type, string path, SpriteRenderer target, bool cache, Action onLoaded)
		{
			target.sprite = Load(path, cache);
			if (onLoaded != null)
			{
				onLoaded();
			}
		}

		public static void LoadSpriteAndReplace(ResourceType type, string path, Image target, Action onLoaded = null)
		{
			target.sprite = Load(path, false);
			if (onLoaded != null)
			{
				onLoaded();
			}
		}

		static Sprite Load(string path, bool cache)
		{
			return ResManager.Instance.GetAsset(path, ResManager.AssetPath.StreamingAssets, cache).sprite;
		}
	}
}
