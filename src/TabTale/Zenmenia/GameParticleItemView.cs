/*
 * Destroys its own object once the attached particle system has finished playing; objects without
 * a particle system are left alone.
 */
using UnityEngine;

namespace TabTale.Zenmenia
{
    public class GameParticleItemView : MonoBehaviour
    {
        void Update()
        {
            if (this.gameObject.GetComponent<ParticleSystem>() == null)
            {
                return;
            }
            if (!this.gameObject.GetComponent<ParticleSystem>().IsAlive())
            {
                GameObject.Destroy(this.gameObject);
            }
        }
    }
}
