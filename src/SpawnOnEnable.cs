/*
 * Creates a child copy of a prefab each time the component is enabled and destroys that copy when
 * it is disabled, so each enable gets a fresh copy.
 */
using UnityEngine;

namespace VH
{
    public class SpawnOnEnable : MonoBehaviour
    {
        [SerializeField]
        private GameObject objectToSpawn;

        private GameObject spawnedObject;

        private void OnEnable()
        {
            spawnedObject = Instantiate(objectToSpawn, transform);
        }

        private void OnDisable()
        {
            if (spawnedObject != null)
            {
                Destroy(spawnedObject);
            }
        }
    }
}
