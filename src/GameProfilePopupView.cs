/*
 * Shows the player profile popup: avatar, name, rank, fans and three skill levels read from
 * GameData and GameRecordStateModel. OnRegister hides the reparented UI and the platform-specific
 * leaderboard buttons and subscribes to button and name-change signals. Start moves the reparented
 * UI under scaleParent, fills the data and pops the view in with a scale tween. Named button
 * clicks drive leaderboard, achievements, name editing and closing. The name entered in the edit
 * dialog arrives through the name-change signal and is committed by the "HomeEditNameOk" button.
 */
using UnityEngine;
using TabTale;
using UnityEngine.UI;
using TabTale.Zenmenia;
using System.IO;

public class GameProfilePopupView : GameView {
    public GameObject[] reparentUIs;
    public GameObject scaleParent;

    public GameObject[] gameCenterButtons;

    [Inject]
    public GameMainController mainController
    {
        get;
        set;
    }

    [Inject]
    public GamePluginManager pluginManager
    {
        get;
        set;
    }

    [Inject]
    public GameData gameData
    {
        get;
        set;
    }

    [Inject]
    public GameRecordStateModel recordStateModel
    {
        get;
        set;
    }

    [Inject]
    public GameCommonNameButtonSignal nameButtonSignal
    {
        get;
        set;
    }

    [Inject]
    public IModalityManager modalityManager
    {
        get;
        set;
    }

    [Inject]
    public GameLoadLevelSignal loadLevelSignal
    {
        get;
        set;
    }
    
    public UnityEngine.UI.Image avatarImage;
    public UnityEngine.UI.Text characterNameText;
    public UnityEngine.UI.Text rankText;
    public UnityEngine.UI.Image rankImage;
    public Sprite[] allRankSprites;
    public UnityEngine.UI.Text fansText;
    public UnityEngine.UI.Image styleFillUI;
    public UnityEngine.UI.Text styleLevelText;
    public UnityEngine.UI.Image FitnessFillUI;
    public UnityEngine.UI.Text fitnessLevelText;
    public UnityEngine.UI.Image danceFillUI;
    public UnityEngine.UI.Text danceLevelText;
    
    protected override void OnRegister()
    {
        base.OnRegister();

        gameData.characterNameChangeSingal.AddListener(ProcessCharacterNameChangeEvent);
        nameButtonSignal.AddListener(ProcessNameButtonClick);

        if (scaleParent == null)
        {
            // Without an assigned scaleParent, the popup's own object is the one that gets
            // animated.
            scaleParent = gameObject;
        }

        for (int i = 0; i < reparentUIs.Length; i++)
        {
            // Hidden at zero scale until AppearView restores them after reparenting.
            reparentUIs[i].transform.localScale = Vector3.zero;
        }

        if (!mainController.IsAgeGateAllowed)
        {
            // When the age gate does not allow it, every game-center button is hidden. The
            // platform rule below then hides some again.
            for (int i = 0; i < gameCenterButtons.Length; i++)
            {
                gameCenterButtons[i].transform.localScale = Vector3.zero;
            }
        }
        if (Application.platform != RuntimePlatform.Android)
        {
            // Non-Android hides indices 1 and 2 and keeps 0; Android hides 0. The array therefore
            // needs at least three entries off Android and at least one on it.
            gameCenterButtons[1].transform.localScale = Vector3.zero;
            gameCenterButtons[2].transform.localScale = Vector3.zero;
        }
        else
        {
            gameCenterButtons[0].transform.localScale = Vector3.zero;
        }

        pluginManager.ShowSceneStartDurationFlurry("Profile");
        pluginManager.SceneEntryRecord("Profile", false);
        pluginManager.StartSceneEntryFlurry(EnteySceneClickType.From_Other,false,"Profile");
     }

    protected override void OnUnRegister()
    {
        pluginManager.ShowSceneEndDurationFlurry("Profile");
        nameButtonSignal.RemoveListener(ProcessNameButtonClick);
        gameData.characterNameChangeSingal.RemoveListener(ProcessCharacterNameChangeEvent);
        base.OnUnRegister();
    }

    // Use this for initialization
    void Start()
    {
        for (int i = 0; i < reparentUIs.Length; i++)
        {
            // Reparenting under scaleParent makes these elements scale together with the popup in
            // AppearView and DisappearView.
            reparentUIs[i].transform.SetParent(scaleParent.transform);
        }

        InitUIDatas();

        AppearView();
    }

