/*
 * Toggles a pause panel with Escape by freezing Time.timeScale, and offers retry, hub, menu and
 * quit actions that each unpause before acting. Start calls Resume so every scene begins running
 * with the panel hidden.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PauseMenu : MonoBehaviour
{
    public GameObject panel;

    public Button retryButton;
    public Button hubButton;
    public Button menuButton;

    [Header("Scene Names")]
    public string hubScene = "MainEnterance";
    public string menuScene = "MainMenu";

    private bool isPaused;

    void Start()
    {
        Resume();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (isPaused) Resume();
            else Pause();
        }
    }

    void Pause()
    {
        UpdateButtons();
        panel.SetActive(true);
        Time.timeScale = 0f;
        isPaused = true;
    }

    public void Resume()
    {
        panel.SetActive(false);
        Time.timeScale = 1f;
        isPaused = false;
    }

    void UpdateButtons()
    {
        string current = SceneManager.GetActiveScene().name;

        // Retry is offered only outside the hub and menu scenes; e.g. in the hub, retry and hub
        // are disabled and only menu stays clickable.
        retryButton.interactable = (current != hubScene && current != menuScene);
        hubButton.interactable   = (current != hubScene);
        menuButton.interactable  = (current != menuScene);
    }

    public void Retry()
    {
        // Time.timeScale is global and survives scene loads, so resuming first keeps the next
        // scene from starting frozen.
        Resume();
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    public void ToHub()
    {
        Resume();
        SceneManager.LoadScene(hubScene);
    }

    public void ToMenu()
    {
        Resume();
        SceneManager.LoadScene(menuScene);
    }

    public void Quit()
    {
        Resume();
        Application.Quit();
    }
}
