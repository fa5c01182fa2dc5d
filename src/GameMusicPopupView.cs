/*
 * Shows a popup listing songs filtered by country. When the internet or Apple Music flags make the
 * list unavailable, it shows the matching notice, grays out the Apple Music button and builds no
 * list. Otherwise Start fetches a country code through GameMusicData and, on success, creates one
 * GameMusicSongItem per song available in that country. Each item calls back into PrepareSongItem.
 * When the prepared-to-play signal reports success, the popup marks that item selected and
 * animates the close button into an OK button.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TabTale;

public class GameMusicPopupView : GameView {
  [SerializeField]
  private GameObject m_SongItemPrefab = null;

  [SerializeField]
  private GridLayoutGroup m_SongGrid = null;

  private int m_SongCount = 0;

  [SerializeField]
  private TabTale.Zenmenia.TallenorNameButtonView m_AppleMusicButton = null;

  [SerializeField]
  private Sprite m_AppleMusicGraySprite = null;

  [SerializeField]
  private GameObject m_NoInternetGo = null;

  [SerializeField]
  private GameObject m_NoAppleMusicGo = null;

  private bool m_NoInternet = false;
  private bool m_NoAppleMusic = false;

  [Inject]
  public NetworkCheck networkCheck {
    get;
    set;
  }

  [Inject]
  public MusicManager musicManager {
    get;
    set;
  }

  [Inject]
  public TabTale.Zenmenia.GamePluginManager pluginManager {
    get;
    set;
  }

  public bool NoInternet {
    get { return m_NoInternet; }
    set { m_NoInternet = value; }
  }

  public bool NoAppleMusic {
    get { return m_NoAppleMusic; }
    set { m_NoAppleMusic = value; }
  }

  /// <summary>
  /// True only when both flags are clear. The flags are read in Start, so they must be set before
  /// then to take effect.
  /// </summary>
  public bool ListIsAvailable {
    get { return !NoInternet && !NoAppleMusic; }
  }

  protected override void Start() {
    base.Start();
    InitStatus();
    InitCountrySongList();
  }

  private void InitStatus() {
    // Both notices are hidden first, so at most one shows. NoInternet takes priority when both
    // flags are set.
    m_NoInternetGo.SetActive(false);
    m_NoAppleMusicGo.SetActive(false);

    if (!ListIsAvailable) {
      if (NoInternet) {
        m_NoInternetGo.SetActive(true);
      }
      else {
        m_NoAppleMusicGo.SetActive(true);
      }

      DisableAppleMusicButton();
      GameMusicControl.Instance.FlurryLogMusicEvent_Scene("UM_Song_list_offline","2f");
    }
    else {
      GameMusicControl.Instance.FlurryLogMusicEvent_Scene("UM_Song_list_online","2e");
    }
  }

  private void DisableAppleMusicButton() {
    // Disabling the component stops its clicks. The sprite swap gives the gray look.
    m_AppleMusicButton.enabled = false;

    var image = m_AppleMusicButton.GetComponent<Image>();
    image.sprite = m_AppleMusicGraySprite;
  }

  private void InitCountrySongList() {
    if (!ListIsAvailable) {
      return;
    }
    
    // The first callback stores the code only when it is non-empty, so an empty result keeps the
    // previous CountryCode. The song list is built only when the final callback reports success.
    StartCoroutine(GameMusicData.Instance.CheckMusicStatus<string>(
      GameMusicStatusFlags.AppleMusicCountryCode,
      musicManager.MusicGetTheCountryCode, 
      result => { return !string.IsNullOrEmpty(result); }, 
      "US",
      string.Empty,
      code => { 
        if (!string.IsNullOrEmpty(code)) {
          GameMusicData.Instance.CountryCode = code;
        }
      },
      success => {
        if (success) {
          InitSongList();
        }
      })
    );
  }

  private void InitSongList() {
    // The default list is loaded from Resources only when no list exists yet. If the asset is
    // missing, nothing is initialized and the loop below uses whatever SongList holds.
    if (!GameMusicData.Instance.HasSongList) {
      TextAsset textAsset = Resources.Load<TextAsset>(m_DefaultSongDataAssetPath);
      if (textAsset != null) {
        GameMusicData.Instance.InitSongList(textAsset.text);
      }
    }

    string countryCode = GameMusicData.Instance.CountryCode;

    List<GameMusicSongData> songList = GameMusicData.Instance.SongList;
    foreach (var songData in songList) {
      if (songData.isAvaliableInCountry(countryCode)) {
        AddSongItem(songData);
      }
    }
  }

  [SerializeField]
  private string m_DefaultSongDataAssetPath = "Show/songs/apple_music_default_song_list";

  private void AddSongItem(GameMusicSongData songData) {
    RectTransform songGridRect = (RectTransform)m_SongGrid.transform;

    var songObject = GameObject.Instantiate(m_SongItemPrefab);
    var songItem = songObject.GetComponent<GameMusicSongItem>();

    songItem.SongData = songData;
    songItem.ParentPopupView = this;
    // Passing false keeps the prefab's local layout values instead of preserving its world
    // position under the grid.
    songItem.transform.SetParent(songGridRect, false);

    m_SongCount++;

    // The grid height grows with each item as cell height times item count, e.g. 5 songs with
    // 120-unit cells give 600.
    songGridRect.SetHeight(m_SongGrid.cellSize.y * m_SongCount);
  }

  private GameMusicSongItem m_CurrSongItem = null;

  /// <summary>
  /// Only deselects the previous item and remembers the new one. The new item is marked selected
  /// later, in OnSongIsPreparedToPlay, and only if preparation succeeds.
  /// </summary>
  public void PrepareSongItem(GameMusicSongItem songItem) {
    if (m_CurrSongItem != null) {
      m_CurrSongItem.IsSelected = false;
    }

    m_CurrSongItem = songItem;
  }

  private void SelectCurrSongItem() {
    if (m_CurrSongItem != null) {
      m_CurrSongItem.IsSelected = true;
    }
  }

  [Inject]
  public MusicSongIsPreparedToPlaySignal songIsPreparedToPlaySignal {
    get;
    set;
  }

  protected override void AddListeners() {
    base.AddListeners();

    songIsPreparedToPlaySignal.AddListener(OnSongIsPreparedToPlay);
  }

  protected override void RemoveListeners() {
    songIsPreparedToPlaySignal.RemoveListener(OnSongIsPreparedToPlay);

    base.RemoveListeners();
  }

  private void OnSongIsPreparedToPlay(bool success) {
    if (success) {
      SelectCurrSongItem();
      SwitchCloseButtonToOK();
    }
  }

  [SerializeField]
  private GameObject closeButtonGo = null;
  [SerializeField]
  private Sprite closeButtonOkSprite = null;
  [SerializeField]
  private GameObject closeButtonOkEffect = null;

  private bool buttonIsOK = false;

  private void SwitchCloseButtonToOK() {
    // Runs at most once per popup, so repeated successes do not replay the animation or spawn more
    // effects.
    if (buttonIsOK) {
      return;
    }
    buttonIsOK = true;

    // Cancels any running tween on the button so the shrink is not fought by an earlier one.
    LeanTween.cancel(closeButtonGo);
    // Once the 0.3 s shrink ends, the sprite is swapped while the button is invisible. An effect
    // is spawned at its position on the same layer, and the button grows back with an elastic ease
    // over 1 s.
    LeanTween.scale(closeButtonGo, Vector3.zero, 0.3f).onComplete = ()=>{ 
      var closeButtonImage = closeButtonGo.GetComponentInChildren<Image>();
      closeButtonImage.sprite = closeButtonOkSprite;
      
      GameObject effectGo = GameObject.Instantiate(closeButtonOkEffect);
      effectGo.layer = closeButtonGo.layer;
      effectGo.transform.localScale = Vector3.one;
      effectGo.transform.position = closeButtonGo.transform.position;

      LeanTween.scale(
        closeButtonGo, 
        Vector3.one, 
        1.0f
      ).setEase(LeanTweenType.easeOutElastic);
    };
  }
}
