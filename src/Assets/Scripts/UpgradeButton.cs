/*
 * Shows an upgrade's next cost and enables its button only when affordable, refreshing every frame
 * so gold changes made elsewhere show at once.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UpgradeButton : MonoBehaviour
{
    public GameManager.UpgradeType type;
    public Button button;
    public TextMeshProUGUI titleText;

    void Start()
    {
        Refresh();
    }

    void Update()
    {
        Refresh();
    }

    public void Buy()
    {
        if (GameManager.Instance.BuyUpgrade(type))
        {
            Refresh();
        }
    }

    void Refresh()
    {
        var gm = GameManager.Instance;

        int next = gm.GetNextCost(type);

        // gold liste sonu
        if (next < 0)
        {
            // A negative cost marks the upgrade as maxed, so the label shows MAX and the button
            // stays disabled.
            titleText.text = $"{type} (MAX)";
            button.interactable = false;
            return;
        }

        titleText.text = $"{type} ({next})";
        button.interactable = gm.CanAfford(type);
    }
}
