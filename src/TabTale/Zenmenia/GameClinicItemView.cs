using UnityEngine;
using UnityEngine.EventSystems;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// One of the clinic's tools on the tray. A tap tool (useByTap) is used by a tap; the others are
    /// dragged to the patient (let go over patientArea) and go back to the tray. While held, the
    /// patient stands still and looks at the tool; the spray, once over her, makes her react. A use
    /// asks the scene for the tool's treatment (ClinicPlayAniSignal) and marks the tool done; no
    /// tool takes a touch while a treatment plays (IsClinicCanDragSignal), nor once it is used.
    /// </summary>
    public class GameClinicItemView : GameView, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public GameClinicItemId itemId;
        public bool useByTap;
        public RectTransform patientArea;
        public GameObject doneMark;

        private Vector3 mStartPos;
        private bool mDragging;
        private bool mSprayed;

        [Inject]
        public ClinicPlayAniSignal clinicPlayAniSignal { get; set; }
        [Inject]
        public IsClinicCanDragSignal canDragSignal { get; set; }
        [Inject]
        public PlayStandLoopSignal playStandLoopSignal { get; set; }
        [Inject]
        public StopPlayStandLoopSignal stopPlayStandLoopSignal { get; set; }
        [Inject]
        public PlaySparyAnimSingal playSprayAnimSignal { get; set; }
        [Inject]
        public GameData gameData { get; set; }

        protected override void OnRegister()
        {
            base.OnRegister();
            canDragSignal.AddListener(OnCanDrag);
            doneMark.SetActive(gameData.listClinicUsedItems.Contains(itemId));
        }

        protected override void OnUnRegister()
        {
            canDragSignal.RemoveListener(OnCanDrag);
            base.OnUnRegister();
        }

        private void OnCanDrag(bool pCanDrag)
        {
            CanvasGroup pGroup = GetComponent<CanvasGroup>();
            if (pGroup != null)
            {
                pGroup.blocksRaycasts = pCanDrag && !gameData.listClinicUsedItems.Contains(itemId);
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (useByTap)
            {
                Use();
            }
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (useByTap)
            {
                return;
            }
            mDragging = true;
            mSprayed = false;
            mStartPos = transform.localPosition;
            playStandLoopSignal.Dispatch();
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (!mDragging)
            {
                return;
            }
            transform.position += (Vector3)eventData.delta;
            if (itemId == GameClinicItemId.Spray && !mSprayed && IsOverPatient(eventData.position))
            {
                mSprayed = true;
                playSprayAnimSignal.Dispatch();
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (!mDragging)
            {
                return;
            }
            mDragging = false;
            transform.localPosition = mStartPos;
            stopPlayStandLoopSignal.Dispatch();
            if (IsOverPatient(eventData.position))
            {
                Use();
            }
        }

        private bool IsOverPatient(Vector2 pScreenPos)
        {
            Vector3 pCentre = patientArea.position;
            Vector2 pHalf = patientArea.sizeDelta / 2f;
            return Mathf.Abs(pScreenPos.x - pCentre.x) <= pHalf.x && Mathf.Abs(pScreenPos.y - pCentre.y) <= pHalf.y;
        }

        private void Use()
        {
            if (!gameData.listClinicUsedItems.Contains(itemId))
            {
                gameData.listClinicUsedItems.Add(itemId);
            }
            doneMark.SetActive(true);
            clinicPlayAniSignal.Dispatch(itemId);
        }
    }
}
