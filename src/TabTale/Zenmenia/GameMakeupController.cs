using UnityEngine;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// Keeps the paint kits that a scene paints the character's face with: the main kit (which a
    /// scene's setup makes and stores) and the spa's kit on its own target and texture. A scene
    /// cleans up when it goes.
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

        /// <summary>Takes the paint off and forgets the kits and the target (the scene's character
        /// goes).</summary>
        public void Clean()
        {
            if (mMainMakeupKit != null)
            {
                mMainMakeupKit.Reset();
            }
            ResetSpa();
            mMainMakeupKit = null;
            mSpaKit = null;
            SpaTargetTrans = null;
        }
    }
}
