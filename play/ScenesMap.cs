/*
 * Builds the map scene's objects and wires them into GameImageMapSceneManager. The UI camera
 * carries a 1280×720 canvas. On that canvas are the draggable MapMove root, the top bar and the
 * screenshot start point. MapMove holds MapMiddle, which carries the building buttons, the hidden
 * star markers, the Spa and photo locks, the show timer, the "new" badge, the dress-code text and
 * the animated decor. The inactive Templates root holds the flying star and the screenshot. The
 * manager is created last, because its fields point at objects made earlier in the method.
 */
using TabTale;
using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.UI;

namespace Play
{
    public static partial class Scenes
    {
        /// <summary>The map: the UI camera and its canvas; the map that the player drags, with the
        /// venue buttons, their stars and the venues' lock, timer, "new" badge, dress-code and decor
        /// widgets; the top bar (star bar and star-shortage button, rank and videos buttons, the
        /// player's icon, portrait, fans and rank); the templates that the map copies (the flying
        /// star, the screenshot); and the map's manager.</summary>
        static void Map()
        {
            GameObject uiCamera = UICamera("Camera_UI").gameObject;
            GameObject canvas = Make("Canvas - UI", uiCamera.transform);
            // The canvas is 1280×720, so the ScreenTopLeft point at (-640, 360) is half its width
            // left and half its height up.
            canvas.GetComponent<RectTransform>().sizeDelta = new Vector2(1280, 720);
            GameObject topLeft = Make("ScreenTopLeft", canvas.transform);
            topLeft.transform.position = new Vector3(-640, 360, 0);

            // The map is 2048 wide: its left edge is 384 left of the screen's.
            GameObject map = Make("MapMove", canvas.transform);
            GameObject middle = Make("MapMiddle", map.transform);
            GameObject imageTopLeft = Make("MapTopLeft", middle.transform);
            // At x = -1024, half the map's 2048 width, this marks the map image's corner. The
            // manager receives both this corner and the screen's corner.
            imageTopLeft.transform.position = new Vector3(-1024, 360, 0);

            GameObject buildings = Make("Buildings", middle.transform);
            // Each building is named by its id's ToString(), so the Find("Home") below only works
            // while the enum name and the child's name agree.
            foreach (GameSceneID id in new[] { GameSceneID.Clinic, GameSceneID.Dress, GameSceneID.Show,
                GameSceneID.HairSalon, GameSceneID.PhotoStudio, GameSceneID.MakeUp, GameSceneID.Spa, GameSceneID.TrainingRoom,
                GameSceneID.Store, GameSceneID.Home })
            {
                GameObject building = Make(id.ToString(), buildings.transform);
                building.AddComponent<Image>();
                var button = building.AddComponent<GameLoadLevelMapButtonView>();
                button.targetSceneId = id;
                // Store and Home play the "Common" sound; the other eight buildings play
                // "BuildingButtonClick".
                button.AudioType = id == GameSceneID.Store || id == GameSceneID.Home ? "Common" : "BuildingButtonClick";
            }
            // If no child named "Home" exists, Find returns null and this line throws.
            buildings.transform.Find("Home").gameObject.AddComponent<HomeButtonFlurry>();

            // The array length of 7 must match starIds, or mapStars[i] goes out of range. Entry i
            // belongs to starIds[i], so index 0 is TrainingRoom and index 4 is Restaurant, which
            // has no building. Show, PhotoStudio, Store and Home get no star.
            var mapStars = new GameObject[7];
            GameSceneID[] starIds = { GameSceneID.TrainingRoom, GameSceneID.Spa, GameSceneID.MakeUp, GameSceneID.HairSalon,
                GameSceneID.Restaurant, GameSceneID.Dress, GameSceneID.Clinic };
            for (int i = 0; i < starIds.Length; i++)
            {
                mapStars[i] = Make(starIds[i] + "Star", middle.transform);
                // Every marker starts hidden; the array is handed to the manager as mapStar.
                mapStars[i].SetActive(false);
            }

            GameObject spa3D = Make("SpaBuilding3D", middle.transform);
            // The Spa uses a 3D lock over a mesh, while the photo studio uses a UI lock over an
            // Image. They differ only in lockType and gameProductId.
            var spaLock = spa3D.AddComponent<MapSceneLockView>();
            spaLock.lockType = LockGameObjectType.ThreeDim;
            spaLock.gameProductId = GameProductID.Spa;
            Make("SpaMesh", spa3D.transform).AddComponent<MeshRenderer>();
            GameObject photoSign = Make("PhotoStudioSign", middle.transform);
            photoSign.AddComponent<Image>();
            var photoLock = photoSign.AddComponent<MapSceneLockView>();
            photoLock.lockType = LockGameObjectType.UI;
            photoLock.gameProductId = GameProductID.Photo;

            GameObject showTimer = Make("ShowTimer", middle.transform);
            var timer = showTimer.AddComponent<MapDailyTimer>();
            // The timer writes to a TextMesh on its own object, and its only transform is that
            // same object.
            timer.text = showTimer.AddComponent<TextMesh>();
            timer.trans = new[] { showTimer.transform };

            GameObject newButton = Make("ShowNewButton", middle.transform);
            newButton.AddComponent<Image>();
            var newControl = newButton.AddComponent<MapNewButtonControl>();
            newControl.TargetKey = "MapShowNewButton";
            // The badge has two children, the flag and the hand. Both are handed to the control,
            // which also holds the key string.
            newControl.TargetObj = Make("NewFlag", newButton.transform);
            newControl.TargetObj.AddComponent<MapNewButton>();
            newControl.TargetHandObj = Make("NewHand", newButton.transform);

            GameObject dressCode = Make("DressCode", middle.transform);
            dressCode.AddComponent<TextMesh>();
            dressCode.AddComponent<MapDressCodeView>();

            GameObject fountain = Make("Fountain", middle.transform);
            fountain.AddComponent<Image>();
            var frames = fountain.AddComponent<GameMapSpriteChangeView>();
            frames.mPrefix = "Map/fountain_";
            frames.initIndex = 1;
            frames.maxIndex = 4;
            frames.framesPerSecond = 8;
            Make("HauteSign", middle.transform).AddComponent<MapHauteUVAnimation>();
            Make("SpaWater", middle.transform).AddComponent<MapSpaUVAnimation>();
            var showSign = Make("ShowSign", middle.transform).AddComponent<UIAutoFlashByScale>();
            // The flashing sign scales its own transform.
            showSign.animTrans = showSign.transform;

            // The top bar.
            GameObject topBar = Make("TopBar", canvas.transform);
            // The star bar is also the button for the star-shortage status. Its fill, text, icon
            // and hidden "enough" marker are children of it.
            GameObject starBar = StatusButton("StarBar", topBar.transform, MyStatusType.StarNotEnough);
            Image starFill = Make("StarFill", starBar.transform).AddComponent<Image>();
            Text starText = Make("StarText", starBar.transform).AddComponent<Text>();
            GameObject starIcon = Make("StarIcon", starBar.transform);
            GameObject starEnough = Make("StarEnough", starBar.transform);
            // It starts inactive and goes to the manager as starEnoughPar.
            starEnough.SetActive(false);
            StatusButton("RankButton", topBar.transform, MyStatusType.Rank);
            GameObject videoButton = StatusButton("VideoButton", topBar.transform, MyStatusType.Video);
            GameObject phone = Make("Phone", topBar.transform);
            phone.AddComponent<Image>();
            GameObject portrait = Make("Portrait", topBar.transform);
            portrait.AddComponent<Image>();
            // Resources.Load returns null for a missing sprite, so a renamed head image leaves
            // that role's sprite empty.
            portrait.AddComponent<GameMapCharacterChooseView>().roleDatas = new[]
            {
                new RoleHeadData { roleType = GameCharacterTypes.Bella, sprite = Resources.Load<Sprite>("Map/head_bella") },
                new RoleHeadData { roleType = GameCharacterTypes.Ada, sprite = Resources.Load<Sprite>("Map/head_ada") }
            };

            // Copied by the map: the star that flies to the bar, the screenshot that flies to the
            // videos button.
            GameObject templates = Make("Templates", null);
            // The inactive Templates root keeps the flying star and the screenshot out of view.
            // They reach the scene only through the references given to the star view and the
            // manager.
            templates.SetActive(false);
            GameObject flyingStar = Make("FlyingStar", templates.transform);
            flyingStar.AddComponent<Image>();
            // The flying star heads for the star icon, the same target as the star view's
            // targetPos.
            flyingStar.AddComponent<GameMapStarMove>().targetPos = starIcon.transform;
            GameObject shot = Make("Screenshot", templates.transform);
            shot.AddComponent<RawImage>();

            var starView = Make("MapStarView", topBar.transform).AddComponent<GameMapStarView>();
            // The star view and the manager share the same fill Image and Text.
            starView.starProcessImage = starFill;
            starView.starText = starText;
            starView.mapStar = flyingStar;
            starView.createPos = Make("StarStart", topBar.transform).transform;
            starView.targetPos = starIcon.transform;

            var manager = Make("MapSceneManager", null).AddComponent<GameImageMapSceneManager>();
            manager.uiCamera = uiCamera.GetComponent<Camera>();
            // The gesture transform and moveParent are both MapMove, so a drag moves MapMove
            // together with MapMiddle and everything under it.
            manager.mFingerGestureTrans = map.transform;
            manager.moveParent = map;
            manager.UIMapMiddleTrans = middle.transform;
            manager.topLeft = topLeft;
            manager.imageTopLeft = imageTopLeft;
            manager.buttonParent = buildings.transform;
            manager.createPos = middle.transform;
            manager.mapStar = mapStars;
            manager.phone = phone;
            manager.starProcessImage = starFill;
            manager.starText = starText;
            // The Animation component is added to the star icon here, and only the manager keeps
            // it.
            manager.starAnima = starIcon.AddComponent<Animation>();
            manager.starEnoughPar = starEnough;
            manager.playerIcon = Make("PlayerIcon", topBar.transform).AddComponent<Image>();
            // The player icon gets the same status component as StatusButton's buttons, here set
            // to Profile, but it is made under the top bar by hand.
            manager.playerIcon.gameObject.AddComponent<GameLoadMyStatusView>().myStatusType = MyStatusType.Profile;
            manager.fansText = Make("FansText", topBar.transform).AddComponent<Text>();
            manager.rankText = Make("RankText", topBar.transform).AddComponent<Text>();
            manager.videoImage = shot;
            manager.videoPos = Make("ScreenshotStart", canvas.transform).transform;
            // The screenshot flies from ScreenshotStart on the canvas to the videos button in the
            // top bar.
            manager.videoTarget = videoButton.transform;
        }

        /// <summary>
        /// The helper returns the object so that callers can add children to it, as the star bar
        /// does, or use its transform, as the videos button does.
        /// </summary>
        static GameObject StatusButton(string name, Transform parent, MyStatusType type)
        {
            GameObject button = Make(name, parent);
            button.AddComponent<Image>();
            button.AddComponent<GameLoadMyStatusView>().myStatusType = type;
            return button;
        }
    }
}
