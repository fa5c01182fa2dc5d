/*
 * Builds the crew-selection scene and wires it into GameSelectCrewSceneManager. There are two
 * cameras, the main camera and the character camera. The UI camera Camera_UI2 carries a canvas
 * with the lock panel, one page dot, two arrows paired with their grey forms, the Select button
 * and two colour bars. The manager is created last and loads its three animator controllers from
 * Resources. Most of its fields are passed as name strings through Set, and the compiler does not
 * check those names against the manager's members.
 */
using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.UI;

namespace Play
{
    public static partial class Scenes
    {
        /// <summary>The crew selection: the main camera (which pages from crew to crew), the
        /// player's camera, the UI camera Camera_UI2 with the crews' lock panel, the page dots, the
        /// arrows (each with its grey form), the Select button and the two skin-colour bars
        /// (color1_L..color3_L, color1_R..color3_R); then the scene's manager.</summary>
        static void SelectCrew()
        {
            Make("Main Camera", null).AddComponent<Camera>();
            GameObject characterCamera = Make("CharacterCamera", null);
            // The character camera is kept in a variable because the manager receives it as
            // "CharacterCamera".
            characterCamera.AddComponent<Camera>();

            GameObject uiCamera = UICamera("Camera_UI2").gameObject;
            GameObject canvas = Make("Canvas", uiCamera.transform);
            GameObject lockPanel = Make("CrewLockPanel", canvas.transform);
            GameObject pages = Make("Pages", canvas.transform);
            // Only one page dot, page0, is made under Pages.
            Make("page0", pages.transform).AddComponent<Image>();
            GameObject pageSelect = Make("PageSelect", canvas.transform);
            GameObject left = NameButton("LeftBtn", canvas.transform);
            // Each arrow goes to the manager as a two-element array: the live button first, its
            // grey form second.
            GameObject leftGray = Make("LeftBtnGray", canvas.transform);
            leftGray.AddComponent<Image>();
            GameObject right = NameButton("RightBtn", canvas.transform);
            GameObject rightGray = Make("RightBtnGray", canvas.transform);
            rightGray.AddComponent<Image>();
            // The manager later reads a TallenorNameButtonView from this button, so NameButton's
            // object must carry one.
            GameObject select = NameButton("Select", canvas.transform);

            var manager = Make("GameSelectCrewSceneManager", null).AddComponent<GameSelectCrewSceneManager>();
            manager.targetAnimController = Resources.Load<RuntimeAnimatorController>("SelectCrew/SelectCrewAnimController");
            manager.mGirlAnimController = Resources.Load<RuntimeAnimatorController>("SelectCrew/CrewAnimController_girl");
            manager.mBoyAnimController = Resources.Load<RuntimeAnimatorController>("SelectCrew/CrewAnimController_boy");
            Set(manager, "mDistance", 10f);
            Set(manager, "CharacterCamera", characterCamera);
            Set(manager, "mCrewLockPanel", lockPanel);
            Set(manager, "pages", pages);
            Set(manager, "pageSelect", pageSelect);
            Set(manager, "leftbtn", new[] { left, leftGray });
            Set(manager, "rightbtn", new[] { right, rightGray });
            Set(manager, "mSelectBtn", select.GetComponent<TallenorNameButtonView>());
            // The two sprites are passed in order: select_on first, select_off second.
            Set(manager, "selectBtnState", new[] { Resources.Load<Sprite>("SelectCrew/select_on"), Resources.Load<Sprite>("SelectCrew/select_off") });
            // The side suffix names the buttons: "_L" gives color1_L to color3_L, and "_R" gives
            // color1_R to color3_R.
            Set(manager, "skinbarLeft", SkinColorBar("SkinBarLeft", "_L", canvas.transform));
            Set(manager, "skinbarRight", SkinColorBar("SkinBarRight", "_R", canvas.transform));
        }

        /// <summary>A crew member's colour bar: its three colour buttons and the mark on the chosen one.</summary>
        static SkinColorBarControl SkinColorBar(string name, string side, Transform parent)
        {
            GameObject bar = Make(name, parent);
            var icons = new Transform[3];
            for (int i = 0; i < icons.Length; i++)
            {
                icons[i] = NameButton("color" + (i + 1) + side, bar.transform).transform;
                // Buttons are spaced 80 apart, at x = 0, 80 and 160 for i = 0, 1 and 2.
                icons[i].localPosition = new Vector3(80f * i, 0f);
            }
            var control = bar.AddComponent<SkinColorBarControl>();
            Set(control, "colorIcons", icons);
            // The selection mark is a child of the bar, not of any button.
            Set(control, "selectEffect", Make("SelectEffect", bar.transform).transform);
            return control;
        }
    }
}
