/*
 * A purchasable pickup. While a collider is inside its trigger, the popup shows and pressing E
 * tries a purchase. TryBuy takes the cost from the GameManager gold and turns Random into a
 * concrete reward. It then applies the reward through GiveReward and destroys the item. Start must
 * find the object named Player first, because the rewards go through it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ShopItem : MonoBehaviour
{
    [Header("Item Info")]
    public int cost = 50;
    public enum RewardType
    {
        Kilic,Balta,Mizrak,Health,Berserk,Shield,Heal,Random
    }
    public RewardType reward;
    [Header("UI")]
    public GameObject popup;  
    /// <summary>
    /// Set only by the trigger callbacks. While it is false, Update ignores the E key.
    /// </summary>
    [SerializeField] private bool playerInRange;
    private GameObject player;
    PlayerController playerController;

    /// <summary>
    /// Health restored by the Health reward; no other reward reads it.
    /// </summary>
    public int amount = 50;




    private void Start()
    {
        if (popup != null)
        {
            popup.SetActive(false);
        }
        // Both references are cached once here, and GiveReward uses them on every purchase.
        player = GameObject.Find("Player");
        playerController = player.GetComponent<PlayerController>();
    }

    private void Update()
    {
        if (!playerInRange) return;

        if (Input.GetKeyDown(KeyCode.E))
        {
            TryBuy();
        }
    }

    void TryBuy()
    {
        // A cost equal to the current gold is accepted and leaves exactly zero.
        if (GameManager.Instance.gold < cost)
        {
            Debug.Log("Not enough gold!");
            return;
        }

        GameManager.Instance.gold -= cost;

        // GiveRandom overwrites reward before GiveReward runs, so the switch sees the chosen
        // concrete type. Random itself would only reach the empty default case.
        if (reward == RewardType.Random) { GiveRandom(); }
        GiveReward();

        // Each item can be bought once.
        Destroy(gameObject);
    }

    void GiveReward()
    {
        // Random, and any value without a case, falls to default and grants nothing.
        switch (reward)
        {
            default:
                break;
            case RewardType.Kilic:
                GameManager.Instance.GetWeapon(playerController, "Kilic");
                break;
            case RewardType.Balta:
                GameManager.Instance.GetWeapon(playerController, "Balta");
                break;
            case RewardType.Mizrak:
                GameManager.Instance.GetWeapon(playerController, "Mizrak");
                break;
            case RewardType.Health:
                playerController.Heal(amount);
                break;
            case RewardType.Berserk:
                player.GetComponent<AbilityManager>().SetAbility(AbilityManager.AbilityType.Berserk);
                break;
            case RewardType.Shield:
                player.GetComponent<AbilityManager>().SetAbility(AbilityManager.AbilityType.Shield);
                break;
            case RewardType.Heal:
                player.GetComponent<AbilityManager>().SetAbility(AbilityManager.AbilityType.Heal);
                break;
        }
    }

    /// <summary>
    /// The integer Random.Range excludes its upper bound, so 0 to 6 covers all seven entries.
    /// Random is not in the list, so the result is always concrete. For example, 3 picks Heal (an
    /// ability), not Health.
    /// </summary>
    void GiveRandom()
    {
        //Kılıç, Balta, Mızrak, Can, Berserk, Shield, Heal
        reward = (new List<RewardType>
        {
                RewardType.Kilic,      
                RewardType.Balta,     
                RewardType.Mizrak,        
                RewardType.Heal,
                RewardType.Health,
                RewardType.Berserk,
                RewardType.Shield
        })[Random.Range(0, 7)];
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        // Any collider entering enables buying; the tag is not checked here.
        playerInRange = true;
        if (popup != null)
        {
            popup.SetActive(true);     // placeholder görünsün
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        playerInRange = false;
        if (popup != null)
        {
            popup.SetActive(false);    // placeholder kaybolsun
        }
    }

}
