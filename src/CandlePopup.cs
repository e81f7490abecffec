/*
 * Runs a candle-snuffing popup in which a dragged CollisionStayTool must be held over each candle
 * for a set time. OnPlaceIn shows a countdown image above the touched candle, and Update drains it
 * while the tool stays there. OnPlaceOut resets the countdown. OnToolStayCollision removes the
 * candle and counts it; the fifth one finishes the tool, closes the popup and switches the room's
 * candle light off through TidyRoomManager.Instance. Start must copy the stay time before Update
 * can advance the countdown.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace QUAROBEX
{
    public class CandlePopup : BasePopUp
    {
        /// <summary>
        /// Countdown image whose fillAmount falls from 1 to 0 while the tool is in place; it is
        /// hidden between placements.
        /// </summary>
        public Image timer;
        public CollisionStayTool tool;
        /// <summary>
        /// Copied from tool.stayTime in Start. While it is still 0, the Update condition (0 &lt; 0)
        /// is false, so the division never runs.
        /// </summary>
        private float m_totalTime;
        private float m_currentTime;
        private bool m_toolIn;
        /// <summary>
        /// Candles put out so far; the popup completes when this reaches exactly 5.
        /// </summary>
        private int m_extinguishCount;


        protected override IEnumerator Start()
        {
            m_totalTime = tool.stayTime;
            return base.Start();
        }

        public void OnPlaceIn(CollisionStayTool tool)
        {
            m_toolIn = true;
            tool.removeIndicator(tool.currentCollider.name);
            timer.gameObject.SetActive(true);
            Vector3 pos = tool.currentCollider.transform.position;
            // Sets the timer 0.6 units above the candle and keeps the timer's own z.
            timer.transform.position = new Vector3(pos.x, pos.y+0.6f, timer.transform.position.z);
        }

        public void OnPlaceOut(CollisionStayTool tool)
        {
            // Resets only while a collider is still recorded; otherwise the countdown and
            // indicators are left as they are.
            if (tool.currentCollider != null)
            {
                tool.showIndicator(tool.currentCollider);
                Reset();
            }
        }

        void Update()
        {
            // Example: with stayTime 2, after 0.5 s the fill is 1 - 0.5/2 = 0.75.
            if (m_currentTime < m_totalTime && m_toolIn)
            {
                m_currentTime += Time.deltaTime;
                timer.fillAmount = 1 - (m_currentTime / m_totalTime);
            }
        }

        void Reset()
        {
            m_toolIn = false;
            timer.gameObject.SetActive(false);
            timer.fillAmount = 1;
            m_currentTime = 0;
        }

        public void OnToolStayCollision(CollisionStayTool tool)
        {
            tool.UpdateContainer();
            AudioManager.Instance.PlaySoundEffect(FileUtil.pathPrex + "UI/shiny");
            ParticleManager.ParticlePlay(FileUtil.pathPrex + "StepParticle", this.transform,
                tool.currentCollider.transform.position);
            // The candle is destroyed at once, in this frame, before the tool is told it left the
            // place.
            DestroyImmediate(tool.currentCollider.gameObject);
            tool.toolLeavePlace();

            m_extinguishCount++;
            Reset();

            SoundConfigs.RoundPlaySound(0.5f, FileUtil.pathPrex + "Voice/Level1/candlePerfect");
            // Exact equality, so the finishing block runs on the fifth candle only.
            if (m_extinguishCount == 5)
            {
                tool.FinishTool();
                tool.drager.OnEndDrag(null);
                CloseDelay(0.5f);
                ParticleManager.ParticlePlay(FileUtil.pathPrex + "PopupParticle", this.transform,
                    this.transform.position);
                AudioManager.Instance.PlaySoundEffect(FileUtil.pathPrex + "Effect/theStarsFlash");
                TidyRoomManager.Instance.uiController.candleLight.gameObject.SetActive(false);
                TidyRoomManager.Instance.uiController.blackMask.gameObject.SetActive(true);
            }
        }
    }
}
