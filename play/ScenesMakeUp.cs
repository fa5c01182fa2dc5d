using TabTale;
using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.UI;

namespace Play
{
    public static partial class Scenes
    {
        /// <summary>The make-up scene: the main camera (the manager places it before the player's
        /// face), the face's points that the clear tool's rays find (the eyes, "Chun" the lips) and
        /// that the hints point at; the UI camera and its canvas (Canvas_Makeup): the category grid
        /// on the left (the manager makes the category buttons from the catalogue), the scrolling
        /// item grid on the right, the drag tool (ItemDragedToolButton, which the items hand their
        /// drags to) with the parent it is dragged in, the clear tool's drag parent, the hints'
        /// parent ("gesture") and hands, the score bar with its star ("statesIcon") and the coins'
        /// anchor, the next buttons and the thought bubble; and the scene's manager.</summary>
        static void MakeUp()
        {
            Make("Main Camera", null).AddComponent<Camera>();

            // The face (her head's mesh, about (-0.03, 1.1) with the manager putting her at the
            // origin, turned to the camera; see Characters/Girl): these points are just in front of
            // it, left and right as the camera shows them.
            GameObject eyeLeft = FacePoint("EyeLeft", new Vector3(-0.001f, 1.125f, 0f), new Vector3(0.038f, 0.021f, 0.002f));
            FacePoint("EyeRight", new Vector3(-0.059f, 1.125f, 0f), new Vector3(0.038f, 0.021f, 0.002f));
            GameObject lips = FacePoint("Chun", new Vector3(-0.03f, 1.058f, 0f), new Vector3(0.046f, 0.021f, 0.002f));
            GameObject[] tipTargets =
            {
                eyeLeft,
                FacePoint("TipCheekLeft", new Vector3(0.0076f, 1.0875f, 0f), Vector3.zero),
                lips,
                FacePoint("TipForehead", new Vector3(-0.03f, 1.1585f, 0f), Vector3.zero),
                FacePoint("TipCheekRight", new Vector3(-0.0676f, 1.0875f, 0f), Vector3.zero)
            };

            // The UI camera sits on the screen's centre, so UI positions are screen pixels.
            GameObject uiCamera = UICamera("Camera_UI").gameObject;
            GameObject canvas = Make("Canvas_Makeup", uiCamera.transform);
            ((RectTransform)canvas.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
            canvas.AddComponent<CanvasScaler>();

            GameObject categoryScroll = Make("CategoryScroll", canvas.transform);
            categoryScroll.transform.localPosition = new Vector3(-440f, 0f);
            ((RectTransform)categoryScroll.transform).sizeDelta = new Vector2(80f, Screen.height);
            var categoryGrid = Make("Gride_BigCategory", categoryScroll.transform).AddComponent<GridLayoutGroup>();
            categoryScroll.AddComponent<ScrollRect>().content = (RectTransform)categoryGrid.transform;
            categoryGrid.cellSize = new Vector2(80f, 80f);
            categoryGrid.spacing = new Vector2(0f, 5f);
            categoryGrid.constraintCount = 1;

            GameObject itemScroll = Make("ItemsScroll", canvas.transform);
            itemScroll.transform.localPosition = new Vector3(370f, -200f);
            ((RectTransform)itemScroll.transform).sizeDelta = new Vector2(320f, 500f);
            itemScroll.AddComponent<ScrollRect>();
            GameObject itemGrid = Make("Gride_CategoryItems", itemScroll.transform);
            ((RectTransform)itemGrid.transform).sizeDelta = new Vector2(320f, 700f);
            itemGrid.AddComponent<GridLayoutGroup>().constraintCount = 2;
            GameObject dang = Make("Dang", itemScroll.transform);
            dang.transform.localScale = Vector3.zero;

            // The drag tool rests beside the items; pressed, it goes into its drag parent and
            // follows the finger.
            GameObject toolDragParent = Make("ToolDragParent", canvas.transform);
            GameObject toolPanel = Make("ItemToolPanel", canvas.transform);
            toolPanel.transform.localPosition = new Vector3(370f, 0f);
            GameObject tool = Make("ItemDragedToolButton", toolPanel.transform);
            tool.AddComponent<Image>();
            tool.AddComponent<CanvasGroup>();
            Make("ImageButton", tool.transform).AddComponent<Image>().raycastTarget = false;
            Image toolImage = Make("ToolImage", tool.transform).AddComponent<Image>();
            toolImage.raycastTarget = false;
            var dragTool = tool.AddComponent<GameMakeupDragToolView>();
            dragTool.targetToolImage = toolImage;
            dragTool.parentTrans = toolDragParent.transform;
            dragTool.pos1 = eyeLeft.transform;
            dragTool.pos2 = lips.transform;
            dragTool.pos3 = tipTargets[1].transform;
            dragTool.pos4 = tipTargets[3].transform;

            Make("DragParent", canvas.transform).SetActive(false);
            Make("gesture", canvas.transform);
            FeedTipHand(canvas, 1);
            FeedTipHand(canvas, 2);

            ScoreBar(canvas, GameSceneID.MakeUp);
            var generator = StarGenerator(canvas);
            generator.starRange = new[] { new Vector2(-200f, -160f), new Vector2(-140f, -100f), new Vector2(-80f, -40f),
                new Vector2(-20f, 20f), new Vector2(40f, 80f), new Vector2(100f, 140f), new Vector2(160f, 200f) };

            // The next buttons: the one for a first visit (to the show) or a later one (to the
            // spa), and the one that the thought bubble pops in with at the end.
            LoadButton("Button_Next_TShow", canvas.transform, new Vector3(440f, -200f), GameSceneID.Show);
            LoadButton("Button_Next_Spa", canvas.transform, new Vector3(440f, -200f), GameSceneID.Spa);
            GameObject next = LoadButton("Next", canvas.transform, new Vector3(440f, -280f), GameSceneID.HairSalon);
            GameObject bubbleHolder = Make("BubbleHolder", canvas.transform);
            GameObject bubble = LoadButton("BubbleBg", bubbleHolder.transform, new Vector3(400f, 200f), GameSceneID.HairSalon);
            Image bubbleIcon = Make("BubbleIcon", bubble.transform).AddComponent<Image>();
            bubbleIcon.raycastTarget = false;
            ThoughtBubble(canvas, bubbleHolder.transform, next, bubble);

            var manager = Make("GameMakeupSceneManager", null).AddComponent<GameMakeupSceneManager>();
            manager.targetAnimController = Resources.Load<RuntimeAnimatorController>("Makeup/MakeupAnimController");
            manager.uiCamera = uiCamera.GetComponent<Camera>();
            manager.itemsGrideUI = itemGrid;
            manager.tipTargets = tipTargets;
            manager.clearParticle = new[] { Make("ClearParticle_0", null).AddComponent<ParticleSystem>(), Make("ClearParticle_1", null).AddComponent<ParticleSystem>() };
            foreach (ParticleSystem particle in manager.clearParticle)
                particle.playOnAwake = false;
            manager.toolTipsController = Make("ToolTips", canvas.transform).AddComponent<GameToolTipsController>();
            manager.dang = dang.transform;
            manager.nextButton = next;
            manager.bubbleButton = bubble;
            manager.bubbleIcon = bubbleIcon;
            manager.sceneIcons = new[] { Resources.Load<Sprite>("Makeup/bubble_show"), Resources.Load<Sprite>("Makeup/bubble_salon") };
        }

        // A point of the face (a box that rays find when it has a size).
        static GameObject FacePoint(string name, Vector3 position, Vector3 size)
        {
            GameObject point = Make(name, null);
            point.transform.position = position;
            if (size != Vector3.zero)
                point.AddComponent<BoxCollider>().size = size;
            return point;
        }

        static GameObject LoadButton(string name, Transform parent, Vector3 position, GameSceneID target)
        {
            GameObject button = Make(name, parent);
            button.transform.localPosition = position;
            button.AddComponent<Image>();
            button.AddComponent<GameLoadLevelButtonView>().targetSceneId = target;
            return button;
        }

        // The hint hand of that number: it moves from a tool to the part of the face it is for.
        static void FeedTipHand(GameObject canvas, int index)
        {
            GameObject tipHand = Make("FeedTipHand_" + index, canvas.transform);
            var tipHandView = tipHand.AddComponent<FeedTipHandView>();
            tipHandView.targetHandImage = tipHand.AddComponent<Image>();
            tipHandView.targetHandImage.raycastTarget = false;
            tipHandView.moveParentObj = tipHand;
            Set(tipHandView, "selfIndex", index);
        }
    }
}
