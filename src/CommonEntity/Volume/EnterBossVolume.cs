/*
 * When the player enters this trigger, loads the next scene in build order. Once loading
 * completes, it moves the Player-tagged object to the PlayerStart-tagged object.
 */
using Unit.Player;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace CommonEntity.Volume
{
    public class EnterBossVolume:MonoBehaviour
    {
       private BoxCollider2D _collider2D;
       private void Awake()
       {
          _collider2D = GetComponent<BoxCollider2D>();
          _collider2D.isTrigger = true;
       }
       private void OnTriggerEnter2D(Collider2D other)
       {
          if (other.transform.GetComponent<Player>() != null)
          {
             // buildIndex + 1 needs the target scene to follow the current one in the build list.
             var loading = SceneManager.LoadSceneAsync(SceneManager.GetActiveScene().buildIndex+1);
             loading.completed += operation =>
             {
                // Both tags are looked up after loading, so both objects must exist in the loaded
                // scene.
                GameObject.FindWithTag("Player").transform.position = GameObject.FindWithTag("PlayerStart").transform.position;
             };
          }
       }

    }
}
