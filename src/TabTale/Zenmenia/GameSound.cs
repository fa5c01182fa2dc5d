/*
 * Holds the game's sound-name table and a component that plays one named sound when it starts.
 * CustomSoundMapping is a ScriptableObject whose public List<string> fields each give the clip
 * names for one game event. Map loads the asset named "CustomSoundMapping" from Resources on first
 * access and caches it statically, so the values serialized in that asset replace the field
 * initializers here. GameSoundView wraps its inspector-set soundName in a one-item list and passes
 * it, with its layer and loop flag, to the injected SoundManager in Start.
 */
using strange.extensions.signal.impl;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// Each event maps to a list of names because SoundManager.PlaySound takes a
    /// List&lt;string&gt;, as GameSoundView and GameSceneLockMaskView pass it.
    /// </summary>
    public class CustomSoundMapping : ScriptableObject
    {
        //点击
        public List<string> CommonButtonClick = new List<string>() { "1.01" };//默认按钮声音
        public List<string> BuildingButtonClick = new List<string>() { "1.02" };//主地图建筑物ButtonClick
        //选中
        public List<string> CategoryButtonClick = new List<string>() { "1.18" };//装扮页面一级菜单
        public List<string> CategoryItemButtonClick = new List<string>() { "1.01" };//装扮页面二级菜单
        //通关 地图 星星
        public List<string> EffectToComplete = new List<string>() { "1.03" };   //丰富场景之间的通关差异
        public List<string> SingleEffectToComplete = new List<string>() { "1.04" };//丰富场景之间的通关差异
        public List<string> GoldDown = new List<string>() { "1.05" };//丰富场景之间的通关差异
        public List<string> GoldFly = new List<string>() { "1.06" };//丰富场景之间的通关差异
        public List<string> GoldFlyToTarget = new List<string>() { "1.07" };//丰富场景之间的通关差异
        public List<string> GiftDown = new List<string>() { "1.09" };   //丰富场景之间的通关差异
        public List<string> OpenGift = new List<string>() { "1.10" };//丰富场景之间的通关差异
        /// <summary>
        /// These defaults repeat the names used by GoldFly and GoldFlyToTarget, so by default the
        /// star flight sounds like the gold flight; changing one entry in the asset leaves the
        /// other unchanged.
        /// </summary>
        public List<string> ClickStarFlyToMapButton = new List<string>() { "1.06" };//通关时点击同一主题内所有星星星星飞到按钮上的音乐
        public List<string> StarFlyToMapButton = new List<string>() { "1.07" };//通关时星星飞到按钮上的音乐（重复使用了）
        public List<string> OpenBubble = new List<string>() { "1.13" };//通关出送礼气泡时的音乐（重复使用了）
        public List<string> BubbleClick = new List<string>() { "1.14" };//通关送礼气泡被点击出大声的音乐（重复使用了）
        public List<string> CompleteStarParticle = new List<string>() { "1.15" };//通关时增益粒子特效（重复使用了）
        public List<string> OpenNextButton = new List<string>() { "1.16" };//一个环节通关，Next按钮显示时 有音效（重复使用了）
        //InGame 背景音 
        public List<string> CoverBgMusic = new List<string>() { "theatre_dance_music_02" };//封面
        public List<string> MapBgMusic = new List<string>() { "map_music" };//地图index_0
        public List<string> RoomBgMusic = new List<string>() { "dance_school_activities_music" };//舞室index_0
        //InGame 自定义音
        public List<string> CommonScreenShot = new List<string>() { "1.19" };   //拍照动作声
        public List<string> CommonDressEffect = new List<string>() { "1.15" };   //装扮特效
        public List<string> SpaBrushEffect = new List<string>() { "3.03" };   //美容师 擦拭乱发
        public List<string> SpaPimpleEffect = new List<string>() { "3.09" };   //美容师 长痘痘：完成擦拭
        public List<string> SpaPimpleSwabEffect = new List<string>() { "3.08" };   //美容师 长痘痘：出擦拭刷
        public List<string> NosestripOnEffect = new List<string>() { "3.05" };   //美容师 固定鼻子出黑头粉刺
        public List<string> NosestripOffEffect = new List<string>() { "3.06" };   //美容师 去除鼻贴
        public List<string> SpaConclearEffect = new List<string>() { "3.07" };   //美容师 鼻子清洁完成
        public List<string> CoverShootSelectCover = new List<string>() { string.Empty };   //封面选择按钮
        public List<string> CoverShootParticle = new List<string>() { "1.15" };
        public List<string> SalonShampo = new List<string>() { "3.01" };   //冲洗泡膜
        /// <summary>
        /// Bacteria01 to Bacteria04 default to the same names as the spa nose and pimple entries
        /// above (3.06 to 3.09), but each is a separate list.
        /// </summary>
        public List<string> Bacteria01 = new List<string>() { "3.06" };   //菌类1
        public List<string> Bacteria02 = new List<string>() { "3.07" };   //菌类2
        public List<string> Bacteria03 = new List<string>() { "3.08" };   //菌类3
        public List<string> Bacteria04 = new List<string>() { "3.09" };   //菌类4
        public List<string> EatHamburg = new List<string>() { string.Empty };   //整形汉堡特效
        public List<string> EatCake = new List<string>() { string.Empty };   //整形蛋糕特效
        public List<string> EatSalad = new List<string>() { string.Empty };   //整形沙拉特效
        public List<string> EatJuice = new List<string>() { string.Empty };   //整形果汁特效
        public List<string> EatCoffee = new List<string>() { string.Empty };   //整形咖啡特效
        public List<string> Jumping = new List<string>() { "6.01" };   //跳绳
        public List<string> Rotate = new List<string>() { "6.02" };   //转呼啦圈
        public List<string> Timing = new List<string>() { "6.03" };   //不轻易倒下
        public List<string> gymButtonClick = new List<string>() { "beat" };   //健身房各环节转场节拍
        public List<string> Injection = new List<string>() { "5.01" };   //打针页面
        public List<string> Thermometer = new List<string>() { "5.02" };
        public List<string> HeatFly = new List<string>() { "5.03" };   //元气飞动
        public List<string> XMeachinWaining = new List<string>() { "5.07" };   //X光机报警
        public List<string> Bone01 = new List<string>() { "5.13" };   //骨骼1
        public List<string> Bone02 = new List<string>() { "5.14" };   //骨骼2
        public List<string> Bone03 = new List<string>() { "5.15" };   //骨骼3
        //InGame 比赛音乐
        public List<string> EffectComplete = new List<string>() { "1.07" };   //集团舞蹈通关特效
        public List<string> SingleComplete = new List<string>() { "1.03" };   //集团舞蹈通关特效
        public List<string> ShowVoteEffect = new List<string>() { "8.01_" };   //点击投票
        public List<string> ShowEndEffect = new List<string>() { "7.07" };   //载入末页
        public List<string> ShowScoreEffect = new List<string>() { "7.09" };   //得分 计分
        public List<string> ShowStarEffect = new List<string>() { "7.10" };   //星级评定时滚动分值 
        public List<string> ShowDesignStage = new List<string>() { "7.11" };   //设计舞台（镜头摇摆到活动舞台外）
        public List<string> ShowCurtainOpen = new List<string>() { "7.12" };   //8秒前，大幕开启
        public List<string> ShowBeforeCurtainOpen = new List<string>() { "7.13" };   //8秒内，大幕开启
        public List<string> ShowCurtainClose = new List<string>() { "7.14" };   //0秒内，大幕关闭    
        public List<string> ShowRandomCheer = new List<string>() { "Cheer_1" };   //大幕开启观众欢呼
        public List<string> PimpleNeedle = new List<string>() { "8.03" };   //痘痘用针扎
        public List<string> PimpleSwab = new List<string>() { "8.04" };   //痘痘用刷子清理
        public List<string> Nosestripup = new List<string>() { "8.05" };
        public List<string> Nosestripdown = new List<string>() { "8.06" };
        public List<string> Cucumber = new List<string>() { "8.11" };
        public List<string> Boo = new List<string>() { "miss" }; //观众席，“起哄”，“遗憾”，或者“嘘声”
        /// <summary>
        /// Loads the asset named CustomSoundMapping from a Resources folder on first use and caches
        /// it. If no such asset exists, or it is not a CustomSoundMapping, the cast leaves null,
        /// Map returns null, and every later access tries the load again.
        /// </summary>
        public static CustomSoundMapping Map
        {
            get
            {
                if (_map == null)
                {
                    _map = Resources.Load<ScriptableObject>("CustomSoundMapping") as CustomSoundMapping;
                }
                return _map;
            }
        }

        /// <summary>
        /// Static, so one loaded instance is shared by every caller for the rest of the run.
        /// </summary>
        private static CustomSoundMapping _map;
    }

    /// <summary>
    /// Plays one sound chosen in the inspector as soon as the object starts, through the injected
    /// SoundManager.
    /// </summary>
    public class GameSoundView : GameView
    {
        public String soundName;
        public Boolean loop;
        /// <summary>
        /// Defaults to the Main layer, the same one GameSceneLockMaskView uses for its click sound.
        /// </summary>
        public SoundLayer soundLayer = SoundLayer.Main;

        [Inject]
        public SoundManager soundManager { get; set; }

        void Start()
        {
            // Wraps the single name in a new list each time because PlaySound takes a list, as the
            // mapping fields provide.
            var map = new List<String>();
            map.Add(soundName);
            soundManager.PlaySound(map, soundLayer, loop);
        }
    }
}
