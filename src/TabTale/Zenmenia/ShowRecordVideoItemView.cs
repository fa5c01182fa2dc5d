using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// A saved video in the videos popup's list (Show/ShowRecordVideoItemPrefab): it takes the
    /// video that the popup hands out right after making it, shows its preview (the picture that
    /// the show saved in the save folder) and whether the video is new, and a tap replays the video
    /// (by its show name).
    /// </summary>
    public class ShowRecordVideoItemView : GameView, IPointerClickHandler
    {
        [Inject]
        public GameData gameData { get; set; }

        [Inject]
        public GamePluginManager pluginManager { get; set; }

        public GameObject newFlag;
        public RawImage previewImage;

        private string showName;

        protected override void OnRegister()
        {
            base.OnRegister();
            gameData.initRecordVideoItemSignal.AddOnce(InitVideoItem);
        }

        protected override void OnUnRegister()
        {
            gameData.initRecordVideoItemSignal.RemoveListener(InitVideoItem);
            base.OnUnRegister();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (showName == null)
            {
                return;
            }
            newFlag.SetActive(false);
            gameData.playRecordVideoSignal.Dispatch(showName, false);
        }

        private void InitVideoItem(RecordVideoData pVideoData)
        {
            showName = pVideoData.showName;
            newFlag.SetActive(pVideoData.isNew);
            if (!string.IsNullOrEmpty(pVideoData.preViewTexturePath))
            {
                StartCoroutine(pluginManager.ProcessDownloadImage(pluginManager.GetTexturePersistentDataPath(pVideoData.preViewTexturePath), pTexture => previewImage.texture = pTexture));
            }
        }
    }
}
