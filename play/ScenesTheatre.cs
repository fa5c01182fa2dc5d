using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.UI;

namespace Play
{
    public static partial class Scenes
    {
        /// <summary>The theatre, a developer's scene (not one of the game's): the dancer whose
        /// clips the manager plays in sequence while key A is held, and the hit recorder with its
        /// music, its hit-time button template and the buttons' parent (an OnGUI tool: it draws
        /// nothing here; the host clicks its buttons by their text).</summary>
        static void Theatre()
        {
            Make("Main Camera", null).AddComponent<Camera>();

            GameObject dancer = Make("TheatreDancer", null);
            var animation = dancer.AddComponent<Animation>();
            var manager = Make("TheatreManager", null).AddComponent<GameTheatreSceneManager>();
            manager.charaterAnimation = animation;
            foreach (string clip in manager.sequence)
                animation["dance_0" + clip].speed = 1f;

            GameObject canvas = Make("Canvas", null);
            canvas.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f);
            GameObject templates = Make("Templates", null);
            templates.SetActive(false);
            GameObject hitButton = Make("HitButton", templates.transform);
            hitButton.AddComponent<Image>();
            Make("Text", hitButton.transform).AddComponent<Text>();

            GameObject recorder = Make("HitRecorder", null);
            recorder.AddComponent<AudioSource>().clip = Resources.Load<AudioClip>("Sounds/theatre_dance_music_01");
            var tool = recorder.AddComponent<TallenorAudioHitRecordTool>();
            tool.buttonPrefab = hitButton;
            tool.buttonParent = Make("HitButtons", canvas.transform);
        }
    }
}
