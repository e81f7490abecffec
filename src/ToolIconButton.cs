using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace QUAROBEX
{
    /// <summary>
    /// An icon in a second bar. Tapped while unlocked it runs its action with its index (e.g.
    /// ChangeDress(index)); tapped while locked (premium) it opens the store instead.
    /// </summary>
    public class ToolIconButton : MonoBehaviour, IPointerClickHandler
    {
        public int index;
        public bool isLocked;
        public GameObject lockIcon;
        public UnityEvent<int> onClickIcon = new UnityEvent<int>();
        public UnityEvent<GameObject> onClickObject = new UnityEvent<GameObject>();

        private void Awake()
        {
            Unlock(isLocked);
        }

        /// <summary>
        /// isLock false removes the lock; true puts it on.
        /// </summary>
        public void Unlock(bool isLock)
        {
            isLocked = isLock;
            if (lockIcon) lockIcon.SetActive(isLock);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (isLocked)
            {
                BasePopUp.Show<IapPopUp>(FileUtil.pathPrex + "IapPopUp", transform);
                return;
            }
            onClickIcon.Invoke(index);
            onClickObject.Invoke(gameObject);
        }
    }
}
