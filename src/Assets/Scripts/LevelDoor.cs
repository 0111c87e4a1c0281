/*
 * Loads the configured scene as soon as any 2D collider enters this trigger.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelDoor : MonoBehaviour
{
    [SerializeField] private string scene = "LevelScene";

    private void OnTriggerEnter2D(Collider2D collision)
    {
        SceneManager.LoadScene(scene);
    }
}
