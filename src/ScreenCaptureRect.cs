using System.IO;
using UnityEngine;

namespace QUAROBEX
{
	/// <summary>
	/// Gives a texture of its RectTransform's screen area and saves PNG files where the levels read
	/// them back (the project folder in the editor, persistentDataPath elsewhere).
	/// </summary>
	[RequireComponent(typeof(RectTransform))]
	public class ScreenCaptureRect : MonoBehaviour
	{
		/// <summary>
		/// Reads the rect's area of the screen into a new texture: its size is sizeDelta times lossyScale
		/// in world units, times the main camera's pixels per unit (at least 1x1), placed around the
		/// rect's pivot as the main camera sees it.
		/// </summary>
		public Texture2D Capture()
		{
			RectTransform rt = (RectTransform)transform;
			Camera cam = Camera.main;
			float ppu = cam != null ? cam.WorldToScreenPoint(Vector3.right).x - cam.WorldToScreenPoint(Vector3.zero).x : 1;
			Vector3 scale = rt.lossyScale * ppu;
			int width = Mathf.Max(1, Mathf.RoundToInt(Mathf.Abs(rt.sizeDelta.x * scale.x)));
			int height = Mathf.Max(1, Mathf.RoundToInt(Mathf.Abs(rt.sizeDelta.y * scale.y)));
			Vector3 pivot = cam != null ? cam.WorldToScreenPoint(rt.position) : rt.position;
			var texture = new Texture2D(width, height, TextureFormat.RGB24, false);
			texture.ReadPixels(new Rect(pivot.x - width * rt.pivot.x, pivot.y - height * rt.pivot.y, width, height), 0, 0);
			texture.Apply();
			return texture;
		}

		public void SaveToLocal(byte[] png, string fileName)
		{
			string dir;
			if (Application.platform == RuntimePlatform.OSXEditor ||
				Application.platform == RuntimePlatform.WindowsEditor)
			{
				// dataPath ends in "/Assets"; the readers look in the project root.
				dir = Application.dataPath.Substring(0, Application.dataPath.Length - 7);
			}
			else
			{
				dir = Application.persistentDataPath;
			}
			Directory.CreateDirectory(dir);
			File.WriteAllBytes(dir + "/" + fileName, png);
		}
	}
}
