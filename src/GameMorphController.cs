/*
 * Applies the face-design choices held in gameData to the character this component is attached to.
 * It listens to three gameData signals and acts only when the signal's transform is this object's
 * own. Face, eye, nose and mouth steps switch on one blend shape in a block of six on the first
 * skinned mesh of a dressup asset, while the skin steps recolor materials instead.
 * ProcessTargetMorphEvent replays every stored step, and the index and type handlers apply a
 * single step. Listeners are added in OnRegister and removed in OnUnRegister.
 */
using UnityEngine;
using TabTale;
using TabTale.Zenmenia;

public class GameMorphController : TabTale.GameView
{
    DesignFaceStep curDesignFaceStep;
    public GameMorphController()
    {
    }

    [Inject]
    public GameData gameData { get; set; }

    protected override void OnRegister()
    {
        base.OnRegister();
        // Every handler compares its transform argument with this.transform and returns on a
        // mismatch, so a dispatch affects only the character it names.
        gameData.setTargetMorphValueSignal.AddListener(ProcessTargetMorphEvent);
        gameData.setTargetMorphValueByIndexSignal.AddListener(ProcessSetMorphValueByIndexEvent);
        gameData.setTargetMorphValueByTypeSignal.AddListener(ProcessSetMorphValueByTypeEvent);
    }

    protected override void OnUnRegister()
    {
        gameData.setTargetMorphValueSignal.RemoveListener(ProcessTargetMorphEvent);
        gameData.setTargetMorphValueByIndexSignal.RemoveListener(ProcessSetMorphValueByIndexEvent);
        gameData.setTargetMorphValueByTypeSignal.RemoveListener(ProcessSetMorphValueByTypeEvent);
        base.OnUnRegister();
    }


    void ProcessTargetMorphEvent(Transform pTrans)
    {
        if (pTrans != this.transform)
            return;
        // Replays each stored step with its saved index, so an empty dictionary changes nothing.
        foreach (DesignFaceStep step in gameData.DesignFaceDataDic.Keys)
        {
            SetMorphValue(step, gameData.DesignFaceDataDic[step]);
        }
    }

    void ProcessSetMorphValueByTypeEvent(Transform pTrans, AssetCategoryType pType)
    {
        if (pTrans != this.transform)
            return;
        // Only the eye-related categories re-apply the stored Eye choice, which re-syncs the eye
        // blocks on every eye asset. Head, body, both eye-shadow categories and any other category
        // do nothing here.
        switch(pType)
        {
            case AssetCategoryType.Basic_Head:
            case AssetCategoryType.Basic_Body:
            case AssetCategoryType.Basic_EyeShadow:
                break;
            case AssetCategoryType.Basic_Eye:
            case AssetCategoryType.Basic_Eyelash:
            case AssetCategoryType.Makeup_Eyecolor:
            case AssetCategoryType.Makeup_Eyelash:
                SetMorphValue(DesignFaceStep.Eye, gameData.DesignFaceDataDic[DesignFaceStep.Eye]);
                break;
            case AssetCategoryType.Makeup_EyeShadow:
                break;
            default:
                break;
        }
    }

    void ProcessSetMorphValueByIndexEvent(Transform pTrans, DesignFaceStep pStep, int pIndex)
    {
        if (pTrans != this.transform)
            return;
        SetMorphValue(pStep, pIndex);
    }

    /// <summary>
    /// Maps a design step to blend-shape blocks or color changes, where pIndex picks which shape in
    /// a block is switched fully on. Eye writes the same index into the head block starting at 18
    /// and into the block at 0 on four eye-related assets, keeping them in step. Steps not listed
    /// do nothing.
    /// </summary>
    public void SetMorphValue(DesignFaceStep pStep, int pIndex)
    {
        switch (pStep)
        {
            case DesignFaceStep.Face:
                SetSignalMorphValue(pIndex, 6, AssetCategoryType.Basic_Head);
                break;
            case DesignFaceStep.Eye:
                SetSignalMorphValue(pIndex, 18, AssetCategoryType.Basic_Head);
                SetSignalMorphValue(pIndex, 0, AssetCategoryType.Makeup_Eyecolor);
                SetSignalMorphValue(pIndex, 0, AssetCategoryType.Basic_Eyelash);
                SetSignalMorphValue(pIndex, 0, AssetCategoryType.Makeup_EyeShadow);
                SetSignalMorphValue(pIndex, 0, AssetCategoryType.Basic_EyeShadow);
                break;
            case DesignFaceStep.Nose:
                SetSignalMorphValue(pIndex, 12, AssetCategoryType.Basic_Head);
                break;
            case DesignFaceStep.Mouth:
                SetSignalMorphValue(pIndex, 0, AssetCategoryType.Basic_Head);
                break;
            // Head, body and basic eye shadow all get the same color, the one gameData returns for
            // pIndex.
            case DesignFaceStep.Skin:
                SetSkinColorValue(pIndex, AssetCategoryType.Basic_Head);
                SetSkinColorValue(pIndex, AssetCategoryType.Basic_Body);
                SetSkinColorValue(pIndex, AssetCategoryType.Basic_EyeShadow);
                break;
            // These two objects are found by name in the scene rather than through the character's
            // dressup assets.
            case DesignFaceStep.SkinOther:
                SetSkinOther(pIndex, "Sphere");
                SetSkinOther(pIndex, "Sphere1");
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Writes a one-hot pattern into six consecutive blend shapes on targetSMRs[0] of the asset
    /// GetDressupStatusRef returns for pType. For example, pIndex 2 with pStartIndex 12 sets shapes
    /// 12 to 17 to 0, 0, 100, 0, 0, 0, and a pIndex outside 0 to 5 sets all six to 0. It returns
    /// without change if there is no GameCharacterController or no asset.
    /// </summary>
    void SetSignalMorphValue(int pIndex, int pStartIndex, AssetCategoryType pType)
    {
        GameCharacterController characterController = transform.GetComponent<GameCharacterController>();
        if (characterController == null)
        {
            return;
        }
        TallenorAssetData currentData = characterController.GetDressupStatusRef(pType);
        if (currentData == null)
        {
            return;
        }
        if (currentData.targetSMRs[0] != null)
        {
            // The block size of six matches the spacing of the start offsets 0, 6, 12 and 18 used
            // by SetMorphValue.
            int stepValue = 6;
            for (int i = 0; i < stepValue; i++)
            {
                float value = (pIndex == i) ? 100 : 0;
                currentData.targetSMRs[0].SetBlendShapeWeight(pStartIndex + i, value);
            }
        }
    }

    void SetSkinColorValue(int pIndex, AssetCategoryType pType)
    {
        GameCharacterController characterController = transform.GetComponent<GameCharacterController>();
        if (characterController == null)
        {
            return;
        }
        TallenorAssetData currentData = characterController.GetDressupStatusRef(pType);
        if (currentData == null)
        {
            return;
        }
        Color targetColor = gameData.GetColorByIndex(pIndex);
        // Unlike the morph path, this covers every skinned mesh in targetSMRs and every material
        // on each one.
        for (int j = 0; j < currentData.targetSMRs.Count; j++)
        {
            Material[] mats = currentData.targetSMRs[j].materials;
            for (int i = 0; i < mats.Length; i++)
            {
                mats[i].color = targetColor;
            }
        }
    }

    void SetSkinOther(int pIndex, string mstr)
    {
        // The lookup by name runs again on each call.
        MeshRenderer renderer = GameObject.Find(mstr).GetComponent<MeshRenderer>();
        Color tragetColor = gameData.GetColorByIndex(pIndex);
        renderer.material.color = tragetColor;
    }
}
