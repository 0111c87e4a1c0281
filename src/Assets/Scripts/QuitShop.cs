/*
 * Leaves the shop by sending the player back to the hub through GameManager.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class QuitShop : MonoBehaviour
{
    public void Quit()
    {
        GameManager.Instance.GoToHub();
    }
}
