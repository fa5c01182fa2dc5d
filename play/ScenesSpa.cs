using TabTale;
using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.UI;

namespace Play
{
    public static partial class Scenes
    {
        /// <summary>The spa: the main camera (the manager places it), the UI camera; on its canvas
        /// the treatments' category buttons (the grid makes them from the catalogue), the plate
        /// that shows the chosen treatment's tools, the score bar with its star ("statesIcon") and
        /// the coins' anchor, the next button and the thought bubble; the tools, in front of the
        /// camera on the screen's right (the nozzle on its centre), each with its box for the
        /// drags' rays; and the scene's manager.</summary>
        static void Spa()
        {
            // The main camera, where the spa's manager puts it.
            Camera mainCamera = Make("Main Camera", null).AddComponent<Camera>();
            mainCamera.fieldOfView = 30f;
            mainCamera.transform.localPosition = new Vector3(0.026f, 1.1f, -0.67f);
            mainCamera.transform.localEulerAngles = new Vector3(5f, 0f, 0f);
            GameObject canvas = SpaClinicCanvas();

            GameObject categoryGrid = Make("Gride_SpaCategory", canvas.transform);
            categoryGrid.transform.localPosition = new Vector3(-440f, 0f);
            categoryGrid.AddComponent<GameUICategoryGroupView>().sceneId = GameSceneID.Spa;
            Make("SpaPlate", canvas.transform).AddComponent<GameSpaPlateView>();
            SpaClinicScoreBar(canvas, GameSceneID.Spa);

            GameObject next = SpaClinicButton("Next", canvas.transform, new Vector3(440f, -280f), GameSceneID.TrainingRoom);
            GameObject bubble = SpaClinicButton("BubbleBg", canvas.transform, new Vector3(400f, 200f), GameSceneID.TrainingRoom);
            Image bubbleIcon = Make("BubbleIcon", bubble.transform).AddComponent<Image>();
            ThoughtBubble(canvas, canvas.transform, next, bubble);

            // The nozzle starts hidden; its box takes rays once its treatment shows it.
            GameObject nozzle = Make("Nozzle", null);
            nozzle.AddComponent<BoxCollider>().size = Vector3.one * 0.025f;
            nozzle.GetComponent<BoxCollider>().enabled = false;
            nozzle.AddComponent<GameSpaNozzleItemView>();
            // The tools show 0.3 in front of the camera, at (880, 300) on the screen.
            Vector3 toolPos = mainCamera.ScreenToWorldPoint(new Vector3(880f, 300f, 0.3f));
            foreach (AssetCategoryType type in new[] { AssetCategoryType.Spa_Steam, AssetCategoryType.Spa_Cleanser,
                AssetCategoryType.Spa_Pimple, AssetCategoryType.Spa_PimpleSwab, AssetCategoryType.Spa_Nosestrip,
                AssetCategoryType.Spa_Mask, AssetCategoryType.Spa_Pouch, AssetCategoryType.Spa_Concealer, AssetCategoryType.Spa_Hair })
            {
                GameObject tool = Make(type + "Tool", null);
                tool.AddComponent<BoxCollider>().size = Vector3.one * 0.0125f;
                var view = tool.AddComponent<GameSpaToolItemView>();
                view.targetCategoryType = type;
                view.showPos = toolPos;
            }

            var manager = Make("GameSpaSceneManager", null).AddComponent<GameSpaSceneManager>();
            manager.targetAnimController = Resources.Load<RuntimeAnimatorController>("Spa/SpaAnimController");
            manager.targetCategoryGridObj = categoryGrid;
            manager.nozzle = nozzle;
            manager.nextButton = next;
            manager.bubbleButton = bubble;
            manager.bubbleIcon = bubbleIcon;
            manager.sceneIcons = new[] { Resources.Load<Sprite>("Spa/bubble_show"), Resources.Load<Sprite>("Spa/bubble_training") };
        }

        // The UI camera on the screen's centre (so UI positions are screen pixels) and its canvas.
        static GameObject SpaClinicCanvas()
        {
            GameObject uiCamera = UICamera("Camera_UI").gameObject;
            GameObject canvas = Make("Canvas", uiCamera.transform);
            ((RectTransform)canvas.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
            return canvas;
        }

        // The score bar (its star is the coins' target), the coins' anchor and their maker.
        static void SpaClinicScoreBar(GameObject canvas, GameSceneID sceneId)
        {
            ScoreBar(canvas, sceneId);
            var generator = StarGenerator(canvas);
            generator.starRange = new[] { new Vector2(-100f, -60f), new Vector2(-40f, 0f), new Vector2(20f, 60f), new Vector2(80f, 120f), new Vector2(140f, 180f) };
        }

        static GameObject SpaClinicButton(string name, Transform parent, Vector3 position, GameSceneID target)
        {
            GameObject button = Make(name, parent);
            button.transform.localPosition = position;
            button.AddComponent<Image>();
            button.AddComponent<GameLoadLevelButtonView>().targetSceneId = target;
            return button;
        }
    }
}
