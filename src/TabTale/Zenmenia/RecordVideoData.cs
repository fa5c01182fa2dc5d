using System.Collections.Generic;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// A show as it was recorded, kept as JSON in the record (the player's saved shows, the rivals'
    /// videos of the rank list): who danced in what, the stage, the moves in order, and the effects
    /// and cheers by their 0.1 s tick, enough to play the show again. Morph entries are
    /// "DesignFaceStep,value", effect entries "tick,effectName"; rolesPosIndex gives each dancer's
    /// spot (0 centre, 1 and 2 the sides). A video is new until it is watched. The player's own
    /// shows (isMy) also keep when they were saved, their likes, their preview picture (a PNG in
    /// the save folder, by its name) and her hair colour.
    /// </summary>
    public class RecordVideoData
    {
        public string showName = string.Empty;
        public int showTimesIndex;
        public int fansNum;
        public string avatarImage = string.Empty;
        public bool isNew = true;
        public bool isMy;
        public string saveTime = string.Empty;
        public int likesNum;
        public int timeBaseFactor;
        public string preViewTexturePath = string.Empty;
        public string hairColor = string.Empty;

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

        /// <summary>Writes the show as recorded to the log.</summary>
        public void DebugDatas()
        {
            UnityEngine.Debug.Log("RecordVideoData: " + LitJson.JsonMapper.ToJson(this));
        }
    }
}
