/*
 * Keeps a Global-tagged object alive across scene loads. In Awake, if more than one Global-tagged
 * object exists, this one destroys itself; otherwise it is marked DontDestroyOnLoad.
 */
using UnityEngine;

namespace Manager
{
    public class Persistent: MonoBehaviour
    {
        private void Awake()
        {
            var globals = GameObject.FindGameObjectsWithTag("Global");
            if(globals.Length > 1)
            {
                Destroy(gameObject);
            }
            else
                DontDestroyOnLoad(gameObject);
        }
    }
}
