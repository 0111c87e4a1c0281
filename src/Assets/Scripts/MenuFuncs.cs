/*
 * Menu button handlers forwarding retry, hub and menu requests to the GameManager singleton.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuFuncs : MonoBehaviour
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
