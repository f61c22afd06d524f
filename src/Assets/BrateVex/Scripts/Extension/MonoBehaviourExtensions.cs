using UnityEngine;

namespace Assets.BrateVex.Scripts.Extension
{
    public static class MonoBehaviourExtensions
    {
        /// <summary>
        /// Created with Instantiate, not the pool, at the behaviour's position, and activated with
        /// its direct children in case the prefab was stored inactive.
        /// </summary>
        public static void SpawnParticle(this MonoBehaviour behaviour, GameObject particleGameObject)
        {
            var particle = Object.Instantiate(particleGameObject, behaviour.transform.position, Quaternion.identity);
            particle.SetActive(true);
            for (int i = 0; i < particle.transform.childCount; i++)
            {
                particle.transform.GetChild(i).gameObject.SetActive(true);
            }
        }
    }
}
