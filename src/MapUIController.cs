/*
 * Wires the map page's home and store buttons after a short delay. Home loads the home scene, and
 * store opens the purchase pop-up.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace QUAROBEX
{
    public class MapUIController : MonoBehaviour{
        public UIEffect btnMoreGame;
        public UIEffect btnHome;
        public UIEffect btnStore;

        public IEnumerator ShowUI()
        {
            // Handlers are added only after 0.5s, so taps during the intro do nothing; btnMoreGame
            // is not wired here.
            yield return new WaitForSeconds(0.5f);
            EventTriggerListener.Get (btnHome.gameObject).OnClick += OnHomeBtnClick;
            EventTriggerListener.Get (btnStore.gameObject).OnClick += OnStoreClick;
        }

        void OnHomeBtnClick (GameObject go, UnityEngine.EventSystems.PointerEventData eventData)
        {
            Loading.Create ("HomeScene", 1f);
        }
        void OnStoreClick (GameObject go, UnityEngine.EventSystems.PointerEventData eventData)
        {
            BasePopUp.Show<IapPopUp>(FileUtil.pathPrex + "IapPopUp", btnStore.transform);
        }
    }

}
