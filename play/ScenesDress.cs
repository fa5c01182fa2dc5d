using TabTale;
using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.UI;

namespace Play
{
    public static partial class Scenes
    {
        /// <summary>The dress scene: the main camera, the scene's background and mirror (the manager
        /// puts them beside the character), the UI camera; on its canvas the category grid (the manager makes
        /// the category buttons from the catalogue), the scrolling item grid, the score bar with its
        /// star ("statesIcon") and the coins' anchor, the back-to-map button, the next button, the
        /// thought bubble in its holder (the first-time flow logs their return to the hub), the
        /// tips; and the scene's manager.</summary>
        static void Dress()
        {
            Make("Main Camera", null).AddComponent<Camera>();
            Make("Canvas_SceneBg_Texture", null).AddComponent<RawImage>();
            GameObject mirror = Make("MirrorModel", null);

            // The UI camera sits on the screen's centre, so UI positions are screen pixels.
            GameObject uiCamera = UICamera("Camera_UI").gameObject;
            GameObject canvas = Make("Canvas", uiCamera.transform);
            ((RectTransform)canvas.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
            GameObject categoryScroll = Make("CategoryScroll", canvas.transform);
            ((RectTransform)categoryScroll.transform).sizeDelta = new Vector2(90f, Screen.height);
            var categoryGrid = Make("Gride - BigCategory", categoryScroll.transform).AddComponent<GridLayoutGroup>();
            categoryScroll.AddComponent<ScrollRect>().content = (RectTransform)categoryGrid.transform;
            categoryGrid.cellSize = new Vector2(90f, 90f);
            categoryGrid.spacing = new Vector2(0f, 5f);
            categoryGrid.constraintCount = 1;
            GameObject itemScroll = Make("CategoryItemsScroll", canvas.transform);
            itemScroll.AddComponent<ScrollRect>();
            Make("Gride_CategoryItems", itemScroll.transform).AddComponent<GridLayoutGroup>().constraintCount = 3;

            ScoreBar(canvas, GameSceneID.Dress);
            var generator = StarGenerator(canvas);
            generator.starRange = new[] { new Vector2(-100f, -60f), new Vector2(-40f, 0f), new Vector2(20f, 60f), new Vector2(80f, 120f) };

            GameObject backMap = Make("BackMapButton", canvas.transform);
            backMap.AddComponent<Image>();
            backMap.AddComponent<GameLoadLevelButtonView>().targetSceneId = GameSceneID.Map;

            // The next button and the thought bubble (in a holder that hides it during the guide);
            // the manager points them at the next scene, the bubble view pops them in at the end.
            GameObject next = Make("Next", canvas.transform);
            next.transform.localPosition = new Vector3(440f, -280f);
            next.AddComponent<Image>();
            next.AddComponent<GameLoadLevelButtonView>().targetSceneId = GameSceneID.MainScene;
            GameObject bubbleHolder = Make("BubbleHolder", canvas.transform);
            GameObject bubble = Make("BubbleBg", bubbleHolder.transform);
            bubble.transform.localPosition = new Vector3(400f, 200f);
            bubble.AddComponent<Image>();
            bubble.AddComponent<GameLoadLevelButtonView>().targetSceneId = GameSceneID.Dance;
            Image bubbleIcon = Make("BubbleIcon", bubble.transform).AddComponent<Image>();
            bubbleIcon.raycastTarget = false;
            ThoughtBubble(canvas, bubbleHolder.transform, next, bubble);
            Set(Make("FirstFlowBack", canvas.transform).AddComponent<GameFirstFlowBackControl>(), "btns",
                new[] { next.GetComponent<GameLoadLevelButtonView>(), bubble.GetComponent<GameLoadLevelButtonView>() });

            var tips = Make("TipDialog", canvas.transform).AddComponent<GameTipDialogUIView>();
            tips.dialogUiParentLeft = TipBubble("TipLeft", tips.transform);
            tips.dialogUiParentRight = TipBubble("TipRight", tips.transform);

            var manager = Make("GameDressupSceneManager", null).AddComponent<GameDressupSceneManager>();
            manager.targetAnimatorController = Resources.Load<RuntimeAnimatorController>("Dress/DressAnimController");
            manager.nextButton = next;
            manager.mirrorModel = mirror;
            manager.bubbleButton = bubble;
            manager.bubbleIcon = bubbleIcon;
            manager.sceneIcons = new[] { Resources.Load<Sprite>("Dress/bubble_show"), Resources.Load<Sprite>("Dress/bubble_dance") };
            Set(manager, "BackMapButton", backMap);
        }
    }
}
