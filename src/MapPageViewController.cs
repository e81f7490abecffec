/*
 * Runs the level-select map: road nodes under roadLvs, one per level in child order, and a sign
 * marking the current level. Awake hides all nodes and unlocks the saved ones, Init applies a
 * level just unlocked on the previous page, and ShowAnim pops the nodes in and reveals that level.
 * A click walks the sign node by node to the chosen level through the Move coroutine, then
 * LoadNextLv saves the level and loads its scene. Levels are 1-based, so level n is child n-1.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using Random = UnityEngine.Random;

namespace QUAROBEX
{
    public class MapPageViewController : MonoBehaviour
    {
        public SpriteRenderer bg;
        public Transform container;
        public Transform roadLvs;
        public Transform sign;
        public ParticleSystem togetherParticle;
        

        private bool m_haveUnlockMap = false;
        private int m_currentUnlockMap;
        private int m_currentLv;
        private int m_nextLv;
        private List<Transform> m_pathNodes = new List<Transform>();
        
        private void Awake()
        {
            for (int i = 0; i < roadLvs.childCount; i++)
            {
                Transform sectionRoot = roadLvs.GetChild(i);
                // Scaled to zero here so ShowAnim can grow each node in turn.
                sectionRoot.localScale = Vector3.zero;
            }

            int unlockMapLevel = UnlockManager.instance.GetUnlockMapLevel();
            // 处理解锁关卡后锁状态显示问题
            for (int i = 0; i < unlockMapLevel; i++)
            {
                Transform sectionRoot = roadLvs.GetChild(i);
                sectionRoot.GetComponent<Collider2D>().enabled = true;
                sectionRoot.GetComponent<SpriteRenderer>().color = Color.white;
            }

            m_currentLv = UnlockManager.currentLv;
            sign.localScale = Vector3.zero;
            Vector3 pos = roadLvs.GetChild(m_currentLv - 1).position;
            // The sign sits 0.6 units above the node here; Move later places it 0.8 above.
            sign.position = new Vector2(pos.x + 0.05f, pos.y + 0.6f);
            
            // UnlockMapLv removes this listener itself, so the event is handled once per map load;
            // OnDestroy removes it when the map is left before the event.
            Messenger.AddListener("event_unlock_level", UnlockMapLv);
        }

        private void OnDestroy()
        {
            Messenger.RemoveListener("event_unlock_level", UnlockMapLv);
        }

        private void UnlockMapLv()
        {
            // Starts at child 1, so the first node is never changed here; every later node that is
            // still disabled gets enabled.
            for (int i = 1; i < roadLvs.childCount; i++)
            {
                Transform t = roadLvs.GetChild(i);
                if (t.GetComponent<Collider2D>().enabled)
                    continue;
                t.GetComponent<SpriteRenderer>().color = Color.white;
                t.GetComponent<Collider2D>().enabled = true;
            }
            Messenger.RemoveListener("event_unlock_level", UnlockMapLv);
        }

        public void Init()
        {
            bg.sprite = ResManager.Instance.GetAsset(FileUtil.pathPrex + "BackGround/map.png", ResManager.AssetPath.StreamingAssets).sprite;
            if (BasePageManager.sharedData.ContainsKey("UnlockedMap")) {
                m_currentUnlockMap = (int)BasePageManager.sharedData["UnlockedMap"];
                // Removed once read, so the unlock reveal plays only on this visit to the map.
                BasePageManager.sharedData.Remove("UnlockedMap");
                m_haveUnlockMap = true;
                Transform unlockNode = roadLvs.GetChild(m_currentUnlockMap - 1);
                // Tinted and unclickable until ShowAnim reveals it after the other nodes have
                // grown.
                unlockNode.GetComponent<SpriteRenderer>().color = new Color32(150, 195, 227, 255);
                unlockNode.GetComponent<Collider2D>().enabled = false;
            }
        }

        public IEnumerator ShowAnim()
        {
            for (int i = 0; i < roadLvs.childCount; i++)
            {
                Transform sectionRoot = roadLvs.GetChild(i);
                sectionRoot.DOScale(1, 0.5f).SetEase(Ease.OutBack);
                AudioManager.Instance.PlaySoundEffect(FileUtil.pathPrex + "UI/RopeSwing");
                // Each node starts 0.15s after the previous one, so with n nodes the reveal below
                // waits n × 0.15s.
                yield return new WaitForSeconds(0.15f);
            }

            if (m_haveUnlockMap) {
                Transform unlockNode = roadLvs.GetChild(m_currentUnlockMap - 1);
                unlockNode.GetComponent<SpriteRenderer>().color = Color.white;
                unlockNode.GetComponent<Collider2D>().enabled = true;
                AudioManager.Instance.PlaySoundEffect(FileUtil.pathPrex + "UI/shiny");
            }
            AudioManager.Instance.PlaySoundEffect(FileUtil.pathPrex + "UI/show");
            sign.DOScale(1, 0.4f).SetEase(Ease.OutBack);
        }

        public void OnClick(SpriteLayerInputManager.TouchEvent evt)
        {
            BlockLayer.Show("BlockLayer2");
            // Takes everything after the first two characters of the clicked node's name, so a
            // name like "xx5" gives level 5.
            m_nextLv = int.Parse(evt.pointerOnObject.name.Substring(2));

            togetherParticle.transform.position = evt.pointerOnObject.transform.position;
            togetherParticle.Play();

            AudioManager.Instance.PlaySoundEffect(FileUtil.pathPrex + "UI/button_common");

            Sequence sequence = DOTween.Sequence();
            Vector3 originScale = Vector3.one;
            float scaleSpan = 0.13f;
            float scaleDuration = 0.1f;
            // Squash, then stretch, by 0.13 for 0.1s each, then back to normal in about 0.033s.
            sequence.Append(evt.pointerOnObject.transform.DOScale(new Vector3(originScale.x + scaleSpan, originScale.y - scaleSpan, 1),
                scaleDuration));
            sequence.Append(evt.pointerOnObject.transform.DOScale(new Vector3(originScale.x - scaleSpan, originScale.y + scaleSpan, 1),
                scaleDuration));
            sequence.Append(evt.pointerOnObject.transform.DOScale(new Vector3(originScale.x, originScale.y, 1),
                scaleDuration / 3));
            sequence.Play();
            if (m_nextLv == m_currentLv) {
                roadLvs.GetChild(m_nextLv - 1).GetComponent<SpriteRenderer>().color = Color.white;
                LoadNextLv();
            } else {
                // For current 2 and next 5 the loop adds children 1 to 4, levels 2 to 5; going
                // from 5 to 2, the same list is reversed so the sign walks back. The current node
                // is included, so the first step moves the sign onto it.
                int from = Mathf.Min(m_currentLv, m_nextLv);
                int to = Mathf.Max(m_currentLv, m_nextLv);
                m_pathNodes.Clear();
                for (int i = from - 1; i < to; i++) {
                    Transform node = roadLvs.GetChild(i);
                    m_pathNodes.Add(node);
                }
                if (m_nextLv < m_currentLv) {
                    m_pathNodes.Reverse();
                }
                roadLvs.GetChild(m_currentLv - 1).GetComponent<SpriteRenderer>().color = Color.white;
                StartCoroutine(Move());
            }
        }

        IEnumerator Move()
        {
            if (m_pathNodes.Count > 0) {
                Transform node = m_pathNodes[0];
                m_pathNodes.RemoveAt(0);
                // Stops any tween still running on the sign, such as its ShowAnim scale-in, before
                // the move starts.
                sign.DOKill();
                yield return sign.DOMove(new Vector2(node.position.x, node.position.y + 0.8f), 0.5f).SetEase(Ease.Linear).WaitForCompletion();
                // Each finished step starts a fresh coroutine for the next node until the list is
                // empty.
                StartCoroutine(Move());
            } else {
                m_currentLv = m_nextLv;
                roadLvs.GetChild(m_nextLv - 1).GetComponent<SpriteRenderer>().color = Color.white;
                LoadNextLv();
            }
        }

        private void LoadNextLv()
        {
            // Levels 1 to 7 map to LevelScenes[level-1]; any other level falls back to index 0.
            string scene = MyScenesConfigs.LevelScenes[0];
            if (m_nextLv == 2) {
                scene = MyScenesConfigs.LevelScenes[1];
            } else if (m_nextLv == 3) {
                scene = MyScenesConfigs.LevelScenes[2];
            } else if (m_nextLv == 4) {
                scene = MyScenesConfigs.LevelScenes[3];
            } else if (m_nextLv == 5) {
                scene = MyScenesConfigs.LevelScenes[4];
            } else if (m_nextLv == 6) {
                scene = MyScenesConfigs.LevelScenes[5];
            } else if (m_nextLv == 7) {
                scene = MyScenesConfigs.LevelScenes[6];
            }

            // Set before loading so that the next map visit's Awake places the sign on this level.
            UnlockManager.currentLv = m_nextLv;
            UnlockManager.instance.SaveCurrentlv();
            container.DOScale(1.3f, 3);
            Loading.Create(scene, 1.5f);
        }
    }
}
