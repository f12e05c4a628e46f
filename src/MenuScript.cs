using UnityEngine;

public class MenuScript : MonoBehaviour
{
    // Start is called before the first frame update
    private void Start()
    {
        // AudioManager sets instance in Awake, so it must already exist when this Start runs.
        AudioManager.instance.PlaymenuMusic();
    }

    // Update is called once per frame
    private void Update()
    {

    }
}
