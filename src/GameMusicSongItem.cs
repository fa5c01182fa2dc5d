/*
 * Shows one song cell in the popup: title, artist and artwork from its song data, plus a
 * play/pause icon. A click on an unselected cell either starts playback through MusicManager for
 * subscribers or opens the music app for others. A click on a selected cell toggles pause and
 * play. Selection itself is set by the parent popup once playback is prepared.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.IO;
using TabTale;


public class GameMusicSongItem : GameView, IPointerClickHandler {
  private GameMusicSongData m_SongData = null;

  [SerializeField]
  private Text m_SongTitle = null;

  [SerializeField]
  private Text m_SongArtist = null;

  [SerializeField]
  private RawImage m_SongArtwork = null;

  [SerializeField]
  private GameObject m_SelectGo = null;

  [Inject]
  public MusicManager musicManager {
    get;
    set;
  }

  public GameMusicSongData SongData {
    get { return m_SongData; }
    // Assigning non-null data fills the labels and loads the artwork. Assigning null only clears
    // the field and leaves the old display.
    set {
      m_SongData = value;

      if (m_SongData != null) {
        InitBySongData();
      }
    }
  }

  private WWW m_ArtworkWWW = null;


  private void InitBySongData() {
    m_SongTitle.text = SongData.trackName;
    m_SongArtist.text = SongData.artist;
    StartCoroutine(LoadArtwork());
  }

  private IEnumerator LoadArtwork() {
    // Directory and extension are stripped, so "art/cover.jpg" loads the Resources texture
    // "Show/songs/cover". If it is not found, the current texture stays.
    string artworkPath = Path.GetFileNameWithoutExtension(m_SongData.artwork);

    var artworkTexture = Resources.Load<Texture2D>("Show/songs/" + artworkPath);
    if (artworkTexture != null) {
      m_SongArtwork.texture = artworkTexture;
    }

    yield return null;
  }

  public GameMusicPopupView ParentPopupView {
    get;
    set;
  }

  public bool IsSelected {
    get { return m_SelectGo.activeSelf; }
    // Selecting also sets IsPlaying, so a selected item shows the pause sprite and a deselected
    // one the play sprite.
    set {
      m_SelectGo.SetActive(value);
      IsPlaying = value;
    }
  }

  private bool m_IsPlaying = false;

  [SerializeField]
  private Image m_PlayStatusImage = null;
  [SerializeField]
  private Sprite m_PlayStatusSprite = null;
  [SerializeField]
  private Sprite m_PauseStatusSprite = null;

  public bool IsPlaying {
    get { return m_IsPlaying; }
    set {
      m_IsPlaying = value;

      // The icon shows the action a click would take: pause while playing, play while stopped.
      m_PlayStatusImage.sprite = m_IsPlaying ? m_PauseStatusSprite : m_PlayStatusSprite;
    }
  }

  void IPointerClickHandler.OnPointerClick(PointerEventData eventData) {
    if (!IsSelected) {
      PreparePlay();
    }
    else if (IsPlaying) {
      IsPlaying = false;
      musicManager.MusicPause();
    }
    else {
      IsPlaying = true;
      musicManager.MusicPlay();
    }
  }


  [Inject]
  public TabTale.Zenmenia.GameData gameData {
    get;
    set;
  }

  [Inject]
  public TabTale.Zenmenia.GamePluginManager pluginManager {
    get;
    set;
  }

  private void PreparePlay() {
    var songInfo = SongData.ToSongInfo(GameMusicData.Instance.CountryCode);
    // A song with no info for the current country code ignores the click.
    if (songInfo == null) {
      return;
    }

    bool subscribing = GameMusicData.Instance.ContainAuthorizationStatusFlag(GameMusicStatusFlags.AppleMusicSubscription);
    if (subscribing) {
      // Registers this item with the popup first. It becomes selected only when the
      // prepared-to-play signal later reports success.
      ParentPopupView.PrepareSongItem(this);

      GameMusicControl.Instance.FlurryLogMusicEvent_Scene("UM_Clicked_Song_Subscriber","2g");

      musicManager.MusicSetLoop(true);
      musicManager.MusicPlayBySongInfo(songInfo);
      
      gameData.havePickedSong = true;
      gameData.pickedSongInfo = songInfo;
      gameData.curDanceItemSelectSignal.Dispatch(DanceStep.DesignStage, "opera_stage_music_unSelect");
    }
    else {
      GameMusicControl.Instance.FlurryLogMusicEvent_Scene("UM_Clicked_Song_NonSubscriber","2h");
      // Open apple music
      Application.OpenURL("music://");
    }
  }
}
