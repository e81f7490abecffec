using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace QUAROBEX
{
	/// <summary>
	/// Plays sound effects, voice lines and music from Resources. Created on first use and kept
	/// across scenes.
	/// </summary>
	public class AudioManager : MonoBehaviour
	{
		static AudioManager m_instance;

		public static AudioManager Instance
		{
			get
			{
				if (m_instance == null)
				{
					GameObject go = new GameObject("AudioManager");
					DontDestroyOnLoad(go);
					m_instance = go.AddComponent<AudioManager>();
				}
				return m_instance;
			}
		}

		readonly List<AudioSource> m_effectSources = new List<AudioSource>();
		readonly Dictionary<string, AudioSource> m_musicSources = new Dictionary<string, AudioSource>();
		AudioSource m_voiceSource;

		/// <summary>
		/// Plays the clip once after delay seconds. With stopPrevious the clip goes to the one voice
		/// source, which cuts off the line still playing there (dialogue voices use it).
		/// </summary>
		public void PlaySoundEffect(string path, float volume = 1, float delay = 0, bool stopPrevious = false)
		{
			AudioClip clip = LoadClip(path);
			if (clip == null)
			{
				return;
			}
			if (delay > 0)
			{
				StartCoroutine(PlayLater(clip, volume, delay, stopPrevious));
			}
			else
			{
				PlayEffect(clip, volume, stopPrevious);
			}
		}

		IEnumerator PlayLater(AudioClip clip, float volume, float delay, bool stopPrevious)
		{
			yield return new WaitForSeconds(delay);
			PlayEffect(clip, volume, stopPrevious);
		}

		void PlayEffect(AudioClip clip, float volume, bool stopPrevious)
		{
			AudioSource source;
			if (stopPrevious)
			{
				if (m_voiceSource == null)
				{
					m_voiceSource = gameObject.AddComponent<AudioSource>();
				}
				source = m_voiceSource;
				source.Stop();
			}
			else
			{
				source = m_effectSources.Find(s => !s.isPlaying);
				if (source == null)
				{
					source = gameObject.AddComponent<AudioSource>();
					m_effectSources.Add(source);
				}
			}
			source.clip = clip;
			source.volume = volume;
			source.loop = false;
			source.Play();
		}

		/// <summary>
		/// Plays the clip on its own source, kept by path for StopMusicByPath. When the path is
		/// already playing it goes on, unless restart. Unless additive, other music stops first.
		/// </summary>
		public void PlayMusic(string path, float volume, bool loop, bool restart, bool additive = false)
		{
			if (!additive)
			{
				foreach (KeyValuePair<string, AudioSource> music in m_musicSources)
				{
					if (music.Key != path)
					{
						music.Value.Stop();
					}
				}
			}
			AudioSource source;
			if (!m_musicSources.TryGetValue(path, out source))
			{
				AudioClip clip = LoadClip(path);
				if (clip == null)
				{
					return;
				}
				source = gameObject.AddComponent<AudioSource>();
				source.clip = clip;
				m_musicSources[path] = source;
			}
			source.volume = volume;
			source.loop = loop;
			if (restart || !source.isPlaying)
			{
				source.Stop();
				source.Play();
			}
		}

		public void StopMusicByPath(string path)
		{
			AudioSource source;
			if (m_musicSources.TryGetValue(path, out source))
			{
				source.Stop();
			}
		}

		AudioClip LoadClip(string path)
		{
			AudioClip clip = Resources.Load<AudioClip>(path);
			if (clip == null)
			{
				Debug.Log("AudioManager: missing clip " + path);
			}
			return clip;
		}
	}
}
