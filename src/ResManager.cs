using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace QUAROBEX
{
	/// <summary>
	/// Loads PNG files from StreamingAssets into textures and sprites, each named after its file.
	/// A missing file is logged and gives a null texture and sprite.
	/// </summary>
	public class ResManager
	{
		public enum AssetPath
		{
			StreamingAssets
		}

		/// <summary>
		/// A loaded image: its texture and a sprite over the whole texture.
		/// </summary>
		public class Asset
		{
			public Texture2D texture;
			public Sprite sprite;
		}

		static ResManager m_instance;

		public static ResManager Instance
		{
			get
			{
				if (m_instance == null)
				{
					m_instance = new ResManager();
				}
				return m_instance;
			}
		}

		readonly Dictionary<string, Asset> m_cache = new Dictionary<string, Asset>();

		/// <summary>
		/// Loads the image at once. With cache, the first load of path is kept and given again.
		/// </summary>
		public Asset GetAsset(string path, AssetPath location, bool cache = false)
		{
			return Load(path, location, false, cache);
		}

		/// <summary>
		/// Loads the image and hands its texture to onLoaded (null when the file is missing).
		/// mipChain is passed to the new texture; cache keeps the texture for later loads of path.
		/// </summary>
		public void LoadTexture2DFromStreamingAsset(string path, Action<Texture2D> onLoaded, bool mipChain = false, bool cache = false)
		{
			Asset asset = Load(path, AssetPath.StreamingAssets, mipChain, cache);
			if (onLoaded != null)
			{
				onLoaded(asset.texture);
			}
		}

		Asset Load(string path, AssetPath location, bool mipChain, bool cache)
		{
			Asset asset;
			if (cache && m_cache.TryGetValue(path, out asset) && asset.texture != null)
			{
				return asset;
			}
			asset = new Asset();
			string fullPath = Application.streamingAssetsPath + "/" + path;
			if (!File.Exists(fullPath))
			{
				Debug.Log("ResManager: missing " + fullPath);
				return asset;
			}
			Texture2D texture = new Texture2D(2, 2, TextureFormat.RGBA32, mipChain);
			if (!texture.LoadImage(File.ReadAllBytes(fullPath)))
			{
				Debug.Log("ResManager: not a PNG " + fullPath);
				return asset;
			}
			texture.name = Path.GetFileNameWithoutExtension(path);
			asset.texture = texture;
			asset.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100f);
			asset.sprite.name = texture.name;
			if (cache)
			{
				m_cache[path] = asset;
			}
			return asset;
		}
	}
}
