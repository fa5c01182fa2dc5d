using System.Collections.Generic;
using UnityEngine;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// The grid of a scene's category buttons, for a scene that asks for them
    /// (CreateUICategorySignal): a button (its category's prefab, named after it) for each of the
    /// scene's categories in the catalogue, each offered its category. A category can also be
    /// chosen by its button's name (UICategoryButtonSelectByNameSignal), as a tap on it would.
    /// </summary>
    public class GameUICategoryGroupView : GameView
    {
        public GameSceneID sceneId;

        [Inject]
        public CreateUICategorySignal createUICategorySignal { get; set; }

        [Inject]
        public UICategoryButtonSelectByNameSignal selectByNameSignal { get; set; }

        [Inject]
        public InitUICategoryButtonSignal initCategoryButtonSignal { get; set; }

        [Inject]
        public UICategoryButtonSelectSignal categoryButtonSelectSignal { get; set; }

        [Inject]
        public GameData gameData { get; set; }

        private readonly List<TallenorUICategoryData> mCategories = new List<TallenorUICategoryData>();

        protected override void OnRegister()
        {
            base.OnRegister();
            createUICategorySignal.AddListener(CreateCategories);
            selectByNameSignal.AddListener(SelectByName);
        }

        protected override void OnUnRegister()
        {
            createUICategorySignal.RemoveListener(CreateCategories);
            selectByNameSignal.RemoveListener(SelectByName);
            base.OnUnRegister();
        }

        private void CreateCategories(GameSceneID pSceneId)
        {
            if (pSceneId != sceneId)
            {
                return;
            }
            transform.RemoveAllChildren();
            mCategories.Clear();
            foreach (TallenorUICategoryData pData in gameData.SceneUIBigCategoryGroup)
            {
                if (pData.targetSceneId != sceneId)
                {
                    continue;
                }
                GameObject pButton = CCTool.AddChild(gameObject, Resources.Load<GameObject>(pData.categoryPrefabName));
                pButton.name = pData.categoryName;
                mCategories.Add(pData);
                initCategoryButtonSignal.Dispatch(pData);
            }
        }

        private void SelectByName(string pName)
        {
            TallenorUICategoryData pData = mCategories.Find(c => c.categoryName == pName);
            if (pData != null)
            {
                categoryButtonSelectSignal.Dispatch(pData);
            }
        }
    }
}
