/*
 * Builds the hub scene as a tree of objects made in code. MainScene creates the UI camera and
 * canvas, the door, the star bar, the activity panel, the guide, the tips, the dancer and the
 * hub's manager. It fills each component's public fields directly and its non-public fields
 * through Set. ActivityEntry builds one entry per activity and TipBubble one tip bubble. Each
 * object is made before anything is pointed at it, so the manager comes last and receives
 * references that already exist.
 */
using TabTale;
using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.UI;

namespace Play
{
    public static partial class Scenes
    {
        /// <summary>The hub: the UI camera and canvas; the stage door with its play and grey buttons;
        /// the star bar; the buttons shown after the tutorial; the activities button and the
        /// activity panel (masks, back button, one entry button per activity); the tutorial's
        /// hand, mask, dialog and touch image; the tip bubbles and tip hand; the dancer with her
        /// idle poses; and the hub's manager.</summary>
        static void MainScene()
        {
            GameObject uiCamera = UICamera("Camera_UI2").gameObject;
            GameObject canvas = Make("Canvas", uiCamera.transform);

            // The door carries its Animation and MainSceneDoorControl, and the UI control receives
            // it below through Set. The play button's GameLoadLevelButtonView gets no target scene
            // here; it reaches the manager as playShowButton at the end.
            GameObject door = Make("Door", canvas.transform);
            door.AddComponent<Animation>();
            var doorControl = door.AddComponent<MainSceneDoorControl>();
            GameObject play = Make("PlayShowButton", door.transform);
            play.AddComponent<Image>();
            var playShow = play.AddComponent<GameLoadLevelButtonView>();
            // The grey play button has only an Image and no load view, so pressing it loads
            // nothing on its own.
            GameObject playGray = Make("PlayShowGrayButton", door.transform);
            playGray.AddComponent<Image>();

            // The fill Image is a public field of the bar, while the count Text goes through Set
            // because progressNum is non-public.
            GameObject bar = Make("ProgressBar", canvas.transform);
            var progressBar = bar.AddComponent<ProgressBarControl>();
            progressBar.ProgressMainImage = Make("Fill", bar.transform).AddComponent<Image>();
            Set(progressBar, "progressNum", Make("Count", bar.transform).AddComponent<Text>());
            Make("startitle", bar.transform).AddComponent<Animation>();

            // These three buttons are later passed to the UI as mainButtons, in this order: rank,
            // for-parent, more apps.
            GameObject rankButton = Make("RankButton", canvas.transform);
            rankButton.AddComponent<Image>();
            GameObject forParent = Make("Button - ForParent", canvas.transform);
            forParent.AddComponent<Image>();
            forParent.AddComponent<GameForParentButtonView>();
            GameObject moreApps = MoreAppsButton("ButtonMoreApps", canvas.transform);
            moreApps.AddComponent<Image>();

            GameObject mask = Make("Mask", canvas.transform);
            GameObject modelMask = Make("ModelMask", canvas.transform);
            GameObject panelBack = Make("EnterPanelBg", canvas.transform);
            GameObject panel = Make("EnterScenePanel", canvas.transform);
            GameObject buttons = Make("ActivityButtons", panel.transform);
            // Eight activities; entries has the same length and order, so entries[i] loads
            // activities[i]. For example, entries[6] loads PhotoStudio. Adding a scene to this
            // list adds its entry and button.
            GameSceneID[] activities = { GameSceneID.Dress, GameSceneID.MakeUp, GameSceneID.HairSalon, GameSceneID.Dance,
                GameSceneID.Spa, GameSceneID.Clinic, GameSceneID.PhotoStudio, GameSceneID.TrainingRoom };
            var entries = new SceneEnterBtnControl[activities.Length];
            for (int i = 0; i < activities.Length; i++)
                entries[i] = ActivityEntry(activities[i], buttons.transform);
            GameObject back = NameButton("ActivityBackButton", panel.transform);

            // The mask and model mask get their Image components only as they are assigned here.
            var ui = Make("MainSceneUI", canvas.transform).AddComponent<MainSceneUIControl>();
            ui.mEnterScenePanel = panel;
            ui.mainProgressBar = progressBar;
            ui.mLoadLevelButtons = entries;
            ui.mMask = mask.AddComponent<Image>();
            ui.mModelMask = modelMask.AddComponent<Image>();
            ui.mButtonsPanel = buttons;
            ui.mBackButton = back;
            ui.selectRoleArrow = Make("SelectRoleArrow", canvas.transform).AddComponent<ArrowAnimControl>();
            // Each field name passed to Set must match a non-public field of MainSceneUIControl
            // exactly. Otherwise GetField returns null and SetValue throws.
            Set(ui, "mDoorControl", doorControl);
            Set(ui, "EnterStageBut", play);
            Set(ui, "EnterStageGrayBut", playGray);
            Set(ui, "characterName", Make("CharacterName", canvas.transform).AddComponent<Text>());
            Set(ui, "enterPanelBgForBack", panelBack);
            Set(ui, "mainButtons", new[] { rankButton, forParent, moreApps });
            // The Effects root is made inactive, so the door's particle system under it starts
            // inactive in the hierarchy.
            GameObject effects = Make("Effects", null);
            effects.SetActive(false);
            GameObject doorEffect = Make("DoorOpenEffect", effects.transform);
            doorEffect.AddComponent<ParticleSystem>();
            Set(ui, "doorOpenEffect", doorEffect);

            Set(ui, "guideTouchImage", Make("GuideTouchImage", canvas.transform));
            NameButton("ActivitiesButton", canvas.transform);

            // The guide's hand holds halo, hand, clicktarget and the guidebut button. Its dialog
            // holds the npc and a Text nested as dialoganchor, then dialog_frame, then
            // dialog_text.
            GameObject guide = Make("GuideSystem", canvas.transform);
            var guideSystem = guide.AddComponent<GuideSystemControl>();
            GameObject hand = Make("GuideHand", guide.transform);
            Make("halo", hand.transform);
            Make("hand", hand.transform);
            Make("clicktarget", hand.transform);
            NameButton("guidebut", hand.transform);
            GameObject dialog = Make("GuideDialog", guide.transform);
            Make("npc", dialog.transform);
            Make("dialog_text", Make("dialog_frame", Make("dialoganchor", dialog.transform).transform).transform).AddComponent<Text>();
            Set(guideSystem, "GuideHand", hand);
            // MainSceneGuideDialogControl is added to the dialog object here, at the moment it is
            // stored in the guide system.
            Set(guideSystem, "guideDialog", dialog.AddComponent<MainSceneGuideDialogControl>());
            Set(guideSystem, "mask", Make("GuideMask", guide.transform));

            // Each tip bubble built by TipBubble below goes to one side of the tip view.
            var tips = Make("TipDialog", canvas.transform).AddComponent<GameTipDialogUIView>();
            tips.dialogUiParentLeft = TipBubble("TipLeft", tips.transform);
            tips.dialogUiParentRight = TipBubble("TipRight", tips.transform);
            GameObject tipHand = Make("FeedTipHand", canvas.transform);
            var tipHandView = tipHand.AddComponent<FeedTipHandView>();
            tipHandView.targetHandImage = tipHand.AddComponent<Image>();
            tipHandView.moveParentObj = tipHand;

            // The dancer's Animator and RandomControlControl are referenced by nothing else in
            // this method.
            GameObject dancer = Make("Dancer", null);
            dancer.AddComponent<Animator>();
            dancer.AddComponent<RandomControlControl>();

            // The manager is made last, so the UI, guide system and play button it is given are
            // complete.
            var manager = Make("GameMainSceneManager", null).AddComponent<GameMainSceneManager>();
            manager.mainSceneUI = ui;
            manager.guideSystem = guideSystem;
            manager.playShowButton = playShow;
        }

