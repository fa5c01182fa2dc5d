/*
 * Two signal listeners drive the view: InitBgImage picks between the image strip and the camera
 * picture, and MoveBgImage drags or steps the strip. They share the centre index stored in
 * gameData.PhotoStudioCenterImageIndex, which ShowImages keeps within the list's range.
 * OnUnRegister removes both listeners and also stops any running camera.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// The photo studio's background: three of its background images side by side on a strip
    /// (the one before the middle one, the middle one, the one after; the list wraps around), or
    /// the picture of the device's back or front camera. A drag moves the strip; a drag or swipe
    /// that ends a quarter of the screen away brings the next (leftward) or previous image to the
    /// middle. Each image shown is answered on ResultAssetIconSignal once loaded: a catalogue image
    /// from Resources, an album picture from its file.
    /// </summary>
    public class PhotoStudioBgImageView : GameView
    {
        public RectTransform imageStrip;
        public RawImage[] bgImages;
        public RawImage cameraImage;

        [Inject]
        public GameData gameData { get; set; }

        [Inject]
        public PhotoInitBgImageByTypeSignal initBgImageSignal { get; set; }

        [Inject]
        public PhotoStudioBgImageMoveSignal bgImageMoveSignal { get; set; }

        [Inject]
        public ResultAssetIconSignal resultAssetIconSignal { get; set; }

        /// <summary>
        /// Gates MoveBgImage, so drags are ignored while a camera picture is shown.
        /// </summary>
        private PhotoBgType mCurBgType = PhotoBgType.ImageBg;
        /// <summary>
        /// Lets a return to the image background skip reloading unless pForceOrder asks for it. It
        /// stays false while the list is empty, so the next call tries again.
        /// </summary>
        private bool mImagesShown;
        private WebCamTexture mCameraTexture;

        protected override void OnRegister()
        {
            base.OnRegister();
            initBgImageSignal.AddListener(InitBgImage);
            bgImageMoveSignal.AddListener(MoveBgImage);
        }

        protected override void OnUnRegister()
        {
            initBgImageSignal.RemoveListener(InitBgImage);
            bgImageMoveSignal.RemoveListener(MoveBgImage);
            StopCamera();
            base.OnUnRegister();
        }

        private void InitBgImage(PhotoBgType pType, bool pForceOrder)
        {
            mCurBgType = pType;
            bool pIsImageBg = pType == PhotoBgType.ImageBg;
            imageStrip.gameObject.SetActive(pIsImageBg);
            cameraImage.gameObject.SetActive(!pIsImageBg);
            if (pIsImageBg)
            {
                StopCamera();
                if (pForceOrder || !mImagesShown)
                {
                    ShowImages();
                }
                return;
            }
            // StartCamera stops any running camera first, so switching between back and front
            // never leaves two playing.
            StartCamera(pType == PhotoBgType.RealBg_FrontCamera);
        }

        private void MoveBgImage(Vector3 pMove, bool pEnd)
        {
            if (mCurBgType != PhotoBgType.ImageBg)
            {
                return;
            }
            if (!pEnd)
            {
                imageStrip.localPosition += new Vector3(pMove.x, 0f, 0f);
                return;
            }
            // On a screen 1080 wide the threshold is 270: a drag ending at -300 gives step 1 (next
            // image), one ending at +100 gives 0. The strip snaps back to x 0 in every case.
            float pThreshold = Screen.width / 4f;
            int pStep = pMove.x <= -pThreshold ? 1 : (pMove.x >= pThreshold ? -1 : 0);
            imageStrip.localPosition = new Vector3(0f, imageStrip.localPosition.y, imageStrip.localPosition.z);
            if (pStep != 0)
            {
                gameData.PhotoStudioCenterImageIndex += pStep;
                ShowImages();
            }
        }

        private void ShowImages()
        {
            List<TallenorAssetData> pList = gameData.listPhotoImageData;
            if (pList == null || pList.Count == 0)
            {
                return;
            }
            // Writing the wrapped value back keeps the stored index in range. With 5 images, index
            // -1 becomes 4.
            int pCenter = Wrap(gameData.PhotoStudioCenterImageIndex, pList.Count);
            gameData.PhotoStudioCenterImageIndex = pCenter;
            for (int i = 0; i < bgImages.Length; i++)
            {
                // Slot i shows centre - 1 + i: with 5 images and centre 0 the slots show 4, 0, 1.
                // With a single image every slot shows it.
                TallenorAssetData pData = pList[Wrap(pCenter - 1 + i, pList.Count)];
                bgImages[i].texture = LoadImage(pData);
                resultAssetIconSignal.Dispatch(pData);
            }
            mImagesShown = true;
        }

        /// <summary>
        /// Returns null when the item has no first icon path, leaving that slot without a texture.
        /// </summary>
        private static Texture LoadImage(TallenorAssetData pData)
        {
            if (pData.targetIconPaths == null || pData.targetIconPaths.Length == 0 || string.IsNullOrEmpty(pData.targetIconPaths[0]))
            {
                return null;
            }
            if (pData.targetCategoryType == AssetCategoryType.Photo_AlbumImage)
            {
                using (WWW pFile = new WWW("file://" + pData.targetIconPaths[0]))
                {
                    return pFile.texture;
                }
            }
            return Resources.Load<Texture2D>(pData.targetIconPaths[0]);
        }

        private void StartCamera(bool pFrontCamera)
        {
            StopCamera();
            // Takes the first device whose facing matches. If none matches, mCameraTexture stays
            // null and cameraImage keeps whatever texture it had.
            foreach (WebCamDevice pDevice in WebCamTexture.devices)
            {
                if (pDevice.isFrontFacing == pFrontCamera)
                {
                    mCameraTexture = new WebCamTexture(pDevice.name);
                    break;
                }
            }
            if (mCameraTexture == null)
            {
                return;
            }
            cameraImage.texture = mCameraTexture;
            mCameraTexture.Play();
        }

        private void StopCamera()
        {
            // Stops the playing texture before dropping it, so a later StartCamera begins from
            // nothing.
            if (mCameraTexture != null)
            {
                mCameraTexture.Stop();
                mCameraTexture = null;
            }
        }

        private static int Wrap(int pIndex, int pCount)
        {
            // C# % keeps the sign of a negative index, so pCount is added before the second %: -1
            // % 5 is -1, +5 is 4, and 4 % 5 is 4. pCount must not be zero; ShowImages returns
            // before calling it on an empty list.
            return ((pIndex % pCount) + pCount) % pCount;
        }
    }
}
