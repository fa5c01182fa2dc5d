using System.Collections;
using UnityEngine;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// A coin that an activity gives: it hops out to its side, then flies to the scene's score star
    /// ("statesIcon") and hands its points to the score bar (GoldMoveFinishSignal). The coin's
    /// prefab root goes with it.
    /// </summary>
    public class GameRestaurantGoldMoveView : GameView
    {
        public bool isLeft;
        public int value;
        private const float HopDistance = 100f;
        private const float FlyTime = 0.5f;

        [Inject]
        public GoldMoveFinishSignal mGoldMoveFinishSignal { get; set; }

        [Inject]
        public SoundManager soundManager { get; set; }

        private bool m_IsFlying;

        protected override void Start()
        {
            base.Start();
            StartCoroutine(HopAndFly());
        }

        private IEnumerator HopAndFly()
        {
            Vector3 pLandPos = transform.position + (isLeft ? Vector3.left : Vector3.right) * HopDistance;
            LeanTween.move(gameObject, pLandPos, 0.5f).setEase(LeanTweenType.easeOutBounce);
            yield return new WaitForSeconds(0.5f);
            soundManager.PlaySound(CustomSoundMapping.Map.GoldDown, SoundLayer.Main);
            yield return new WaitForSeconds(0.5f);
            FlyToTarget();
        }

        /// <summary>Sends the coin to the score star at once (once).</summary>
        public void FlyToTarget()
        {
            if (m_IsFlying)
            {
                return;
            }
            m_IsFlying = true;
            StopAllCoroutines();
            LeanTween.cancel(gameObject);
            GameObject pTarget = GameObject.Find("statesIcon");
            Vector3 pTargetPos = pTarget != null ? pTarget.transform.position : transform.position;
            soundManager.PlaySound(CustomSoundMapping.Map.GoldFly, SoundLayer.Main);
            LeanTween.move(gameObject, pTargetPos, FlyTime).setOnComplete(OnArrive);
        }

        private void OnArrive()
        {
            soundManager.PlaySound(CustomSoundMapping.Map.GoldFlyToTarget, SoundLayer.Main);
            mGoldMoveFinishSignal.Dispatch(value);
            Destroy(transform.parent != null ? transform.parent.gameObject : gameObject);
        }
    }
}