        /// <summary>An activity's entry: its line, its button (title_bg, loading the activity)
        /// with the icon, its title, lock, rank lock (the training room) and stars.</summary>
        static SceneEnterBtnControl ActivityEntry(GameSceneID id, Transform parent)
        {
            // The entry is named after the enum value, so GameSceneID.Spa gives an object named
            // "Spa".
            GameObject entry = Make(id.ToString(), parent);
            Make("line", entry.transform).AddComponent<Image>();
            GameObject title = Make("title_bg", entry.transform);
            title.AddComponent<Image>();
            // The button that loads the activity is title_bg, not the entry itself; the entry's
            // SceneEnterBtnControl gets the same id below.
            title.AddComponent<GameLoadLevelButtonView>().targetSceneId = id;
            Make("sceneIcon", title.transform).AddComponent<Image>();
            Make("title", entry.transform).AddComponent<Image>();
            Make("lock", entry.transform).AddComponent<Image>();
            // Only the training room gets the rank lock and the guide child.
            if (id == GameSceneID.TrainingRoom)
            {
                Make("rankLock", entry.transform).AddComponent<Image>();
                Make("guide", entry.transform);
            }
            var stars = Make("stars", entry.transform).AddComponent<SceneEnterBtnStar>();
            Set(stars, "m_FirstStarGo", Make("star1", stars.transform));
            Set(stars, "m_MultiStarGo", Make("stars2", stars.transform));
            Set(stars, "m_CompleteStarGo", Make("flyingStar", stars.transform));
            // The loop visits only the direct children of stars: the three star objects just made.
            // All of them start hidden.
            foreach (Transform t in stars.transform) t.gameObject.SetActive(false);
            var control = entry.AddComponent<SceneEnterBtnControl>();
            control.targetSceneId = id;
            return control;
        }

        /// <summary>A tip bubble: the text's frame and the tip hand (hidden until the bubble has
        /// shown a while).</summary>
        static GameObject TipBubble(string name, Transform parent)
        {
            GameObject bubble = Make(name, parent);
            // The Text sits under TextParent. The hint hand sits under TipHandParent and starts
            // inactive.
            Make("Text", Make("TextParent", bubble.transform).transform).AddComponent<Text>();
            Make("TipHand", Make("TipHandParent", bubble.transform).transform).SetActive(false);
            return bubble;
        }

        /// <summary>Sets a serialized private field, as the editor does.</summary>
        static void Set(object target, string field, object value)
        {
            // With only Instance and NonPublic, public fields and private fields declared on base
            // classes are not found, and the lookup fails as for a wrong name.
            target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .SetValue(target, value);
        }
    }
}
