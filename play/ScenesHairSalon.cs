using TabTale;
using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.UI;

namespace Play
{
    public static partial class Scenes
    {
        /// <summary>The hair salon: the cameras; on the UI canvas the hair's collider that the
        /// tools work on, the six steps' tools and plates (shampoo, shower, drier, comb, the dye
        /// tools with their own colliders, the last comb), the step arrows, the item grid with the
        /// colour and style grids, the side panel, the score bar with its star ("statesIcon") and the coins'
        /// anchor, the next button, the thought bubble, the tip bubble and the guide's hand; the
        /// hair that follows the tools; and the scene's manager.</summary>
        static void HairSalon()
        {
            Make("Main Camera", null).AddComponent<Camera>();
            // The UI camera sits on the screen's centre, so UI positions are screen pixels.
            GameObject uiCamera = UICamera("Camera_UI").gameObject;
            GameObject canvas = Make("Canvas", uiCamera.transform);
            ((RectTransform)canvas.transform).sizeDelta = new Vector2(Screen.width, Screen.height);

            // The hair's collider stands behind the dye tools' own, which the dye's line test hits.
            GameObject hair = SalonCollider("HairCollider", canvas.transform, new Vector3(0f, 100f, 5f));

            // The steps' tools sit on the plate at the right; the guide's hand starts there.
            GameObject plates = Make("Plates", canvas.transform);
            GameObject tools = Make("Tools", canvas.transform);
            var plateObjects = new GameObject[6];
            var stepObjects = new GameObject[6];
            string[] stepNames = { "Shampo", "Shower", "Drier", "Bacteria_comb", "Dye", "Comb" };
            for (int i = 0; i < stepNames.Length; i++)
            {
                plateObjects[i] = Make("Plate_" + i, plates.transform);
                plateObjects[i].AddComponent<Image>();
                plateObjects[i].SetActive(i == 0);
            }
            for (int i = 0; i < 4; i++)
                stepObjects[i] = SalonTool(stepNames[i], tools.transform, hair, i == 0);

            // The dye tools: each tints the hair toward its colour; the second is locked.
            GameObject dye = Make("Dye", tools.transform);
            dye.SetActive(false);
            GameObject dyeCollider = SalonCollider("DyeCollider", dye.transform, new Vector3(0f, 100f));
            GameObject dyeColliderLong = SalonCollider("DyeColliderLong", dye.transform, new Vector3(0f, 0f));
            dyeColliderLong.GetComponent<BoxCollider>().size = new Vector3(500f, 700f, 20f);
            var dyeMaterial = Resources.Load<Material>("salon_dye_comb");
            var dyeImages = new Image[2];
            AssetColorType[] dyeColors = { AssetColorType.Color_Black, AssetColorType.Color_Pink };
            for (int i = 0; i < dyeColors.Length; i++)
            {
                GameObject toolGo = Make("DyeTool_" + i, dye.transform);
                toolGo.transform.localPosition = new Vector3(380f, -220f + 150f * i);
                dyeImages[i] = toolGo.AddComponent<Image>();
                dyeImages[i].material = dyeMaterial;
                toolGo.AddComponent<AudioSource>();
                var tool = toolGo.AddComponent<GameSalonDyeItemView>();
                tool.hairColor = dyeColors[i];
                tool.isNeverLock = i == 0;
                tool.mCollider = dyeCollider;
                tool.CompleteCollier = dyeColliderLong;
                tool.mLockedObj = Make("Lock", toolGo.transform);
                tool.mGetFreeObj = Make("GetFree", toolGo.transform);
                tool.progressBarImg = Make("Progress", toolGo.transform);
                tool.progressBarImg.AddComponent<Image>();
                tool.CombIsCompleteValue = Make("CombIsComplete", toolGo.transform).AddComponent<Text>();
                tool.CombIsCompleteValue.text = "0";
                tool.IsChangeValue = Make("IsChange", toolGo.transform).AddComponent<Text>();
            }
            stepObjects[4] = dye;
            stepObjects[5] = SalonTool("Comb", tools.transform, hair, false);
            stepObjects[5].GetComponent<GameSalonToolItemView>().isLastStep = true;

            // The step arrows under the tools: on to the next step and back to the one before.
            SalonStepArrow("StepPrevious", canvas.transform, new Vector3(280f, -330f), true);
            SalonStepArrow("StepNext", canvas.transform, new Vector3(400f, -330f), false);

            // The item grid, anchored at the right edge, slides in from it at the dye and comb
            // steps; the colour and style grids scroll in their views.
            GameObject rightEdge = Make("RightEdge", canvas.transform);
            rightEdge.transform.localPosition = new Vector3(Screen.width / 2f, 0f);
            GameObject itemGrid = Make("ItemGrid", rightEdge.transform);
            GameObject colorGrid = ScrollGrid("ColorGrid", itemGrid.transform, new Vector3(110f, 150f));
            GameObject hairTypeGrid = ScrollGrid("HairTypeGrid", itemGrid.transform, new Vector3(110f, -150f));
            GameObject sidePanel = Make("SidePanel", canvas.transform);
            sidePanel.transform.localPosition = new Vector3(500f, 0f);

            GameObject bar = ScoreBar(canvas, GameSceneID.HairSalon);
            var generator = StarGenerator(canvas);
            generator.starRange = new[] { new Vector2(-100f, -60f), new Vector2(-40f, 0f), new Vector2(20f, 60f), new Vector2(80f, 120f), new Vector2(140f, 180f) };
            generator.y = 0f;

            // The next button and the thought bubble; the bubble view pops them in at the end.
            GameObject next = Make("Next", canvas.transform);
            next.transform.localPosition = new Vector3(440f, -280f);
            next.AddComponent<Image>();
            next.AddComponent<GameLoadLevelButtonView>().targetSceneId = GameSceneID.Spa;
            GameObject bubble = Make("BubbleBg", canvas.transform);
            bubble.transform.localPosition = new Vector3(400f, 200f);
            bubble.AddComponent<Image>();
            bubble.AddComponent<GameLoadLevelButtonView>().targetSceneId = GameSceneID.Spa;
            Image bubbleIcon = Make("BubbleIcon", bubble.transform).AddComponent<Image>();
            ThoughtBubble(canvas, canvas.transform, next, bubble);

            var tips = Make("TipDialog", canvas.transform).AddComponent<GameTipDialogUIView>();
            tips.dialogUiParentLeft = TipBubble("TipLeft", tips.transform);
            tips.dialogUiParentRight = TipBubble("TipRight", tips.transform);
            GameObject tipHand = Make("FeedTipHand", canvas.transform);
            var tipHandView = tipHand.AddComponent<FeedTipHandView>();
            tipHandView.targetHandImage = tipHand.AddComponent<Image>();
            tipHandView.moveParentObj = tipHand;
            Set(tipHandView, "selfIndex", 1);

            // The hair that moves with the tools takes the character's hair material.
            GameObject hairMove = Make("HairMove", null);
            Make("HairMoveMesh", hairMove.transform).AddComponent<SkinnedMeshRenderer>();

            GameObject managerGo = Make("GameHairSalonSceneManager", null);
            var manager = managerGo.AddComponent<GameHairSalonSceneManager>();
            manager.targetAnimatorController = Resources.Load<RuntimeAnimatorController>("HairSalon/SalonAnimController");
            manager.allItemAnima = Make("ItemPanel", canvas.transform).AddComponent<Animation>();
            manager.nextItemAnima = sidePanel.AddComponent<Animation>();
            manager.plates = plateObjects;
            manager.SalonGameObjects = stepObjects;
            manager.needChangeColorItem = dyeImages;
            manager.BigPar = Make("BigParticle", canvas.transform).AddComponent<ParticleSystem>();
            manager.SmallPar = Make("SmallParticle", canvas.transform).AddComponent<ParticleSystem>();
            manager.ProgressBar = bar;
            manager.dropObj = Make("Drop", null).transform;
            manager.hairMoveObj = hairMove.transform;
            manager.bubbleButton = bubble;
            manager.bubbleIcon = bubbleIcon;
            manager.sceneIcons = new[] { Resources.Load<Sprite>("HairSalon/bubble_show"), Resources.Load<Sprite>("HairSalon/bubble_spa") };
            manager.mColorGrid = colorGrid;
            manager.mHairTypeGrid = hairTypeGrid;
            manager.allItemGrid = itemGrid;
            manager.nextButton = next;
        }

