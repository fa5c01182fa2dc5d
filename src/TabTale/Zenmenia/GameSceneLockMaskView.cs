/*
 * Animates the scene-lock mask popup and sends the player on to the mini store, either through
 * OnLockClick or automatically. On start, the panel and the map button scale in from zero. The
 * button cannot be clicked until the panel's 0.3 s tween finishes, and after its own scale-in it
 * pulses in a loop. While the view is registered it listens to GameSceneLockAutoToMiniStore; a
 * positive value waits 0.5 s and, unless the player has already clicked, shrinks the panel, closes
 * its AppModalView and opens the mini store popup.
 */
using System;
using UnityEngine.UI;
using UnityEngine;
using strange.extensions.signal.impl;
using System.Collections;
using UnityEngine.Purchasing;

namespace TabTale.Zenmenia
{
    public class GameSceneLockMaskView : GameView
    {
        //根view        里面两个子对象才是具体的操作对象
        //gameObject    此admodal仅用来显示此遮罩弹窗dimmer整体 + 内容动画调度
        //content       里面含有两个具体的操作对象：grayBg+mapButton
        public GameObject scaleParent;  //用于执行上浮下沉的动画
        public GameObject grayBg;       //用于执行变亮变暗的动画
        public GameObject mapButton;    //用于做按钮缩放动画与事件响应

        [Inject]
        public SoundManager soundManager { get; set; }

        [Inject]
        public GameSceneLockAutoToMiniStore toMiniStore { get; set; }

        /// <summary>
        /// Set by OnLockClick; OpenMiniStore checks it after its 0.5 s wait, so a click in that
        /// window stops a second store popup from opening.
        /// </summary>
        private Boolean isClick;

        protected override void OnRegister()
        {
            base.OnRegister();
            toMiniStore.AddListener(ToMiniStoreCallback);
        }

        protected override void OnUnRegister()
        {
            toMiniStore.RemoveListener(ToMiniStoreCallback);
            base.OnUnRegister();
        }

        void Start()
        {
            AppearUIView();
        }

        private void PingpongAnim()
        {
            LeanTween.scale(mapButton, Vector3.one * 1.1f, 1).setLoopPingPong();//普通放大缩小循环
        }

        private void AppearUIView()
        {
            mapButton.GetComponent<Image>().raycastTarget = false;//防误判 防止点击时已经被扩张
            mapButton.transform.localScale = Vector3.zero;
            LeanTween.scale(mapButton, Vector3.one * 1f, 1).setEase(LeanTweenType.easeOutElastic).setOnComplete(PingpongAnim);//执行缓动+执行回调

            this.scaleParent.transform.localScale = Vector3.zero;
            LeanTween.scale(scaleParent, Vector3.one, 0.3f).setEase(LeanTweenType.easeOutBack).setOnComplete(ProcessButtonAfterAppear);
        }

        private void ProcessButtonAfterAppear()
        {
            this.mapButton.GetComponent<Image>().raycastTarget = true;//防误判 后执行
        }

        public void OnLockClick()
        {
            isClick = true;
            this.soundManager.PlaySound(CustomSoundMapping.Map.CommonButtonClick, SoundLayer.Main, false);
            this.transform.GetComponent<AppModalView>().Close();
            GameMainController.Instance.ShowPopup("UIPrefabs/MiniStorePrefab", IModalMaskType.Masked);
        }

        private void ToMiniStoreCallback(Int32 pTime)
        {
            if (pTime > 0)
            {
                StartCoroutine(OpenMiniStore());
            }
        }

        private IEnumerator OpenMiniStore()
        {
            yield return new WaitForSeconds(0.5f);
            if (isClick)
            {
                yield break;
            }
            // Clearing the dimmer colour first hides the gray backdrop at once while the panel
            // collapses.
            this.grayBg.GetComponent<Image>().color = Color.clear;
            LeanTween.scale(scaleParent, Vector3.zero, 0.2f).setEase(LeanTweenType.easeInBack);
            // Waits out the 0.2 s shrink tween so that the modal closes only after the panel has
            // collapsed.
            yield return new WaitForSeconds(0.2f);
            base.GetComponent<AppModalView>().Close();
            GameMainController.Instance.ShowPopup("UIPrefabs/MiniStorePrefab", IModalMaskType.Masked);
        }
    }
}
