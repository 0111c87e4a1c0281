/*
 * Game-over button handlers that forward retry, hub and menu choices to the GameManager singleton.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameOverFuncs : MonoBehaviour
{
    public void Retry()
    {
        GameManager.Instance.StartNewRun();
    }

    public void ToTheHub()
    {
        GameManager.Instance.GoToHub();
    }

    public void ToTheMenu()
    {
        GameManager.Instance.GoToMenu();
    }
}