        // A rubbing tool of the salon with its progress bar, working on the hair's collider.
        static GameObject SalonTool(string name, Transform parent, GameObject hair, bool active)
        {
            GameObject toolGo = Make(name, parent);
            toolGo.SetActive(active);
            toolGo.transform.localPosition = new Vector3(380f, -220f);
            toolGo.AddComponent<Image>();
            var tool = toolGo.AddComponent<GameSalonToolItemView>();
            tool.mCollider = hair;
            tool.progressBarImg = Make("Progress", toolGo.transform);
            tool.progressBarImg.AddComponent<Image>();
            return toolGo;
        }

        static void SalonStepArrow(string name, Transform parent, Vector3 position, bool previous)
        {
            GameObject arrow = Make(name, parent);
            arrow.transform.localPosition = position;
            arrow.AddComponent<Image>();
            arrow.AddComponent<GameSalonStepArrowView>().isPrevious = previous;
        }

        // A grid as the content of its scroll view at that place.
        static GameObject ScrollGrid(string name, Transform parent, Vector3 position)
        {
            GameObject scroll = Make(name.Replace("Grid", "Scroll"), parent);
            scroll.transform.localPosition = position;
            ((RectTransform)scroll.transform).sizeDelta = new Vector2(200f, 200f);
            GameObject grid = Make(name, scroll.transform);
            grid.AddComponent<GridLayoutGroup>();
            scroll.AddComponent<ScrollRect>().content = (RectTransform)grid.transform;
            return grid;
        }

        // The box that a tool's line test hits where the character's hair shows.
        static GameObject SalonCollider(string name, Transform parent, Vector3 position)
        {
            GameObject go = Make(name, parent);
            go.transform.localPosition = position;
            go.AddComponent<BoxCollider>().size = new Vector3(500f, 500f, 20f);
            return go;
        }
    }
}
