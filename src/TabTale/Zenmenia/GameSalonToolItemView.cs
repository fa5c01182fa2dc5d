using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// A salon tool that works by rubbing (shampoo, shower, drier, comb): dragged over the hair's
    /// collider it fills its progress bar; once it has worked half a second the step is done
    /// (PayItemAnimationSignal with true, so the salon goes on after the character's reaction;
    /// with false from the last step's tool, after which there is no step to go on to).
    /// The tool goes back home at the end of each stroke.
    /// </summary>
    public class GameSalonToolItemView : GameView, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public GameObject mCollider;
        public GameObject progressBarImg;
        public bool isLastStep;
        private const float WorkTime = 0.5f;
        private const float TargetScale = 1.2f;

        [Inject]
        public PayItemAnimationSignal mPayItemAnimationSignal { get; set; }

        [Inject]
        public PlayIdleAniSignal mPlayIdleAniSignal { get; set; }

        [Inject]
        public GameData gameData { get; set; }

        private Camera UICamera;
        private Vector3 initPosition;
        private float m_WorkedTime;

        protected override void OnRegister()
        {
            base.OnRegister();
            initPosition = transform.localPosition;
            UICamera = GameObject.Find("Camera_UI").GetComponent<Camera>();
            progressBarImg.SetActive(false);
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            gameData.hideFeedTipHandSignal.Dispatch(1);
            mPlayIdleAniSignal.Dispatch(false);
            transform.localScale = Vector3.one * TargetScale;
        }

        public void OnDrag(PointerEventData eventData)
        {
            transform.position = UICamera.ScreenToWorldPoint(eventData.position);
            Vector3 pUp = new Vector3(transform.position.x, transform.position.y, -50);
            Vector3 pDown = new Vector3(transform.position.x, transform.position.y, 50);
            RaycastHit pHit;
            if (!Physics.Linecast(pUp, pDown, out pHit) || pHit.transform.gameObject != mCollider)
            {
                return;
            }
            m_WorkedTime += Time.deltaTime;
            progressBarImg.SetActive(true);
            progressBarImg.GetComponent<Image>().fillAmount = Mathf.Clamp01(m_WorkedTime / WorkTime);
            if (m_WorkedTime >= WorkTime)
            {
                m_WorkedTime = 0f;
                progressBarImg.SetActive(false);
                mPayItemAnimationSignal.Dispatch(!isLastStep);
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            transform.localScale = Vector3.one;
            transform.localPosition = initPosition;
        }
    }
}
