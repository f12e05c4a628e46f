/*
 * In Awake it sets its own isActive flag, destroying its GameObject instead if that flag is
 * already set. It also exposes an array of GameObjects.
 */
using UnityEngine;

namespace Manager
{
    public class Manager : MonoBehaviour
    {
        public GameObject[] main;
        bool isActive;

        void Awake()
        {
            if (isActive)
            {
                Destroy(gameObject);
                return;
            }

            isActive = true;
        }
    }
}
