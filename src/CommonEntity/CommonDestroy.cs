/*
 * Moves a spawned object by a random offset and a random turn about z on Start; CommonDestroyFuc
 * removes it.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace CommonEntity
{
    public class CommonDestroy:MonoBehaviour
    {
        private void Start()
        {
            // Random.Range with int arguments excludes its maximum, so the turn is a whole number
            // from 0 to 89 degrees.
            float randRotate = Random.Range(0, 90);
            float randTransX = Random.Range(-0.5f, 0.5f);
            // The y offset is never positive, so the object only drops or stays level.
            float randTransY = Random.Range(-0.8f, 0f);
            transform.position = new Vector3(transform.position.x + randTransX, transform.position.y + randTransY, 0);
            // The debris turns randRotate degrees about z.
            transform.rotation = Quaternion.Euler(transform.eulerAngles.x, transform.eulerAngles.y, randRotate);
        }

        private void CommonDestroyFuc()
        {
            Destroy(gameObject);
        }
    }
}
