/*
 * Plays a set list of dance clips on a legacy Animation component when A is pressed, one after
 * another, each at 1.1× speed, waiting for each clip to stop before starting the next.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


namespace TabTale.Zenmenia
{
    public class GameTheatreSceneManager : MonoBehaviour
    {
        public Animation charaterAnimation;

        /// <summary>
        /// Suffixes joined to "dance_0" to form the clip names, played in this order.
        /// </summary>
        public string[] sequence = new string[]{"02","07","10","11","12"};

        void Update()
        {
            // GetKeyDown is true only on the press frame, so holding A starts a single playback.
            if (Input.GetKeyDown(KeyCode.A))
            {
                StartCoroutine(playCharaterAnimation());
            }
        }

        private IEnumerator playCharaterAnimation()
        {

            // The number of steps is the component's clip count, and each step reads the matching
            // entry of sequence.
            for (int i = 0; i < charaterAnimation.GetClipCount(); i++)
            {
                charaterAnimation.clip = charaterAnimation.GetClip("dance_0" + sequence[i]);
                charaterAnimation.Play();
                // Speed is set through the clip's state after Play, by the same name.
                charaterAnimation["dance_0" + sequence[i]].speed = 1.1f;
                // Polled once per frame; the next clip starts after the current one stops playing.
                while (charaterAnimation.isPlaying)
                {
                    yield return new WaitForEndOfFrame();
                }
            }
        }
    }
}
