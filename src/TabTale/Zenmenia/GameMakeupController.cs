using System.Collections.Generic;
using UnityEngine;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// Keeps the paint kits that a scene paints the character's face with: the main kit (which a
    /// scene's setup makes and stores) and the spa's kit on its own target and texture; the
    /// make-up scene's kits on the character's meshes (the face for lips and cheeks, its painting,
    /// the eyelids, the eyelashes), each with the make-up step that it paints. A scene cleans up
    /// when it goes.
    /// </summary>
    public class GameMakeupController
    {
        /// <summary>The kit that the scene's setup painted the face with.</summary>
        public TallenorMakeupPaintKit mMainMakeupKit { get; set; }

        /// <summary>The spa's kit, on SpaTargetTrans.</summary>
        public TallenorMakeupPaintKit mSpaKit { get; private set; }

        /// <summary>The face mesh that the spa's tools work on.</summary>
        public Transform SpaTargetTrans { get; private set; }

        /// <summary>Makes the spa's kit on the mesh, showing in its material's texture of that
        /// name.</summary>
        public void SetSpaTarget(Transform pTarget, string pCanvasProperty)
        {
            SpaTargetTrans = pTarget;
            mSpaKit = new TallenorMakeupPaintKit(pTarget.gameObject, pCanvasProperty);
        }

        /// <summary>Takes the paint off the spa's kit.</summary>
        public void ResetSpa()
        {
            if (mSpaKit != null)
            {
                mSpaKit.Reset();
            }
        }

        private readonly List<MeshCollider> m_AddedColliders = new List<MeshCollider>();

        /// <summary>The make-up kit of the face (lipstick, lip gloss, cheeks), on MakeupTargetTrans.</summary>
        public TallenorMakeupPaintKit mMakeupKit { get; private set; }

        /// <summary>The face's make-up kit (mMakeupKit).</summary>
        public TallenorMakeupPaintKit MakeupKit
        {
            get { return mMakeupKit; }
        }

        /// <summary>The kit of the eyelids (eye shadow, eyeline), on MakeupEyeShadowTarget.</summary>
        public TallenorMakeupPaintKit mMakeupEyeShadowKit { get; private set; }

        /// <summary>The kit of the eyelashes, on MakeupEyeLashTarget.</summary>
        public TallenorMakeupPaintKit mMakeupEyeLashKit { get; private set; }

        /// <summary>The kit of the face painting, on MakeupPaintingTarget.</summary>
        public TallenorMakeupPaintKit mMakeupPaintingKit { get; private set; }

        public Transform MakeupTargetTrans { get; private set; }

        public Transform MakeupEyeShadowTarget { get; private set; }

        public Transform MakeupEyeLashTarget { get; private set; }

        public Transform MakeupPaintingTarget { get; private set; }

        /// <summary>The step that each make-up kit paints (null: none yet).</summary>
        public MakeupStepData mCurrMakeupStepData { get; private set; }

        public MakeupStepData mCurrEyeShadowMakeupStepData { get; private set; }

        public MakeupStepData mCurrEyeLashMakeupStepData { get; private set; }

        public MakeupStepData mCurrPaintingMakeupStepData { get; private set; }

        /// <summary>Makes the face's make-up kit on the mesh, showing in its material's texture of
        /// that name (null: the kit's default).</summary>
        public void SetMakeupTarget(Transform pTarget, string pCanvasProperty)
        {
            MakeupTargetTrans = pTarget;
            mMakeupKit = MakeMakeupKit(pTarget, pCanvasProperty);
        }

        public void SetMakeupEyeShadowTarget(Transform pTarget, string pCanvasProperty)
        {
            MakeupEyeShadowTarget = pTarget;
            mMakeupEyeShadowKit = MakeMakeupKit(pTarget, pCanvasProperty);
        }

        public void SetMakeupEyeLashTarget(Transform pTarget, string pCanvasProperty)
        {
            MakeupEyeLashTarget = pTarget;
            mMakeupEyeLashKit = MakeMakeupKit(pTarget, pCanvasProperty);
        }

        public void SetMakeupPaintingTarget(Transform pTarget, string pCanvasProperty)
        {
            MakeupPaintingTarget = pTarget;
            mMakeupPaintingKit = MakeMakeupKit(pTarget, pCanvasProperty);
        }

        /// <summary>The face's kit paints that step from now on.</summary>
        public void SetMakeupData(MakeupStepData pStepData)
        {
            mCurrMakeupStepData = pStepData;
            SetStep(mMakeupKit, pStepData);
        }

        public void SetMakeupEyeShadowData(MakeupStepData pStepData)
        {
            mCurrEyeShadowMakeupStepData = pStepData;
            SetStep(mMakeupEyeShadowKit, pStepData);
        }

        public void SetMakeupEyeLashData(MakeupStepData pStepData)
        {
            mCurrEyeLashMakeupStepData = pStepData;
            SetStep(mMakeupEyeLashKit, pStepData);
        }

        public void SetMakeupPaintingData(MakeupStepData pStepData)
        {
            mCurrPaintingMakeupStepData = pStepData;
            SetStep(mMakeupPaintingKit, pStepData);
        }

        /// <summary>The width in canvas pixels of the face kit's brush.</summary>
        public void UpdateBrushSize(float pSize)
        {
            mMakeupKit.CurrentBrush.Size = pSize;
        }

        public void UpdateEyeShadowBrushSize(float pSize)
        {
            mMakeupEyeShadowKit.CurrentBrush.Size = pSize;
        }

        public void UpdateEyeLashBrushSize(float pSize)
        {
            mMakeupEyeLashKit.CurrentBrush.Size = pSize;
        }

        public void UpdatePaintingBrushSize(float pSize)
        {
            mMakeupPaintingKit.CurrentBrush.Size = pSize;
        }

        /// <summary>The make-up kits leave their steps (they paint no more) and forget them.</summary>
        public void ClearMakeupData()
        {
            foreach (TallenorMakeupPaintKit pKit in new[] { mMakeupKit, mMakeupEyeShadowKit, mMakeupEyeLashKit, mMakeupPaintingKit })
            {
                if (pKit != null)
                {
                    pKit.CurrentStepType = MakeupStepType.None;
                    pKit.PaintEnd();
                }
            }
            mCurrMakeupStepData = null;
            mCurrEyeShadowMakeupStepData = null;
            mCurrEyeLashMakeupStepData = null;
            mCurrPaintingMakeupStepData = null;
        }

        // A kit paints where rays hit its mesh, so the mesh gets a collider of its shape (taken at
        // its unscaled size) if it has none; Clean takes it away again.
        private TallenorMakeupPaintKit MakeMakeupKit(Transform pTarget, string pCanvasProperty)
        {
            if (pTarget.GetComponent<MeshCollider>() == null)
            {
                m_AddedColliders.Add(pTarget.gameObject.AddComponent<MeshCollider>());
            }
            return new TallenorMakeupPaintKit(pTarget.gameObject, pCanvasProperty);
        }

        private static void SetStep(TallenorMakeupPaintKit pKit, MakeupStepData pStepData)
        {
            pKit.IsEraseMode = false;
            pKit.CurrentStepType = pStepData.stepType;
            pKit.SetCurrentCanvasLayer(pStepData.layerId);
            pKit.CurrentBrush = new TallenorMakeupBrush(pStepData.brushMask);
            pKit.CurrentPaintMask = new TallenorMakeupMask(pStepData.canvasMask);
            pKit.CurrentPattern = new TallenorMakeupPattern(pStepData.patternMask, pStepData.patternFillMode);
        }

        /// <summary>The kits let go of the brushes, masks and patterns loaded for them.</summary>
        public void ClearMakupDataAssets()
        {
            foreach (TallenorMakeupPaintKit pKit in new[] { mMainMakeupKit, mSpaKit })
            {
                if (pKit != null)
                {
                    pKit.CurrentBrush = null;
                    pKit.CurrentPaintMask = null;
                    pKit.CurrentPattern = null;
                }
            }
        }

        /// <summary>The kits leave their step: they paint no more until a step is set.</summary>
        public void ResetCurrentStepType()
        {
            foreach (TallenorMakeupPaintKit pKit in new[] { mMainMakeupKit, mSpaKit })
            {
                if (pKit != null)
                {
                    pKit.CurrentStepType = MakeupStepType.None;
                    pKit.PaintEnd();
                }
            }
        }

        /// <summary>Takes the paint off and forgets the kits, their steps and the targets (the
        /// scene's character goes; the colliders made for the make-up kits go too).</summary>
        public void Clean()
        {
            foreach (TallenorMakeupPaintKit pKit in new[] { mMainMakeupKit, mMakeupKit, mMakeupEyeShadowKit, mMakeupEyeLashKit, mMakeupPaintingKit })
            {
                if (pKit != null)
                {
                    pKit.Reset();
                }
            }
            ResetSpa();
            ClearMakeupData();
            mMainMakeupKit = null;
            mSpaKit = null;
            SpaTargetTrans = null;
            mMakeupKit = null;
            mMakeupEyeShadowKit = null;
            mMakeupEyeLashKit = null;
            mMakeupPaintingKit = null;
            MakeupTargetTrans = null;
            MakeupEyeShadowTarget = null;
            MakeupEyeLashTarget = null;
            MakeupPaintingTarget = null;
            foreach (MeshCollider pCollider in m_AddedColliders)
            {
                if (pCollider != null)
                {
                    Object.Destroy(pCollider);
                }
            }
            m_AddedColliders.Clear();
        }
    }
}
