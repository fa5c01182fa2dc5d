using System.Linq;
using TabTale;
using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.UI;

namespace Play
{
    public static partial class Scenes
    {
        /// <summary>The training room: the cameras; on the UI canvas the tap buttons' panel, the
        /// combo, score and perfect counters, the count-down and the time-out, the balance game's
        /// slider and handle, the hats (the first free, the others locked for a rewarded video or
        /// All Items), the score bar with its star ("statesIcon") and the stars of the taps, the next
        /// button with its bubble; and the scene's manager with the rotate, jump and balance
        /// games and the round's time.</summary>
        static void TrainingRoom()
        {
            Make("Main Camera", null).AddComponent<Camera>();
            // The UI camera sits on the screen's centre, so UI positions are screen pixels.
            Camera uiCameraComponent = UICamera("Camera_UI");
            GameObject uiCamera = uiCameraComponent.gameObject;
            GameObject canvas = Make("Canvas", uiCamera.transform);
            ((RectTransform)canvas.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
            GameObject ui = Make("TrainingUI", canvas.transform);

            GameObject buttonPanel = Make("ButtonPanel", ui.transform);
            GameObject combo = TrainingCounter("CombooPanel", "Comboo", ui.transform, new Vector3(-500f, 300f));
            GameObject score = TrainingCounter("ScorePanel", "Score", ui.transform, new Vector3(-500f, 250f));
            GameObject perfect = TrainingCounter("PerfectPanel", "Perfect", ui.transform, new Vector3(-500f, 200f));
            GameObject countDown = Make("CountDown", ui.transform);
            countDown.AddComponent<Animation>();
            countDown.SetActive(false);
            GameObject timeOut = Make("TimeOut", ui.transform);
            timeOut.AddComponent<Animation>();
            timeOut.SetActive(false);

            // The balance game: the slider runs along the bar, the handle is dragged under it.
            GameObject balanceUI = Make("BalanceUI", ui.transform);
            balanceUI.transform.localPosition = new Vector3(0f, -280f);
            GameObject slider = Make("Slider", balanceUI.transform);
            slider.AddComponent<Image>();
            GameObject handle = Make("BalanceButton", balanceUI.transform);
            handle.AddComponent<Image>();
            Set(handle.AddComponent<GameBalanceButtonView>(), "UICamera", uiCameraComponent);

            // The hats: the first is free, the others wait for a rewarded video or All Items.
            GameObject hats = Make("Hats", ui.transform);
            hats.AddComponent<GameTrainingHatView>();
            for (int i = 0; i < 3; i++)
            {
                GameObject hat = Make("training_hat_00" + (i + 1), hats.transform);
                hat.transform.localPosition = new Vector3(500f, 150f - 120f * i);
                hat.AddComponent<Image>();
                var hatLock = hat.AddComponent<GameButtonLockView>();
                hatLock.isNeverLock = i == 0;
                hatLock.mLockedObj = Make("Locked", hat.transform);
                hatLock.mGetFreeObj = Make("GetFree", hat.transform);
                Set(hatLock, "id", hat.name);
                hat.AddComponent<CCButton>();
            }

            ScoreBar(canvas, GameSceneID.TrainingRoom);
            Make("TrainingStars", canvas.transform).AddComponent<GameGenerateTraningStarView>();
            GameObject scoreParent = Make("ScoreParentTrans", canvas.transform);

            // The next button and its bubble, which the bubble view pops in at the end.
            GameObject next = Make("Next", canvas.transform);
            next.transform.localPosition = new Vector3(440f, -280f);
            next.AddComponent<Image>();
            next.AddComponent<GameLoadLevelButtonView>().targetSceneId = GameSceneID.MainScene;
            GameObject bubble = Make("NextBubble", canvas.transform);
            bubble.transform.localPosition = new Vector3(400f, -150f);
            bubble.AddComponent<Image>();
            Make("gray", bubble.transform).AddComponent<Image>().enabled = false;
            Text nextText = Make("NextText", bubble.transform).AddComponent<Text>();
            Image nextIcon = Make("NextIcon", bubble.transform).AddComponent<Image>();
            var bubbleView = Make("Bubble", canvas.transform).AddComponent<GameBubbleView>();
            bubbleView.next = next;
            bubbleView.bubbleTip = bubble;
            bubbleView.bubbleShowTip = bubble;

            GameObject managerGo = Make("TrainingManager", null);
            var manager = managerGo.AddComponent<GameTrainingSceneManager>();
            manager.targetAnimController = Resources.Load<RuntimeAnimatorController>("Training/TrainingAnimController");
            manager.scoreParentTrans = scoreParent.transform;
            manager.TimeOutGameObject = timeOut;
            manager.nextButton = next;
            manager.nextButtonText = nextText;
            manager.Icon = nextIcon;
            manager.sceneIcon = new[] { "bubble_show", "bubble_clinic", "bubble_spa", "bubble_hairsalon" }
                .Select(n => Resources.Load<Sprite>("Training/" + n)).ToArray();
            manager.uiParent = ui;
            Set(manager, "CombooButPanel", buttonPanel);
            Set(manager, "CombooPanel", combo);
            Set(manager, "ScorePanel", score);
            Set(manager, "PerfectPanel", perfect);
            managerGo.AddComponent<GameRotateTrainingView>().countDown = countDown;
            managerGo.AddComponent<GameJumpTrainingView>();
            managerGo.AddComponent<GameTrainingTimeView>();
            var balance = managerGo.AddComponent<GameDanceTrainingView>();
            Set(balance, "danceUIObj", balanceUI);
            Set(balance, "slider", slider);
            Set(balance, "button", handle);
        }

        // A counter of the training room: its icon and its number ("<prefix>_icon", "<prefix>_num").
        static GameObject TrainingCounter(string name, string prefix, Transform parent, Vector3 position)
        {
            GameObject panel = Make(name, parent);
            panel.transform.localPosition = position;
            Make(prefix + "_icon", panel.transform).AddComponent<Image>();
            Make(prefix + "_num", panel.transform).AddComponent<Text>();
            return panel;
        }
    }
}
