using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.UI;

namespace Play
{
    public static partial class Scenes
    {
        /// <summary>Home, where the player designs her face: the main camera and the avatar camera,
        /// the UI: the first big category's button (HomeFaceCategory; the manager adds the second
        /// under ColorUI), the scrolling item grid, the name with its edit button, the tips and the
        /// Next button; then the scene's manager.</summary>
        static void Home()
        {
            Make("Main Camera", null).AddComponent<Camera>();
            GameObject avatarCamera = Make("AvatarCamera", null);
            avatarCamera.AddComponent<Camera>();

            GameObject canvas = Make("Canvas", null);
            canvas.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f);
            GameObject faceCategory = Make("HomeFaceCategory", canvas.transform);
            faceCategory.AddComponent<Image>();
            faceCategory.AddComponent<UICategoryButtonView>().selectedMark = Make("Selected", faceCategory.transform);
            GameObject colorUI = Make("ColorUI", canvas.transform);

            GameObject scroll = Make("CategoryItemsScroll", canvas.transform);
            scroll.AddComponent<ScrollRect>();
            var grid = Make("Gride_CategoryItems", scroll.transform).AddComponent<GridLayoutGroup>();
            grid.constraintCount = 3;

            Text characterName = Make("CharacterName", canvas.transform).AddComponent<Text>();
            NameButton("HomeEditNameButton", canvas.transform);
            NameButton("NextButton", canvas.transform);
            GameObject designFaceTip = Make("DesignFaceTip", canvas.transform);
            GameObject editNameTip = Make("EditNameTip", canvas.transform);

            var manager = Make("GameHomeSceneManager", null).AddComponent<GameHomeSceneManager>();
            manager.targetAnimController = Resources.Load<RuntimeAnimatorController>("Home/HomeAnimController");
            manager.avatarCamera = avatarCamera.GetComponent<Camera>();
            manager.characterNameText = characterName;
            manager.colorUI = colorUI.transform;
            manager.designFaceTip = designFaceTip;
            manager.editNameTip = editNameTip;
        }
    }
}
