/*
 * Forwards a pointer click on a level bubble to the Button on the same object by invoking its
 * onClick listeners. It first reads the lock state of the scene targeted by the sibling
 * GameLoadLevelButtonView. Both components must therefore be present on this object, or the click
 * throws.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using TabTale;


namespace TabTale
{
    namespace Zenmenia
    {
        public class GameBubbleClickFlurryView : GameView, IPointerClickHandler
        {
            public GameSceneID sceneId;
            //-------------------------------------------------------------------
            [Inject]
            public GamePluginManager pluginManager { get; set; }

            [Inject]
            public GameData gameData { get; set; }
            [Inject]
            public GameMainController mainController { get; set; }

            public void OnPointerClick(PointerEventData eventData)
            {
                string locked = string.Empty;

                if (StoreData.Instance.IsSceneLocked(GetComponent<GameLoadLevelButtonView>().targetSceneId))
                    locked = "locked";
                else
                    locked = "unlocked";

                GetComponent<Button>().onClick.Invoke();
            }

        }
    }
}
