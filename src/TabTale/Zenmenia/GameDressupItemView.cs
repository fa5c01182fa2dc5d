using UnityEngine;
using UnityEngine.EventSystems;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// A clothing item button of the dress scene. It takes the first item offered after it
    /// registers (InitUICategoryItemButtonSignal: the scene offers each item right after making its
    /// button). A tap puts the item on the player's character in place of what she wears in its
    /// category, or takes it off when she wears it; a new item makes her show it off
    /// (DressAniPlaySignal with its category). The first time an item is put on during a visit it
    /// gives coins, more when it is the first of its category. A locked item opens the mini store
    /// until all items are bought. The buttons of the items worn show their mark.
    /// </summary>
    public class GameDressupItemView : GameView, IPointerDownHandler, IPointerClickHandler
    {
        private const int NewCategoryCoins = 4;
        private const int NewCategoryValue = 20;
        private const int NewItemCoins = 2;
        private const int NewItemValue = 10;

        [Inject]
        public InitUICategoryItemButtonSignal initCategoryItemSignal { get; set; }

        [Inject]
        public UICategoryItemButtonSelectSignal itemSelectSignal { get; set; }

        [Inject]
        public RequestRefreshButtonRvSignal refreshLockSignal { get; set; }

        [Inject]
        public GamePlayerDressController dressController { get; set; }

        [Inject]
        public GenerateStarSingal generateStarSignal { get; set; }

        [Inject]
        public DressAniPlaySignal dressAniPlaySignal { get; set; }

        [Inject]
        public SoundManager soundManager { get; set; }

        public GameObject selectedMark;
        public GameObject lockedMark;

        private TallenorAssetData mItemData;

        protected override void OnRegister()
        {
            base.OnRegister();
            initCategoryItemSignal.AddListener(Init);
            itemSelectSignal.AddListener(OnItemSelected);
            refreshLockSignal.AddListener(InitLockStatus);
            selectedMark.SetActive(false);
            lockedMark.SetActive(false);
        }

        protected override void OnUnRegister()
        {
            initCategoryItemSignal.RemoveListener(Init);
            itemSelectSignal.RemoveListener(OnItemSelected);
            refreshLockSignal.RemoveListener(InitLockStatus);
            base.OnUnRegister();
        }

        private void Init(TallenorAssetData pItemData)
        {
            mItemData = pItemData;
            initCategoryItemSignal.RemoveListener(Init);
            selectedMark.SetActive(IsWorn);
            InitLockStatus();
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            soundManager.PlaySound(CustomSoundMapping.Map.CategoryItemButtonClick, SoundLayer.Main, false);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (mItemData == null)
            {
                return;
            }
            if (IsLocked)
            {
                GameMainController.Instance.ShowPopup("UIPrefabs/MiniStorePrefab", IModalMaskType.Masked);
                return;
            }
            GameCharacterController pCharacter = dressController.mCharacterController;
            if (IsWorn)
            {
                pCharacter.RemoveClothByClothAssetData(mItemData, true);
                selectedMark.SetActive(false);
                return;
            }
            pCharacter.RequestNewClothByClothAssetData(mItemData, true);
            string pCategory = mItemData.targetCategoryType.ToString();
            if (!dressController.changedDress.Contains(mItemData.targetAssetId))
            {
                dressController.changedDress.Add(mItemData.targetAssetId);
                if (dressController.changedCategory.Contains(pCategory))
                {
                    generateStarSignal.Dispatch(NewItemCoins, NewItemValue);
                }
                else
                {
                    dressController.changedCategory.Add(pCategory);
                    generateStarSignal.Dispatch(NewCategoryCoins, NewCategoryValue);
                }
            }
            dressController.currentCategory = pCategory;
            dressAniPlaySignal.Dispatch(pCategory);
            itemSelectSignal.Dispatch(mItemData);
        }

        private bool IsWorn
        {
            get
            {
                TallenorAssetData pWorn = dressController.mCharacterController.GetDressupStatusRef(mItemData.targetCategoryType);
                return pWorn != null && pWorn.targetAssetId == mItemData.targetAssetId;
            }
        }

        private bool IsLocked
        {
            get { return mItemData.lockDefault && !StoreData.Instance.IsPurchased(GameProductID.AllItems); }
        }

        private void InitLockStatus()
        {
            if (mItemData != null)
            {
                lockedMark.SetActive(IsLocked);
            }
        }

        private void OnItemSelected(TallenorAssetData pItemData)
        {
            if (mItemData != null && pItemData.targetCategoryType == mItemData.targetCategoryType)
            {
                selectedMark.SetActive(pItemData.targetAssetId == mItemData.targetAssetId);
            }
        }
    }
}
