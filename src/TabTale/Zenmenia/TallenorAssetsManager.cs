using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// The asset catalogue (DB/AssetsCatalogue, "assetCategories"): for each asset category, its
    /// items in order. It is read on the first question.
    /// </summary>
    public class TallenorAssetsManager
    {
        private const string CataloguePath = "DB/AssetsCatalogue";

        private Dictionary<AssetCategoryType, TallenorDressCategoryConfigHolder> m_CategoryHolders;

        /// <summary>True once the catalogue has been read.</summary>
        public bool GlobalConfigInit
        {
            get
            {
                LoadCatalogue();
                return m_CategoryHolders != null;
            }
        }

        /// <summary>The items of the category, or null when the catalogue lists none.</summary>
        public TallenorDressCategoryConfigHolder GetTargetCategoryHolder(AssetCategoryType pType)
        {
            LoadCatalogue();
            TallenorDressCategoryConfigHolder pHolder;
            return m_CategoryHolders.TryGetValue(pType, out pHolder) ? pHolder : null;
        }

        /// <summary>The catalogue item with that id, or null.</summary>
        public TallenorAssetsHolder GetTallenorAssetsHolderById(string pId)
        {
            LoadCatalogue();
            foreach (TallenorDressCategoryConfigHolder pHolder in m_CategoryHolders.Values)
            {
                TallenorAssetsHolder pItem = pHolder.assetsHolderList.Find(h => h.id == pId);
                if (pItem != null)
                {
                    return pItem;
                }
            }
            return null;
        }

        private void LoadCatalogue()
        {
            if (m_CategoryHolders != null)
            {
                return;
            }
            JsonMapper.RegisterImporter<string, DesignFaceStep>(s => (DesignFaceStep)Enum.Parse(typeof(DesignFaceStep), s));
            JsonData pCategories = JsonMapper.ToObject(Resources.Load<TextAsset>(CataloguePath).text)["assetCategories"];
            var pHolders = new Dictionary<AssetCategoryType, TallenorDressCategoryConfigHolder>();
            foreach (string pName in pCategories.Keys)
            {
                var pType = (AssetCategoryType)Enum.Parse(typeof(AssetCategoryType), pName);
                var pHolder = new TallenorDressCategoryConfigHolder();
                pHolder.assetsHolderList = JsonMapper.ToObject<List<TallenorAssetsHolder>>(pCategories[pName].ToJson());
                foreach (TallenorAssetsHolder pItem in pHolder.assetsHolderList)
                {
                    pItem.categoryType = pType;
                }
                pHolders[pType] = pHolder;
            }
            m_CategoryHolders = pHolders;
        }
    }
}
