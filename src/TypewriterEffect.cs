/*
 * StartEffect saves and clears the Text's string and restarts the clock; each Update then shows a
 * prefix whose length grows with elapsed time, until the full string is back.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QUAROBEX
{
    /// <summary>
    /// Types the Text beside it out character by character.
    /// </summary>
    public class TypewriterEffect : MonoBehaviour
    {
        public float charsPerSecond = 12f;
        private Text m_text;
        private string m_fullText;
        private float m_time;
        private bool m_isTyping;

        public void StartEffect()
        {
            m_text = GetComponent<Text>();
            m_fullText = m_text.text;
            m_text.text = "";
            m_time = 0;
            m_isTyping = true;
        }

        private void Update()
        {
            if (!m_isTyping) return;
            m_time += Time.deltaTime;
            // At 12 per second, 0.5 s shows 6 characters; Min holds the count at the string's
            // length so Substring stays in range.
            int count = Mathf.Min((int)(m_time * charsPerSecond), m_fullText.Length);
            m_text.text = m_fullText.Substring(0, count);
            if (count == m_fullText.Length) m_isTyping = false;
        }
    }
}
