using UnityEngine;
using UnityEngine.EventSystems;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// A face-design item button. It takes the first item offered after it registers
    /// (InitUICategoryItemButtonSignal: a scene offers each item right after making its button).
    /// A press tells the scene that the design was touched (curDanceButtonUIPressSignal); a tap
    /// chooses the option (curDesignFaceItemSelectSignal with the item's step, id and index).
    /// The button of the option chosen for its step shows its mark.
    /// </summary>
    public class DesignFaceItemView : GameView, IPointerDownHandler, IPointerClickHandler
    {
        [Inject]
        public InitUICategoryItemButtonSignal initCategoryItemSignal { get; set; }

        [Inject]
        public GameData gameData { get; set; }

        [Inject]
        public SoundManager soundManager { get; set; }

        public GameObject selectedMark;

        private TallenorAssetData mItemData;

        protected override void OnRegister()
        {
            base.OnRegister();
            initCategoryItemSignal.AddListener(Init);
            gameData.curDesignFaceItemSelectSignal.AddListener(OnItemSelected);
            selectedMark.SetActive(false);
        }

        protected override void OnUnRegister()
        {
            initCategoryItemSignal.RemoveListener(Init);
            gameData.curDesignFaceItemSelectSignal.RemoveListener(OnItemSelected);
            base.OnUnRegister();
        }

        private void Init(TallenorAssetData pItemData)
        {
            mItemData = pItemData;
            initCategoryItemSignal.RemoveListener(Init);
            int pChosen;
            selectedMark.SetActive(gameData.DesignFaceDataDic.TryGetValue(mItemData.AssetsHolder.designFaceStep, out pChosen) && pChosen == mItemData.targetIndex);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            gameData.curDanceButtonUIPressSignal.Dispatch(gameObject.name);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (mItemData == null)
            {
                return;
            }
            soundManager.PlaySound(CustomSoundMapping.Map.CategoryItemButtonClick, SoundLayer.Main, false);
            gameData.curDesignFaceItemSelectSignal.Dispatch(mItemData.AssetsHolder.designFaceStep, mItemData.targetAssetId, mItemData.targetIndex);
        }

        private void OnItemSelected(DesignFaceStep pStep, string pItemName, int pIndex)
        {
            if (mItemData != null && pStep == mItemData.AssetsHolder.designFaceStep)
            {
                selectedMark.SetActive(pItemName == mItemData.targetAssetId);
            }
        }
    }
}
