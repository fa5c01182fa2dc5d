using System.Collections.Generic;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// A show as it was recorded, kept as JSON in the record (the player's saved shows, the rivals'
    /// videos of the rank list): who danced in what, the stage, the moves in order, and the effects
    /// and cheers by their 0.1 s tick, enough to play the show again. Morph entries are
    /// "DesignFaceStep,value", effect entries "tick,effectName"; rolesPosIndex gives each dancer's
    /// spot (0 centre, 1 and 2 the sides). A video is new until it is watched.
    /// </summary>
    public class RecordVideoData
    {
        public string showName = string.Empty;
        public int showTimesIndex;
        public int fansNum;
        public string avatarImage = string.Empty;
        public bool isNew = true;

        public List<string> allCloths = new List<string>();
        public List<string> allMakeupTools = new List<string>();
        public List<string> morphData = new List<string>();
        public int crewIndex;
        public List<int> crewSkinIndex = new List<int>();
        public List<int> rolesPosIndex = new List<int>();

        public List<string> sceneModels = new List<string>();
        public List<int> animOrderIndex = new List<int>();
        public List<string> danceEffectData = new List<string>();
        public List<int> cheerAudioList = new List<int>();

        public bool isPickedSong;
        public SongSelector.SongInfo pickedSongInfo;
    }
}
