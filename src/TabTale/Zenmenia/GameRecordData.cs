/*
 * Holds the player's saved state as public fields only, with no methods, so code that reads or
 * writes the record works on these fields directly. The Serializable attribute marks the class for
 * serialization, and each field gets its starting value from its initializer, or from its type's
 * default, when an instance is constructed.
 */
using System;
using System.Collections.Generic;
using TabTale;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// The saved player record behind GameRecordStateModel. The defaults are those of a new
    /// install: an empty version (so the first read of AppIsNewInstalled is true), levels at 1,
    /// two stars to reach, the rank-up popup last shown for the last league, rate-us and ads
    /// allowed, and an empty JSON object for keyed values.
    /// </summary>
    [Serializable]
    public class GameRecordData
    {
        public string appVersion = string.Empty;
        public bool canRateUs = true;
        public bool canShowRv = true;
        public string SaveStr = "{}";

        /// <summary>
        /// Fields with no initializer start at their type's default: 0 for the ints and false for
        /// the bools.
        /// </summary>
        public int totalTime;
        public int totalSessionNum;
        public int totalPurchaseNum;
        public int durationTime;
        /// <summary>
        /// Both times default to the moment this record object is constructed, because field
        /// initializers run at construction, not at a fixed point in time.
        /// </summary>
        public DateTime CloseAppTime = DateTime.Now;
        public DateTime dailyTime = DateTime.Now;
        public int permissionRequestFlag;
        public bool haveRegist;
        public int isGodOrReset;

        public int showTimes;
        public int currentStar;
        public int maxStar = 2;
        public int fansValue;
        public int rankValue;
        public int lastRank;
        public int EnterSceneCountWithRankPopClose;
        public int RankPopShowLevel = 5;
        public int showCompleteTimes;
        public int showVideoTotalNum;
        public int showTeachStep;
        public int guideIndex;
        /// <summary>
        /// isFirstFlow is the only flag in this group that starts true; the others start false.
        /// </summary>
        public bool isFirstFlow = true;
        public bool needShowTrainsceneGuide;

        public int dressSceneTimes;
        public int restaurantSceneTimes;
        public int makeupSceneTimes;
        public int ropeJumpSceneTimes;
        public int balanceSceneTimes;
        public int SpineSceneTimes;
        /// <summary>
        /// These dictionaries, like the lists further down, start as empty instances rather than
        /// null. Code reading a fresh record can therefore look up or add entries without a null
        /// check.
        /// </summary>
        public Dictionary<string, int> SceneCompletCount = new Dictionary<string, int>();
        public Dictionary<string, int> enterSceneStarNumDic = new Dictionary<string, int>();
        /// <summary>
        /// firstEnterScenes and the other string fields start as empty strings, not null.
        /// </summary>
        public string firstEnterScenes = string.Empty;
        public List<GameSceneID> recordListOfAnim = new List<GameSceneID>();

        public bool firstRestaurantClickNextButton;
        public bool firstPhotoNextButton;
        public bool firstMainEndRateUsUsed;
        public bool firstMsgShowed;
        public bool firstMsgTwoNextShowed;
        public bool dailyInvitationShoed;
        public bool firstTrainingJumpingTipShowed;
        public bool firstTrainingRotateTipShowed;
        public bool firstTrainingRorateBreakTipShowed;
        public string finishedPhotoGestureTips = string.Empty;

        public int characterRecordIndex;
        public List<string> characterRecordList = new List<string>();
        public List<string> characterFaceRecordList = new List<string>();
        public string girlHairColor = string.Empty;
        public int crewGroupIndex;
        /// <summary>
        /// Unlike the other lists, which start empty, this one starts with two entries: 0 and 2.
        /// </summary>
        public List<int> crewSkinColorIndex = new List<int>() { 0, 2 };

        public List<string> showRecordList = new List<string>();
        public List<string> rankVideoList = new List<string>();
        public string playerRankVideo = string.Empty;
        public string haveUseEffectPack = string.Empty;
        public List<int> designDanceStepDataList = new List<int>();

        public List<string> dressupAchievementsList = new List<string>();
        public List<string> makeupAchievementsList = new List<string>();
        public List<int> danceMovesAchievementsList = new List<int>();
        public List<int> crewsAchievementsList = new List<int>();

        /// <summary>
        /// Each of the three levels starts at 1, and its float progress starts at 0.
        /// </summary>
        public int styleLevel = 1;
        public float styleProgress;
        public int fitnessLevel = 1;
        public float fitnessProgress;
        public int danceLevel = 1;
        public float danceProgress;
    }
}
