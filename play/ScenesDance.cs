using System.Reflection;
using TabTale;
using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.UI;

namespace Play
{
    public static partial class Scenes
    {
        /// <summary>The dance design scene: the stage with its camera and music, the scene's
        /// manager, and the UI: the eight slots of the routine (four open, four for Dance Time), the
        /// sixteen moves (eight free, eight for Dance Moves or a video), the preview and complete
        /// buttons, the save view, the pause and home buttons and the music list.</summary>
        static void Dance()
        {
            const int slotCount = 8;
            Make("Main Camera", null).AddComponent<Camera>();
            GameObject stage = Make("Stage", null);
            GameObject music = Make("Music", stage.transform);
            AudioSource musicSource = Make("music_default", music.transform).AddComponent<AudioSource>();
            musicSource.clip = Resources.Load<AudioClip>("Show/theatre_dance_music_01");
            musicSource.playOnAwake = false;
            musicSource.loop = true;

            // The UI camera sits on the screen's centre, so UI positions are screen pixels.
            GameObject uiCamera = UICamera("UICamera").gameObject;
            GameObject canvas = Make("Canvas", uiCamera.transform);
            canvas.AddComponent<CanvasScaler>();
            ((RectTransform)canvas.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
            GameObject dragParent = Make("DragParent", canvas.transform);
            // The star icon that the star and skill popup starts its flying star from.
            Make("statesIcon", canvas.transform).AddComponent<Image>();

            GameObject managerGo = Make("GameDanceSceneManager", null);
            var musicControl = managerGo.AddComponent<GameMusicControl>();
            musicControl.curMusicParent = music;
            var manager = managerGo.AddComponent<GameDanceSceneManager>();
            manager.targetAnimController = Resources.Load<RuntimeAnimatorController>("Show/ShowAnimController_girl");
            manager.curMusicParent = music;
            manager.environmentParent = Make("Environment", stage.transform);
            manager.uiParentTrans = Make("UIPopupParent", canvas.transform).transform;
            DanceField(manager, "m_MusicControl", musicControl);

            // The progress bar of each slot, in slot order.
            manager.animPlayProcessUI = Make("AnimPlayProcess", canvas.transform);
            for (int i = 0; i < slotCount; i++)
                Make("Progress_" + i, manager.animPlayProcessUI.transform).AddComponent<Image>();

            manager.homeButton = DanceButton("ShowBackToMap", canvas.transform, new Vector3(-460f, 330f));
            DanceField(manager, "m_MusicPauseButton", DanceButton("DanceMusicPause", canvas.transform, new Vector3(460f, 330f)));

            // The routine's slots along the top; each has its remove button.
            GameObject designGo = Make("DesignDanceManager", canvas.transform);
            var design = designGo.AddComponent<DesignDanceManagerView>();
            FeedTipHand(canvas, 3);
            design.danceListParent = Make("DanceListParent", designGo.transform);
            for (int i = 0; i < slotCount; i++)
            {
                GameObject slotGo = Make("DanceListItem_" + i, design.danceListParent.transform);
                slotGo.transform.localPosition = new Vector3(-350f + 100f * i, 0f);
                slotGo.AddComponent<Image>();
                var slot = slotGo.AddComponent<DesignDanceListItemView>();
                DanceField(slot, "targetIndex", i);
                slot.neverLocked = i < 4;
                slot.targetDragParent = dragParent;
                slot.deleteButton = Make("DanceListItemRemove_" + i, slotGo.transform);
                slot.deleteButton.transform.localPosition = new Vector3(35f, 35f);
                slot.deleteButton.AddComponent<DesignDanceListItemRemoveView>().targetIndex = i;
            }

            // The moves in a scrolling grid along the bottom, in one row.
            design.skillListParent = Make("SkillListParent", designGo.transform);
            GameObject scrollView = Make("SkillScrollView", design.skillListParent.transform);
            GameObject grid = Make("SkillGrid", scrollView.transform);
            grid.AddComponent<Image>();
            var gridLayout = grid.AddComponent<GridLayoutGroup>();
            gridLayout.spacing = new Vector2(10f, 0f);
            const int moveCount = 16;
            gridLayout.constraintCount = moveCount;
            // The view (the manager makes it a screen and a quarter wide) starts at the screen's left edge.
            scrollView.transform.localPosition = new Vector3(Screen.width * 1.25f / 2f - Screen.width / 2f, 0f);
            scrollView.AddComponent<ScrollRect>().content = (RectTransform)grid.transform;
            for (int i = 0; i < moveCount; i++)
            {
                GameObject cell = Make("SkillCell_" + i, grid.transform);
                GameObject itemGo = Make("DanceMove_" + i, cell.transform);
                itemGo.AddComponent<Image>().sprite = Resources.Load<Sprite>("Dance/dance_move_" + i);
                var item = itemGo.AddComponent<DesignDanceSkillItemView>();
                item.targetAnimIndex = i;
                item.neverLocked = i < 8;
                item.useRvLock = i >= 8;
                item.targetMoveObj = Make("Move", itemGo.transform);
                item.targetDragParent = dragParent;
                item.selectEffectObj = Make("SelectEffect", itemGo.transform);
                item.selectEffectObj.AddComponent<Image>();
                item.mLockekObj = Make("Lock", itemGo.transform);
                item.getFreeObj = Make("GetFree", itemGo.transform);
                item.getFreeObj.AddComponent<Image>();
                Make("Tip_Hand", cell.transform);
            }

            design.designDancePreviewButtonGo = DanceDesignButton("PlayDancePreivew", designGo.transform, new Vector3(-420f, 180f));
            design.designDanceCompleteButtonGo = DanceDesignButton("DanceComplete", designGo.transform, new Vector3(420f, 180f));

            // Saving: moves fly into the saving popup, then the saved popup shows.
            GameObject saveGo = Make("DanceSave", canvas.transform);
            var save = saveGo.AddComponent<DesignDanceSaveView>();
            GameObject savingPopup = Make("SavingPopup", saveGo.transform);
            savingPopup.SetActive(false);
            DanceField(save, "m_SavingPopup", savingPopup.AddComponent<TallenorUIPopupView>());
            DanceField(save, "m_SavingImage", Make("SavingImage", savingPopup.transform).AddComponent<Image>());
            GameObject savedImage = Make("SavedImage", savingPopup.transform);
            savedImage.SetActive(false);
            DanceField(save, "m_SavedImage", savedImage.AddComponent<Image>());
            DanceField(save, "m_FlashGo", Make("Flash", savingPopup.transform));
            DanceField(save, "m_StepItemTargetTrans", Make("StepItemTarget", savingPopup.transform).transform);
            DanceField(save, "m_SavingSprites", new[]
            {
                Resources.Load<Sprite>("Dance/saving_1"), Resources.Load<Sprite>("Dance/saving_2"), Resources.Load<Sprite>("Dance/saving_3")
            });
            GameObject savedPopup = Make("SavedPopup", saveGo.transform);
            savedPopup.SetActive(false);
            DanceField(save, "m_SavedPopup", savedPopup.AddComponent<TallenorUIPopupView>());
            DanceField(manager, "m_DanceSave", save);

            // The music list on the right, with its open button and the blank area that closes it.
            GameObject musicListGo = Make("DanceMusicManager", canvas.transform);
            var musicList = musicListGo.AddComponent<DanceMusicManagerView>();
            DanceField(musicList, "m_MusicControl", musicControl);
            GameObject itemList = Make("MusicItemList", musicListGo.transform);
            DanceField(musicList, "m_MusicItemList", itemList);
            GameObject musicGrid = Make("MusicGrid", itemList.transform);
            musicGrid.AddComponent<GridLayoutGroup>();
            ((RectTransform)musicGrid.transform).sizeDelta = new Vector2(100f, 300f);
            DanceField(musicList, "m_MusicPluginItem", Make("Image_musicPlugin", musicGrid.transform));
            DanceButton("MusicListOpen", musicListGo.transform, new Vector3(460f, 200f));
            DanceButton("BlankArea", musicListGo.transform, Vector3.zero);
        }

        // A button known by its name.
        static GameObject DanceButton(string name, Transform parent, Vector3 position)
        {
            GameObject button = Make(name, parent);
            button.transform.localPosition = position;
            button.AddComponent<Image>();
            button.AddComponent<TallenorNameButtonView>();
            return button;
        }

        // A design button: its icon, and the cover that shows while it is off.
        static GameObject DanceDesignButton(string name, Transform parent, Vector3 position)
        {
            GameObject button = DanceButton(name, parent, position);
            Make("Icon", button.transform);
            Make("Off", button.transform);
            return button;
        }

        // Sets a serialized field that the scene gives a value, as the editor does.
        static void DanceField(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
        }
    }
}
