/*
 * Shows the scene-lock mask popup when the current scene is locked, optionally moving on to the
 * mini store. Execute starts a coroutine on the injected GameMainController, because a Command
 * cannot run one itself; the coroutine waits for the end of the frame, checks
 * StoreData.IsCurSceneLock, and adds the mask prefab as a masked modal.
 */
using System;
using strange.extensions.command.impl;
using UnityEngine;
using System.Collections;
using TabTale;
using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
    public class GameSceneLockMaskCommand : Command
    {
        private static string perfabPath = "UIPrefabs/SceneLockMaskPerfab";

        [Inject]
        public GameMainController mainCtrl { get; set; }

        [Inject]
        public IModalityManager modalityManager { get; set; }

        [Inject]
        public Boolean autoToStore { get; set; }

        [Inject]
        public GameSceneLockAutoToMiniStore toMiniStore { get; set; }

        [Inject]
        public StoreData storeData { get; set; }

        public override void Execute()
        {
            mainCtrl.StartCoroutine(ShowMiniStore());
        }

        private IEnumerator ShowMiniStore()
        {
            yield return new WaitForEndOfFrame();
            if (storeData.IsCurSceneLock)
            {
                modalityManager.Add(new AppModalHandle(perfabPath, IModalMaskType.Masked), false, false);
                // When the injected flag is true, dispatching 1 makes the mask view's callback
                // start its delayed hand-off to the mini store.
                if (autoToStore)
                {
                    toMiniStore.Dispatch(1);
                }
            }
        }
    }
}