    private void AppearView()
    {
        for (int i = 0; i < reparentUIs.Length; i++)
        {
            reparentUIs[i].transform.localScale = Vector3.one;
        }
        // The parent starts at zero and grows to full size over 0.4 s. Ignoring time scale keeps
        // the animation running while the game is paused.
        scaleParent.transform.localScale = Vector3.zero;

        LeanTween.scale(scaleParent, Vector3.one, 0.4f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutBack);
    }

    public void DisappearView()
    {
        // Shrinks the popup, then closes the modal view only after the tween completes.
        LeanTween.scale(scaleParent, Vector3.zero, 0.4f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeInBack).setOnComplete(GetComponent<AppModalView>().Close);
    }

    private void ProcessNameButtonClick(string pName)
    {
        switch (pName)
        {
            case "ProfileGameCenter":
                string flurryName = Application.platform != RuntimePlatform.Android ? "Game_Center" : "Profile_GP_ShowLeaderboard";
                pluginManager.LogEvent(flurryName);


                mainController.ShowLeaderboard();
                break;
            case "ProfileAchievements":
                pluginManager.LogEvent("Profile_GP_ShowAchievements");

                mainController.ShowAchievements();
                break;
            case "ProfileClose":
                DisappearView();
                break;
            case "ProfileEditName":
                modalityManager.Add(new AppModalHandle("UIPrefabs/HomeEditNameUIPrefab", IModalMaskType.Masked));
                break;
            case "HomeEditNameOk":
                // Uses the name stored by ProcessCharacterNameChangeEvent. If no name has arrived
                // or it is empty, the OK click changes nothing.
                if (!string.IsNullOrEmpty(curCharacterNameString))
                {
                    gameData.curCharacterName = curCharacterNameString;
                    // The name is persisted and shown, then the rank UI is told to refresh.
                    recordStateModel.SetData(gameData.characterNameKey, gameData.curCharacterName);
                    characterNameText.text = gameData.curCharacterName;

                    gameData.refreshRankUISignal.Dispatch();
                }
                break;
            case "ProfileAvatarButton":
                // Closes this popup and loads the home scene, where the avatar is changed.
                this.DisappearView();       //update avatar in home view
                loadLevelSignal.Dispatch(GameSceneID.Home);
                break;
            default:
                break;
        }
    }

    private void InitUIDatas()
    {
        string savePath = pluginManager.GetTexturePersistentDataPath(pluginManager.characterAvatarImagePath);

        // The avatar texture is loaded asynchronously from the persistent-data path and applied in
        // ProcessAvatarImageDownload.
        StartCoroutine(pluginManager.ProcessDownloadImage(savePath, ProcessAvatarImageDownload));

        characterNameText.text = gameData.curCharacterName;

        // A negative rank is treated as 99. The index uses integer division and is clamped to 0 to
        // 4: rank 0 gives 4, rank 45 gives 2, rank 99 gives 0, and rank 150 gives -3, clamped to
        // 0. The same index picks both the sprite and the name.
        int tRankValue = recordStateModel.rankValue < 0 ? 99 : recordStateModel.rankValue;
        int tRankIndex = Mathf.Clamp(4 - tRankValue / 20, 0, 4);
        rankImage.sprite = allRankSprites[tRankIndex];
        rankImage.SetNativeSize();
        rankText.text = gameData.GetRankName[tRankIndex];
        fansText.text = recordStateModel.fansValue.ToString() ;
        styleFillUI.fillAmount = recordStateModel.styleProgress;
        styleLevelText.text = "LV." + recordStateModel.styleLevel;
        FitnessFillUI.fillAmount = recordStateModel.fitnessProgress;
        fitnessLevelText.text = "LV."+recordStateModel.fitnessLevel;
        danceFillUI.fillAmount = recordStateModel.danceProgress;
        danceLevelText.text = "LV." + recordStateModel.danceLevel;
    }

    private void ProcessAvatarImageDownload(Texture2D pTex)
    {
        // The download can finish after the image reference is gone. In that case the texture is
        // not applied.
        if (avatarImage == null)
        {
            return;
        }
        // Builds a sprite from the whole texture with a centered pivot, then forces the image to a
        // 150 by 150 size.
        avatarImage.sprite = Sprite.Create(pTex, new Rect(0, 0, pTex.width, pTex.height), Vector3.one * 0.5f);
        avatarImage.SetNativeSize();
        avatarImage.GetComponent<RectTransform>().SetSize(Vector3.one * 150.0f);
    }

    string curCharacterNameString = string.Empty;

    private void ProcessCharacterNameChangeEvent(string pName)
    {
        // Only records the pending name. It is applied to GameData when "HomeEditNameOk" is
        // handled.
        curCharacterNameString = pName;
        recordStateModel.SetData(gameData.characterNameKey, gameData.curCharacterName);
    }
}
