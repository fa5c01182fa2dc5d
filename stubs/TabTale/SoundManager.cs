// Stand-in for the publisher's SDK sound manager: nothing is heard; it keeps, per layer, the
// sounds playing and the mute and pause flags, and logs what it starts.
using System.Collections.Generic;
using UnityEngine;

namespace TabTale
{
    public enum SoundLayer { Main, Music }

    public class SoundManager
    {
        readonly Dictionary<SoundLayer, List<string>> m_Playing = new Dictionary<SoundLayer, List<string>>();
        readonly HashSet<SoundLayer> m_Muted = new HashSet<SoundLayer>();
        readonly HashSet<SoundLayer> m_Paused = new HashSet<SoundLayer>();

        public IList<string> Playing(SoundLayer layer)
        {
            List<string> list;
            if (!m_Playing.TryGetValue(layer, out list)) m_Playing[layer] = list = new List<string>();
            return list;
        }

        public void PlaySound(List<string> sounds) { PlaySound(sounds, SoundLayer.Main, false); }

        public void PlaySound(List<string> sounds, SoundLayer layer) { PlaySound(sounds, layer, false); }

        public void PlaySound(List<string> sounds, SoundLayer layer, bool loop)
        {
            if (sounds == null || sounds.Count == 0) return;
            string name = sounds[Random.Range(0, sounds.Count)];
            if (string.IsNullOrEmpty(name)) return;
            if (layer == SoundLayer.Music) Playing(layer).Clear();
            Playing(layer).Add(name);
            Debug.Log("Sound " + layer + ": " + name + (loop ? " (loop)" : string.Empty));
        }

        public void StopSound(List<string> sounds, SoundLayer layer)
        {
            foreach (string s in sounds) Playing(layer).Remove(s);
        }

        public void StopSoundLayer(SoundLayer layer) { Playing(layer).Clear(); }

        public bool IsLayerMuted(SoundLayer layer) { return m_Muted.Contains(layer); }

        public void MuteAllLayers()
        {
            m_Muted.Add(SoundLayer.Main);
            m_Muted.Add(SoundLayer.Music);
        }

        public void UnMuteAllLayers(bool save) { m_Muted.Clear(); }

        public void PauseSoundLayer(SoundLayer layer) { m_Paused.Add(layer); }

        public void UnPauseSoundLayer(SoundLayer layer) { m_Paused.Remove(layer); }

        public bool IsLayerPaused(SoundLayer layer) { return m_Paused.Contains(layer); }
    }
}
