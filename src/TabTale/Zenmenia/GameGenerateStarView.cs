/*
 * Spawns reward stars when GenerateStarSingal fires with a count and a total value. It splits the
 * value across the stars, loads each one from a Resources prefab under a parent found by name, and
 * staggers the spawns by random delays. Spawned stars are kept by index so DestoryStar can later
 * send each one to its target.
 */
using System;
using strange.extensions.command.api;
using strange.extensions.command.impl;
using TabTale.Managers;
using TabTale.Plugins.Ads.Bi;
using UnityEngine;
using System.Collections;

namespace TabTale.Zenmenia
{
    public class GameGenerateStarView : GameView
    {
        public string starPerfabName = "UIPrefabs/Gold";
        public string ParentGameObjectName = "AnchorBottom";
        /// <summary>
        /// One x range per spawn slot; a star's local x is drawn at random from its slot's range.
        /// The signal's count must not exceed this length, because starRange and stars are both
        /// indexed by the star's position.
        /// </summary>
        public Vector2[] starRange;
        public float y;

        /// <summary>
        /// Sized to starRange in OnRegister; holds the spawned stars so DestoryStar can reach them.
        /// </summary>
        private GameObject[] stars;

        [Inject]
        public GenerateStarSingal mGenerateStarSingal
        {
            get;
            set;
        }

        [Inject]
        public GameData mGameData
        {
            get;
            set;
        }

        protected override void OnRegister()
        {
            base.OnRegister();
            mGenerateStarSingal.AddListener(startGenerateStar);
            stars = new GameObject[starRange.Length];
        }

        protected override void OnUnRegister()
        {
            mGenerateStarSingal.RemoveListener(startGenerateStar);
            base.OnUnRegister();
        }

        private void startGenerateStar(int count, int value)
        {
            StartCoroutine(GenerateArrayStar(count, value));
        }

        private void DestoryAllStar()
        {
            // Started by name, so the coroutine can also be stopped by name.
            StartCoroutine("DestoryStar");
        }

        private IEnumerator GenerateStar(int count, int value)
        {
            float randomX = 0;

            for (int i = 0; i < count; i++)
            {
                GameObject star = Instantiate(Resources.Load(starPerfabName, typeof(GameObject))) as GameObject;
                star.transform.SetParent(GameObject.Find(ParentGameObjectName).transform);
                // The third star onward is marked isLeft and, outside Clinic, mirrored by a 180°
                // turn about y.
                if (i > 1)
                {
                    star.transform.Find("Gold").GetComponent<GameRestaurantGoldMoveView>().isLeft = true;

                    if (mGameData.CurSceneID != GameSceneID.Clinic)
                    {
                        star.transform.localEulerAngles = new Vector3(0, 180, 0);
                        star.transform.Find("Gold").localEulerAngles = new Vector3(0, 180, 0);
                    }
                }

                star.transform.Find("Gold").GetComponent<GameRestaurantGoldMoveView>().value = value;
                randomX = UnityEngine.Random.Range( starRange[i].x, starRange[i].y);
                star.transform.localPosition = new Vector3(randomX, y, 0f);
                star.transform.localScale = Vector3.one;
                star.transform.SetAsLastSibling();
                // Each spawn waits a random 0.4–0.61 s before the next.
                float time = UnityEngine.Random.Range(0.4f, 0.61f);
                stars[i] = star;
                yield return new WaitForSeconds(time);
            }
        }

        /// <summary>
        /// If count divides value evenly, each star gets the same share. Otherwise the first
        /// count-1 stars get value/(count-1) and the last gets the remainder, which still sums to
        /// value. Example: 10 over 3 gives 5, 5, 0; 10 over 4 gives 3, 3, 3, 1; 9 over 3 gives 3
        /// each.
        /// </summary>
        private IEnumerator GenerateArrayStar(int count, int value)
        {
            int[] valueArr = new int[count];

            if (value % count == 0)
            {
                StartCoroutine(GenerateStar(count, value / count));
                yield break;
            }

          
            for (int i = 0; i < count - 1;i++)
            {
                valueArr[i] =  value/ (count - 1) ;
            }

            valueArr[count - 1] = value % (count - 1);
            float randomX = 0;

            for (int i = 0; i < count; i++)
            {
                GameObject star = Instantiate(Resources.Load(starPerfabName, typeof(GameObject))) as GameObject;
                star.transform.SetParent(GameObject.Find(ParentGameObjectName).transform);
                if (i > 1)
                {
                    star.transform.Find("Gold").GetComponent<GameRestaurantGoldMoveView>().isLeft = true;

                    if (mGameData.CurSceneID != GameSceneID.Clinic)
                    {
                        star.transform.localEulerAngles = new Vector3(0, 180, 0);
                        star.transform.Find("Gold").localEulerAngles = new Vector3(0, 180, 0);
                    }
                }

                star.transform.Find("Gold").GetComponent<GameRestaurantGoldMoveView>().value = valueArr[i];
                randomX = UnityEngine.Random.Range(starRange[i].x, starRange[i].y);
                star.transform.localPosition = new Vector3(randomX, y, 0f);
                star.transform.localScale = Vector3.one;
                star.transform.SetAsLastSibling();
                float time = UnityEngine.Random.Range(0.4f, 0.61f);
                stars[i] = star;
                yield return new WaitForSeconds(time);
            }
        }

        private IEnumerator DestoryStar()
        {
            // Walks every slot with a random pause before each and sends any star still present to
            // its target; empty slots are skipped.
            for (int i = 0; i < starRange.Length;i++)
            {
                float time = UnityEngine.Random.Range(0.4f, 0.61f);
                yield return new WaitForSeconds(time);
                if (stars[i] != null)
                {
                    stars[i].GetComponentInChildren<GameRestaurantGoldMoveView>().FlyToTarget();
                }
            }
        }
    }

    public class GenerateStarSingal : strange.extensions.signal.impl.Signal<int,int> { }

    public class DestoryStarSingal : strange.extensions.signal.impl.Signal { }
}
