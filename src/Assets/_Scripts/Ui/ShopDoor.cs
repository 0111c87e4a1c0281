/*
 * Loads the scene named in the serialized field as soon as any 2D collider, of any tag or layer,
 * enters this object's trigger.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ShopDoor : MonoBehaviour
{
    [SerializeField] private string scene = "SoulShop";

    private void OnTriggerEnter2D(Collider2D collision)
    {
        SceneManager.LoadScene(scene);
    }
}
