using TabTale;
using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.UI;

namespace Play
{
    public static partial class Scenes
    {
        /// <summary>The clinic: the main camera, the UI camera; on its canvas the patient's area
        /// (where the dragged tools are let go), the tray with the eight tools in two rows (the
        /// pill and the perspective are tapped, the others dragged), the score bar with its star
        /// and the coins' anchor, the next button with its icon and text and the thought bubble;
        /// the props that the treatments play (cup, ice bag, towel, pill); and the scene's manager
        /// with the patient's animator controller (its transitions from Idle).</summary>
        static void Clinic()
        {
            Make("Main Camera", null).AddComponent<Camera>();
            GameObject canvas = SpaClinicCanvas();

            GameObject patient = Make("PatientArea", canvas.transform);
            patient.transform.localPosition = new Vector3(0f, 60f);
            ((RectTransform)patient.transform).sizeDelta = new Vector2(360f, 480f);

            // The tray is up (its first row shows) until that row's tools are all used.
            GameObject tray = Make("ClinicTray", canvas.transform);
            var trayView = tray.AddComponent<GameClinicTrayView>();
            trayView.upY = -300f;
            trayView.downY = -420f;
            tray.transform.localPosition = new Vector3(0f, trayView.upY);
            GameClinicItemId[] rows = { GameClinicItemId.Corron, GameClinicItemId.IceBag, GameClinicItemId.Spray, GameClinicItemId.Perspective,
                GameClinicItemId.Injector, GameClinicItemId.Termomete, GameClinicItemId.Pill, GameClinicItemId.Stethoscope };
            for (int i = 0; i < rows.Length; i++)
            {
                GameObject toolGo = Make(rows[i].ToString(), tray.transform);
                toolGo.transform.localPosition = new Vector3(-300f + 200f * (i % 4), i < 4 ? 0f : 120f);
                toolGo.AddComponent<Image>();
                toolGo.AddComponent<CanvasGroup>();
                var tool = toolGo.AddComponent<GameClinicItemView>();
                tool.itemId = rows[i];
                tool.useByTap = rows[i] == GameClinicItemId.Pill || rows[i] == GameClinicItemId.Perspective;
                tool.patientArea = (RectTransform)patient.transform;
                tool.doneMark = Make("Done", toolGo.transform);
                tool.doneMark.AddComponent<Image>().raycastTarget = false;
            }
            SpaClinicScoreBar(canvas, GameSceneID.Clinic);

            GameObject next = SpaClinicButton("Next", canvas.transform, new Vector3(440f, -280f), GameSceneID.Spa);
            Image icon = Make("Icon", next.transform).AddComponent<Image>();
            Text nextText = Make("NextText", next.transform).AddComponent<Text>();
            GameObject bubble = SpaClinicButton("BubbleBg", canvas.transform, new Vector3(400f, 200f), GameSceneID.Spa);
            ThoughtBubble(canvas, canvas.transform, next, bubble);

            // The patient's controller: each tool's bool starts its treatment at Idle.
            var controller = new RuntimeAnimatorController { name = "ClinicAnimController" };
            controller.AddBoolTransition("IsSpray", "Spray");
            controller.AddBoolTransition("IsIceBag", "IceBag");
            controller.AddBoolTransition("IsInjection", "Injection");
            controller.AddBoolTransition("IsEatPill", "Pill");
            controller.AddBoolTransition("IsStethoscope", "Stethoscope");
            controller.AddBoolTransition("IsThermometer", "Thermometer");
            controller.AddBoolTransition("IsSmile", "Smile");
            controller.AddBoolTransition("IsWin", "Win");
            controller.AddBoolTransition("IsLook", "Stand_Look");

            GameObject managerGo = Make("GameClinicSceneManager", null);
            var manager = managerGo.AddComponent<GameClinicSceneManager>();
            manager.targetAnimatorController = controller;
            manager.CupAnim = Make("Cup", null).AddComponent<Animation>();
            manager.IceBagAnim = Make("IceBag", null).AddComponent<Animation>();
            manager.TowelAnim = Make("Towel", null).AddComponent<Animation>();
            manager.PillAnim = Make("PillProp", null).AddComponent<Animation>();
            manager.faceMaterial = Resources.Load<Material>("Clinic/clinic_face");
            manager.headMaterial = Resources.Load<Material>("Clinic/clinic_head");
            GameObject iceParticle = Make("IceBagParticle", null);
            iceParticle.SetActive(false);
            manager.IceBagPar = iceParticle.AddComponent<ParticleSystem>();
            manager.nextButton = next;
            manager.Icon = icon;
            manager.nextButtonText = nextText;
            manager.sceneIcon = new[] { Resources.Load<Sprite>("Clinic/bubble_show"), Resources.Load<Sprite>("Clinic/bubble_spa") };
        }
    }
}
