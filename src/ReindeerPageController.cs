/*
 * Runs a balance minigame. After a three-second countdown the deer drifts sideways on its own,
 * always away from the centre, and holding the on-screen arrow colliders pushes it back. A pointer
 * follows the deer's x scaled by twenty. Update runs a state machine over DeerState (Ready, Start,
 * Run, Dead, None), and one timer field serves both the countdown and the 30-second clock. Leaving
 * the band between -2 and 2 ends the run and removes a heart; the third loss opens a popup
 * offering a restart or the map. Init loads the backgrounds and the bag and outfit sprites.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace QUAROBEX
{
    public class ReindeerPageController : MonoBehaviour
    {
        /* 
		 * 带包的鹿本体向左右移动，操作向左箭头鹿向左移动，向右箭头鹿向右移动，指针移动位置与鹿相关（一次性游戏不要设计背包）。
		 */
        public SpriteRenderer belt;
        public SpriteRenderer hatDown;
        public SpriteRenderer hatUp;
        public SpriteRenderer cloakDown;
        public SpriteRenderer cloakUp;
        public Image bagImg;
        public Transform bagTransform;

        /// <summary>
        /// Drift direction of the deer; None is set only when the deer has left the allowed band.
        /// </summary>
        private enum Direction
        {
            None,
            Left,
            Right
        }

        /// <summary>
        /// Chosen at random in Start and Reset so the first drift may go either way. During Run it
        /// is recomputed every frame from the sign of the deer's x.
        /// </summary>
        private Direction m_direction = Direction.None;


        private DeerState m_deerState;
        public DeerState deerState { get { return m_deerState; } set { m_deerState = value; } }
        private bool m_isDead;
        /// <summary>
        /// Shared by the Ready countdown and the Run clock; each branch sets it back to 0 after
        /// every full second.
        /// </summary>
        private float timer;
        /// <summary>
        /// Seconds elapsed in the countdown: 1, 2, 3 show "2", "1", "0".
        /// </summary>
        private int startTimer;
        /// <summary>
        /// Losses in the current set of three; it also names the heart child to shrink ("Heart" +
        /// failedTime).
        /// </summary>
        private int failedTime;

        public Transform pointer;
        /// <summary>
        /// origionX is the deer's x when the frame starts, and targetX lies 0.1 beyond it in the
        /// current direction. Both the deer and the pointer lerp between these two values.
        /// </summary>
        private float targetX, origionX, currentX;
        public Transform deer;
        public Text text;
        public Text startTimerText;

        public GameObject rightBtn;
        public GameObject leftBtn;
        /// <summary>
        /// Seconds left in the run; the win check fires once the text showing it reads "0".
        /// </summary>
        private int sec = 30;
        /// <summary>
        /// Per-frame target step. Lerp covers only deltaTime*multi of it, e.g. at 60 fps with multi
        /// 14 the deer moves about 0.1*14/60 ≈ 0.023 per frame.
        /// </summary>
        private float defaultOffsetX = 0.1f;

        public Transform heart;
        public SpriteRenderer bg1;
        public SpriteRenderer bg2;
        public SpriteRenderer bg3;
        public SpriteRenderer sky;

        void Start()
        {
            // The int overload of Random.Range excludes the max, so this yields 0 or 1 with even
            // odds.
            int random = Random.Range(0, 2);
            if (random == 0)
                m_direction = Direction.Left;
            else
                m_direction = Direction.Right;

            text.text = "30";
        }

        public void Init()
        {
            // bg3 reuses the sprite already loaded into bg2 instead of loading it again.
            bg1.sprite = ResManager.Instance.GetAsset(FileUtil.pathPrex + "BackGround/lv3_1.png", ResManager.AssetPath.StreamingAssets).sprite;
            bg2.sprite = ResManager.Instance.GetAsset(FileUtil.pathPrex + "BackGround/lv3_2.png", ResManager.AssetPath.StreamingAssets).sprite;
            sky.sprite = ResManager.Instance.GetAsset(FileUtil.pathPrex + "BackGround/sky.png", ResManager.AssetPath.StreamingAssets).sprite;
            bg3.sprite = bg2.sprite;

            LoadImage();
        }

        private void LoadImage()
        {
            // When bagScreenShot is set, the saved bag.png is shown in bagImg; otherwise the
            // bagTransform object is enabled instead.
            if (GameData.Instance.bagScreenShot)
            {
                string filePath;
                if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
                {
                    // In the editor dataPath ends in "/Assets" (7 characters), so cutting those
                    // off places bag.png in the project folder.
                    filePath = Application.dataPath.Substring(0, Application.dataPath.Length - 7) + "/bag.png";
                }
                else
                {
                    filePath = Application.persistentDataPath + "/bag.png";
                    Debug.Log("ios----" + Application.persistentDataPath);
                }
                byte[] bytes = System.IO.File.ReadAllBytes(filePath);
                Texture2D pngTex = LoadImage(bytes);
                bagImg.enabled = true;
                // Uses the whole texture with a centred pivot, 100 pixels per unit and a tight
                // mesh.
                bagImg.sprite = Sprite.Create(pngTex, new Rect(0, 0, pngTex.width, pngTex.height), new Vector2(0.5f, 0.5f), 100, 0, SpriteMeshType.Tight);
            }
            else
            {
                bagTransform.gameObject.SetActive(true);
            }


            // The belt and hat files are picked by the indices stored in GameData; both cloak
            // files are fixed.
            SpriteLoader.LoadSpriteAndReplace(SpriteLoader.ResourceType.StreamingAssets, FileUtil.pathPrex + "Package/strap" + GameData.Instance.beltIndex + ".png", belt);
            SpriteLoader.LoadSpriteAndReplace(SpriteLoader.ResourceType.StreamingAssets, FileUtil.pathPrex + "Package/hat_down" + GameData.Instance.hatIndex + ".png", hatDown);
            SpriteLoader.LoadSpriteAndReplace(SpriteLoader.ResourceType.StreamingAssets, FileUtil.pathPrex + "Package/hat_up" + GameData.Instance.hatIndex + ".png", hatUp);
            SpriteLoader.LoadSpriteAndReplace(SpriteLoader.ResourceType.StreamingAssets, FileUtil.pathPrex + "Package/cloak_down.png", cloakDown);
            SpriteLoader.LoadSpriteAndReplace(SpriteLoader.ResourceType.StreamingAssets, FileUtil.pathPrex + "Package/cloak_up.png", cloakUp);
        }

        private Texture2D LoadImage(byte[] bytes)//截屏
        {
            // The 32x32 size is only a placeholder; Texture2D.LoadImage resizes the texture to the
            // decoded image.
            Texture2D texture = new Texture2D(32, 32);
            texture.LoadImage(bytes);
            return texture;
        }

        /// <summary>
        /// Puts the deer back upright at its start position, shows "3", picks a new random drift
        /// and enters Ready with timer 0. This makes Update's countdown begin again and play its
        /// first sound.
        /// </summary>
        private IEnumerator Reset(float delay = 1f)
        {
            yield return new WaitForSeconds(delay);
            startTimerText.gameObject.SetActive(true);
            startTimerText.text = "3";
            deer.localPosition = new Vector3(0f, -2.34f, 0f);
            deer.rotation = Quaternion.Euler(0f, 0f, 0f);
            int random = Random.Range(0, 2);
            if (random == 0)
                m_direction = Direction.Left;
            else
                m_direction = Direction.Right;
            m_deerState = DeerState.Ready;
            timer = 0f;
        }

        void Update()
        {
            //READY COUNTING
            if (m_deerState == DeerState.Ready)
            {
                // Text "3" with timer exactly 0 holds only on the first Ready frame, so time3
                // plays once.
                if (startTimerText.text == "3" && timer == 0)
                    AudioManager.Instance.PlaySoundEffect(FileUtil.pathPrex + "Effect/time3");
                timer += Time.deltaTime;
                if (timer >= 1)
                {
                    startTimer++;
                    // Each full second advances startTimer and plays the sound named after the new
                    // digit, e.g. startTimer 2 shows "1" and plays time1.
                    startTimerText.text = (3 - startTimer).ToString();
                    timer = 0;
                    AudioManager.Instance.PlaySoundEffect(FileUtil.pathPrex + "Effect/time" + startTimerText.text);
                }
                // startTimer goes back to 0 here so the next countdown starts from "3" again.
                if (startTimerText.text == "0")
                {
                    AudioManager.Instance.PlaySoundEffect(FileUtil.pathPrex + "Effect/time_go");
                    m_deerState = DeerState.Start;
                    startTimer = 0;
                    startTimerText.gameObject.SetActive(false);
                }
            }

            //END
            if (text.text == "0" && m_deerState == DeerState.Run)
            {
                // This win check runs before the Run branch, so the frame after the clock reaches
                // "0" stops the run without moving the deer again.
                AudioManager.Instance.PlaySoundEffect(FileUtil.pathPrex + "Voice/Level3/cheers");
                deer.GetChild(0).GetComponent<Animator>().Play("DeerDefault");
                transform.Find("View2/Bg2").gameObject.SendMessage("SetEnd", true);
                m_deerState = DeerState.None;
                // Passes control to the UI controller, which switches back to the dialogue view.
                ReindeerManager.Instance.uiController.ShowEndTalk();
            }
            else if (m_deerState == DeerState.Start)
            {
                // Start lasts one frame: it begins the run animation, aims 0.1 in the chosen
                // direction and moves the deer once before Run takes over.
                deer.GetChild(0).GetComponent<Animator>().Play("Deer");
                m_deerState = DeerState.Run;
                transform.Find("View2/Bg2").gameObject.SendMessage("SetEnd", false);
                origionX = deer.localPosition.x;
                if (m_direction == Direction.Left)
                    targetX = -defaultOffsetX + origionX;
                else if (m_direction == Direction.Right)
                    targetX = defaultOffsetX + origionX;
                DeerPosition(1);
            }
            else if (m_deerState == DeerState.Run)
            {
                // Each full second lowers sec by one; setting timer to 0 drops any time beyond the
                // second.
                timer += Time.deltaTime;
                if (timer >= 1)
                {
                    sec--;
                    text.text = sec.ToString();
                    timer = 0;
                }

                // Refreshed every frame so both lerps start from where the deer actually is.
                origionX = deer.localPosition.x;

                //CONTROLL CHARACTER & POINTER
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

                RaycastHit hit;
                // While held on a button the deer moves at speed 10 and, while it is still within
                // bounds, the return skips the fail check and auto-drift for this frame.
                if (Physics.Raycast(ray, out hit) && Input.GetMouseButton(0))
                {//点击射线碰撞器控制移动
                    // The direction comes from the hit collider's name; a hit on any other
                    // collider keeps the drift target set by the previous frame.
                    if (hit.collider.gameObject.name == "RightBtn")
                    {
                        if (Input.GetMouseButtonDown(0))
                        {
                            AudioManager.Instance.PlaySoundEffect(FileUtil.pathPrex + "UI/button_previous");
                        }
                        targetX = defaultOffsetX + origionX;
                    }
                    else if (hit.collider.gameObject.name == "LeftBtn")
                    {
                        if (Input.GetMouseButtonDown(0))
                        {
                            AudioManager.Instance.PlaySoundEffect(FileUtil.pathPrex + "UI/button_next");
                        }
                        targetX = -defaultOffsetX + origionX;
                    }
                    DeerPosition(10);
                    PointerPosition(10);

                    if (origionX > -2 && origionX < 2)
                        return;
                }
                //判断是否失败
                if (origionX <= 0 && origionX > -2)
                {
                    // Example: x = -0.5 drifts left toward -0.6 and x = 0.3 drifts right toward
                    // 0.4. Any x at or below -2, or at or above 2, switches to Dead, which is
                    // handled on the next frame.
                    m_direction = Direction.Left;
                }
                else if (origionX > 0 && origionX < 2)
                {
                    m_direction = Direction.Right;
                }
                else
                {
                    m_direction = Direction.None;
                    m_deerState = DeerState.Dead;
                }

                if (m_direction == Direction.Left)//自动向左移动
                    targetX = -defaultOffsetX + origionX;
                else if (m_direction == Direction.Right)
                    targetX = defaultOffsetX + origionX;
                // The drift uses a lerp factor of 14, higher than the 10 used when a button is
                // held, so a push moves the deer more slowly than the drift does.
                DeerPosition(14);
                PointerPosition(14);
            }
            else if (m_deerState == DeerState.Dead)
            {
                // Setting None first makes this branch run only once. The deer is tipped 90°
                // toward the side it fell, judged by the sign of targetX.
                m_deerState = DeerState.None;
                deer.GetChild(0).GetComponent<Animator>().Play("DeerDefault");
                if (targetX < 0f)
                    deer.rotation = Quaternion.Euler(0f, 0f, 90f);
                else
                    deer.rotation = Quaternion.Euler(0f, 0f, -90f);
                transform.Find("View2/Bg2").gameObject.SendMessage("SetEnd", true);
                AudioManager.Instance.PlaySoundEffect(FileUtil.pathPrex + "Voice/Level3/miss");
                DeerDead();
            }
        }

        /// <summary>
        /// Mathf.Lerp clamps t to 0..1, so even a long frame moves the deer at most to targetX. It
        /// snaps onto the target once the remaining gap is below 0.01.
        /// </summary>
        private void DeerPosition(int multi)
        {
            currentX = Mathf.Lerp(origionX, targetX, Time.deltaTime * multi);
            deer.localPosition = new Vector3(currentX, deer.localPosition.y, deer.localPosition.z);
            if (Mathf.Abs(targetX - deer.localPosition.x) < 0.01f)
            {
                deer.localPosition = new Vector3(targetX, deer.localPosition.y, deer.localPosition.z);
            }
        }
        /// <summary>
        /// The pointer uses the deer's coordinates times 20, so the allowed band -2..2 maps to
        /// -40..40 and the snap distance is 0.5.
        /// </summary>
        private void PointerPosition(int multi)
        {
            // It lerps from the deer's scaled x, not from the pointer's own position, so it stays
            // locked to the deer.
            float x = Mathf.Lerp(origionX * 20, targetX * 20, Time.deltaTime * multi);
            pointer.localPosition = new Vector3(x, pointer.localPosition.y, pointer.localPosition.z);
            if (Mathf.Abs(targetX * 20 - pointer.localPosition.x) < .5f)
            {
                pointer.localPosition = new Vector3(targetX * 20, pointer.localPosition.y, pointer.localPosition.z);
            }
        }

        private void DeerDead()
        {
            failedTime++;
            // The first loss shrinks Heart1, the second Heart2 and the third Heart3, each to zero
            // over 0.5 s.
            heart.Find("Heart" + failedTime).DOScale(Vector2.zero, .5f).SetEase(Ease.InBack);
            if (failedTime == 3)
            {
                // The counter is reset before the popup so the next set of three starts from
                // Heart1.
                failedTime = 0;
                m_deerState = DeerState.None;
                ConfirmPopUpController confirmPopUp = ConfirmPopUpController.CreateAlert();
                confirmPopUp.Show("You have failed three times.\nWould you like to restart?", obj =>
                {
                    if (obj)
                    {
                        for (int i = 0; i < heart.childCount; i++)
                        {
                            // The hearts grow back one after another, each 0.2 s after the
                            // previous one.
                            heart.GetChild(i).DOScale(Vector2.one, .4f).SetEase(Ease.OutBack).SetDelay(i * .2f);

                        }
                        StartCoroutine(Reset());

                        // The countdown starts again from 30, so the fresh run lasts its full time.
                        text.text = "30";
                        sec = 30;
                    }
                    else
                    {
                        // Declining leaves the level through the loading screen to MapScene.
                        Loading.Create("MapScene", 0.3f);
                    }
                });

            }
            else
            {
                // A loss other than the third restarts after Reset's default 1 s delay, and sec
                // keeps its remaining seconds across the retry.
                StartCoroutine(Reset());
            }
        }
    }
}
