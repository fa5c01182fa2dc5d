/*
 * When the view starts, picks a localized end-of-show message from GameData.TotalScore. A score of
 * 7000 or more chooses one of two keys at even odds; a lower score chooses one of three keys, each
 * with a one-in-three chance.
 */
using UnityEngine;
using strange.extensions.mediation.impl;
using strange.extensions.context.api;
using strange.extensions.signal.impl;
using TabTale;
using UnityEngine.UI;


namespace TabTale.Zenmenia
{
    public class TShowDesignerEvaluateView : GameView
    {

        [Inject]
        public GameData gameData { get; set; }

        protected override void Start()
        {
            base.Start();
            int normalScore = gameData.TotalScore;
            string evaluateText = "txt_showend_Congratulations";
            if (normalScore >= 7000)
            {
                if (UnityEngine.Random.Range(0, 2) == 1)
                {
                    evaluateText = "txt_showend_nicework";
                }
                else
                {
                    evaluateText = "txt_showend_Congratulations";
                }
            }
            else {
                evaluateText = "txt_showend_nicetry";
                // Range with int arguments excludes the upper bound, so rand is 0, 1 or 2, and 0
                // keeps the nicetry key.
                int rand = UnityEngine.Random.Range(0, 3);
                if(rand == 1)
                {
                    evaluateText = "txt_showend_notbad";
                }
                else if (rand == 2)
                {
                    evaluateText = "txt_show_do_better";
                }
            }
            // Requires a Text component on this object.
            transform.GetComponent<Text>().text = GameLocalization.Get(evaluateText);
        }
    }
}
