using TabTale;
using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.UI;

namespace Play
{
    public static partial class Scenes
    {
        /// <summary>The show: the stage with its camera path and five design slots (music, curtain,
        /// scenery, floor, lights), the scene's manager with its music, and the UI: the home, music
        /// and pause buttons, the stage design panel (its five categories and the Next button),
        /// the dance panel, the tap game's panel with the combo, perfect and progress counters, the
        /// judges' and mentor's dialogs, the voting judge and the popups' parent. The player's
        /// controller on the show's stage (the manager's) has the timing of the show's states: a
        /// move lasts ten seconds, the end pose goes on to the winner's pose and then its stand-by
        /// (which loops); the crew dance with the controllers that they load.</summary>
        static void Show()
        {
            Make("Main Camera", null).AddComponent<Camera>();
            RuntimeAnimatorController girlController = ShowAnimController();

            GameObject stage = Make("Stage", null);
            GameObject environment = Make("Environment", stage.transform);
            GameObject models = Make("StageModels", environment.transform);
            GameObject music = ShowStageSlot(models.transform, "StageMusic", "opera_stage_music", "opera_stage_music_01");
            GameObject curtain = ShowStageSlot(models.transform, "StageCurtain", "ShowCurtain", "ShowCurtain_01");
            ShowStageSlot(models.transform, "StageScenery", "ShowScenery", "ShowScenery_01");
            ShowStageSlot(models.transform, "StageFloor", "ShowFloor", "ShowFloor_01");
            ShowStageSlot(models.transform, "StageLights", "ShowLight", "ShowLight_01");
            GameObject cameraPath = Object.Instantiate(Resources.Load<GameObject>("Show/ShowCameraAnimParent"));
            cameraPath.name = "ShowCameraAnimParent";
            cameraPath.transform.SetParent(stage.transform, false);

            // The UI camera sits on the screen's centre, so UI positions are screen pixels.
            GameObject uiCamera = UICamera("UICamera").gameObject;
            GameObject canvas = Make("Canvas", uiCamera.transform);
            canvas.AddComponent<CanvasScaler>();
            ((RectTransform)canvas.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
            // The star icon that the star and skill popup starts its flying star from.
            Make("statesIcon", canvas.transform).AddComponent<Image>();

            GameObject managerGo = Make("GameShowSceneManager", null);
            var musicControl = managerGo.AddComponent<GameMusicControl>();
            musicControl.curMusicParent = music;
            var manager = managerGo.AddComponent<GameShowSceneManager>();
            manager.initDanceStep = DanceStep.Start;
            manager.targetAnimController = girlController;
            manager.environmentParent = environment;
            manager.environmentModelsParent = models;
            manager.curCurtainParent = curtain;
            manager.cameraAnimParent = cameraPath;
            manager.uiParentTrans = Make("UIPopupParent", canvas.transform).transform;
            manager.touchParticleParent = Make("TouchParticles", canvas.transform);
            manager.designDacneAudio = Make("DesignDanceAudio", managerGo.transform);
            manager.designDacneAudio.AddComponent<AudioSource>();
            DanceField(manager, "m_MusicControl", musicControl);

            manager.homeButton = DanceButton("ShowBackToMap", canvas.transform, new Vector3(-460f, 330f));
            GameObject musicPause = DanceButton("MusicPause", canvas.transform, new Vector3(460f, 330f));
            musicPause.GetComponent<TallenorNameButtonView>().isToggle = true;
            DanceField(manager, "m_MusicPauseButton", musicPause.GetComponent<TallenorNameButtonView>());

            // The tap game: its buttons' panel, the combo and perfect counters, the progress bar.
            GameObject tapGame = Make("TapGame", canvas.transform);
            DanceField(manager, "CombooButPanel", Make("CombooButPanel", tapGame.transform));
            DanceField(manager, "CombooPanel", ShowCounter("CombooPanel", tapGame.transform, new Vector3(-500f, 250f)));
            DanceField(manager, "PerfectPanel", ShowCounter("PerfectPanel", tapGame.transform, new Vector3(-500f, 200f)));
            DanceField(manager, "combooIcon", Make("CombooIcon", tapGame.transform));
            DanceField(manager, "perfectIcon", Make("PerfectIcon", tapGame.transform));
            GameObject progress = Make("ProgressPanel", tapGame.transform);
            DanceField(manager, "ProgressPanel", progress);
            DanceField(manager, "progressBar", Make("ProgressBar", progress.transform).AddComponent<Image>());

            // The judges and the mentor of the first show's story, the voting judge and its count.
            manager.bgShield = Make("BgShield", canvas.transform);
            manager.bgButton = Make("BgButton", canvas.transform);
            manager.bgButton.AddComponent<Image>();
            manager.bgButton.AddComponent<Button>();
            manager.judgeDialogUI = ShowDialog("JudgeDialog", canvas.transform);
            manager.mentorDialogUI = ShowDialog("MentorDialog", canvas.transform);
            GameObject votingJudge = Make("VotingJudge", canvas.transform);
            manager.votingJudgeUIParent = votingJudge;
            GameObject bubble = Make("Bubble", votingJudge.transform);
            Make("Text", bubble.transform).AddComponent<Text>();
            GameObject count = Make("Count", votingJudge.transform);
            Make("Judge", count.transform).AddComponent<Image>();
            Make("Title", count.transform).AddComponent<Text>();
            Make("Number", count.transform).AddComponent<Text>();

            // The stage design: the categories (music first), the items' list comes in beside them,
            // and the Next button with its mark.
            GameObject designGo = Make("DesignStageManager", canvas.transform);
            var design = designGo.AddComponent<DesignStageManagerView>();
            design.targetUIParent = designGo;
            DanceField(design, "m_MusicControl", musicControl);
            design.targetHomeButton = manager.homeButton;
            design.targetNextButton = DanceButton("SwitchToDesignDance", designGo.transform, new Vector3(420f, -300f));
            Make("Icon", design.targetNextButton.transform);
            Make("Mark", design.targetNextButton.transform);
            for (int i = 0; i < 3; i++)
                FeedTipHand(canvas, i);
            GameObject categories = Make("Categories", designGo.transform);
            design.categoryUIParent = categories.transform;
            string[] categoryNames = { "Musics", "Curtains", "Sceneries", "Floors", "Lights" };
            for (int i = 0; i < categoryNames.Length; i++)
            {
                GameObject category = Make("Category_" + categoryNames[i], categories.transform);
                category.transform.localPosition = new Vector3(-420f, 200f - 100f * i);
                category.AddComponent<Image>();
                var categoryView = category.AddComponent<DanceUICategoryView>();
                DanceField(categoryView, "targetDanceStep", DanceStep.DesignStage);
                DanceField(categoryView, "selfName", "UIPrefabs/Show_Items_" + categoryNames[i]);
            }

            // The dance: its pause button comes in while the show dances.
            GameObject playGo = Make("PlayDanceManager", canvas.transform);
            var play = playGo.AddComponent<PlayDanceManagerView>();
            play.targetUIParent = playGo;
            play.pauseButtonObj = DanceButton("DancePause", canvas.transform, new Vector3(-60f, 330f));
        }

        // The show's controller of the player, with the timing of its states.
        static RuntimeAnimatorController ShowAnimController()
        {
            var controller = new RuntimeAnimatorController { name = "ShowAnimController_girl" };
            controller.SetStateLength("Blend Tree", 10f);
            controller.AddExitTransition("End_0", "Blend Tree Win");
            controller.AddExitTransition("Blend Tree Win", "WinStandby");
            controller.AddExitTransition("WinStandby", "WinStandby");
            controller.AddExitTransition("Blend Tree Win Pose", "WinStandby");
            return controller;
        }

        // A design slot of the stage with its first model (of the category that the slot's name
        // holds).
        static GameObject ShowStageSlot(Transform parent, string name, string category, string model)
        {
            GameObject slot = Make(name, parent);
            GameObject modelGo = Object.Instantiate(Resources.Load<GameObject>("Show/" + model));
            modelGo.name = model;
            modelGo.transform.SetParent(slot.transform, false);
            var view = slot.AddComponent<DesignStageModelView>();
            view.targetModelObj = modelGo;
            DanceField(view, "targetDanceStep", DanceStep.DesignStage);
            DanceField(view, "selfCategoryName", category);
            return slot;
        }

        // A counter of the tap game: its panel and its number.
        static GameObject ShowCounter(string name, Transform parent, Vector3 position)
        {
            GameObject panel = Make(name, parent);
            panel.transform.localPosition = position;
            Make("Number", panel.transform).AddComponent<Text>();
            return panel;
        }

        // A judge's or the mentor's dialog: the words in their bubble, and the hand that shows when
        // a tap is awaited.
        static GameObject ShowDialog(string name, Transform parent)
        {
            GameObject dialog = Make(name, parent);
            GameObject textParent = Make("TextParent", dialog.transform);
            GameObject bubble = Make("Bubble", textParent.transform);
            Make("Text", bubble.transform).AddComponent<Text>();
            GameObject hand = Make("Hand", Make("TipHandParent", dialog.transform).transform);
            hand.SetActive(false);
            return dialog;
        }
    }
}
