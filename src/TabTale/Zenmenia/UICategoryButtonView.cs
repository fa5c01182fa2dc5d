using UnityEngine;
using UnityEngine.EventSystems;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// A big category's button. It takes the first category offered after it registers
    /// (InitUICategoryButtonSignal: a scene offers each category right after making its button,
    /// or in the order of the buttons it holds); a tap chooses the category
    /// (UICategoryButtonSelectSignal), and only the chosen category's button shows its mark.
    /// </summary>
    public class UICategoryButtonView : GameView, IPointerClickHandler
    {
        [Inject]
        public InitUICategoryButtonSignal initCategoryButtonSignal { get; set; }

        [Inject]
        public UICategoryButtonSelectSignal categoryButtonSelectSignal { get; set; }

        [Inject]
        public SoundManager soundManager { get; set; }

        public GameObject selectedMark;

        private TallenorUICategoryData mCategoryData;

        protected override void OnRegister()
        {
            base.OnRegister();
            initCategoryButtonSignal.AddListener(Init);
            categoryButtonSelectSignal.AddListener(OnCategorySelected);
            selectedMark.SetActive(false);
        }

        protected override void OnUnRegister()
        {
            initCategoryButtonSignal.RemoveListener(Init);
            categoryButtonSelectSignal.RemoveListener(OnCategorySelected);
            base.OnUnRegister();
        }

        private void Init(TallenorUICategoryData pCategoryData)
        {
            mCategoryData = pCategoryData;
            initCategoryButtonSignal.RemoveListener(Init);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // A button without its category, or the chosen one, does nothing.
            if (mCategoryData == null || selectedMark.activeSelf)
            {
                return;
            }
            soundManager.PlaySound(CustomSoundMapping.Map.CategoryButtonClick, SoundLayer.Main, false);
            categoryButtonSelectSignal.Dispatch(mCategoryData);
        }

        private void OnCategorySelected(TallenorUICategoryData pCategoryData)
        {
            selectedMark.SetActive(mCategoryData != null && pCategoryData == mCategoryData);
        }
    }
}
