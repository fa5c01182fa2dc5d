using UnityEngine;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// The clinic's tool tray: it slides up or down to the other group of tools
    /// (ClinicItemUpDownStateSignal).
    /// </summary>
    public class GameClinicTrayView : GameView
    {
        public float upY;
        public float downY;

        [Inject]
        public ClinicItemUpDownStateSignal itemUpDownStateSignal { get; set; }

        protected override void OnRegister()
        {
            base.OnRegister();
            itemUpDownStateSignal.AddListener(Move);
        }

        protected override void OnUnRegister()
        {
            itemUpDownStateSignal.RemoveListener(Move);
            base.OnUnRegister();
        }

        private void Move(MoveType pMoveType)
        {
            LeanTween.moveLocalY(gameObject, pMoveType == MoveType.Up ? upY : downY, 0.3f);
        }
    }
}
