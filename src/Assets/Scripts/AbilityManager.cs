/*
 * Lets the player trigger one chosen ability with Q, then blocks reuse for a 30-second cooldown
 * counted down each frame. TryUseAbility checks the choice and the timer, UseAbility dispatches by
 * type, and timed effects run as coroutines that change the PlayerController on the same object
 * and undo the change after a delay.
 */
using UnityEngine;

public class AbilityManager : MonoBehaviour
{
    public enum AbilityType
    {
        None,
        Berserk,
        Shield,
        Heal
    }

    private PlayerController playerController;

    public AbilityType currentAbility;
    private float cooldown = 30f; // 30 seconds cooldown
    /// <summary>
    /// Seconds left before Q works again; zero or less means ready.
    /// </summary>
    private float timer;


    void Start()
    {
        playerController = GetComponent<PlayerController>();
    }

    void Update()
    {
        // Cooldown azalt
        if (timer > 0)
        {
            timer -= Time.deltaTime;
        }

        // Ability kullanımı
        if (Input.GetKeyDown(KeyCode.Q))
        {
            TryUseAbility();
        }
    }

    public void SetAbility(AbilityType type)
    {
       
        currentAbility = type;
    }

    void TryUseAbility()
    {
        // Choosing None returns before the timer is set, so no cooldown is spent.
        if (currentAbility == AbilityType.None) return;
        if (timer > 0) return;

        UseAbility();
        timer = cooldown;
    }

    void UseAbility()
    {
        Debug.Log("Ability used");
        switch (currentAbility)
        {
            case AbilityType.Berserk:
                Berserk();
                break;

            case AbilityType.Shield:
                Shield();
                break;

            case AbilityType.Heal:
                Heal();
                break;
        }
    }

    void Berserk()
    {
        StartCoroutine(BerserkRoutine());
    }

    System.Collections.IEnumerator BerserkRoutine()
    {
        
        float extraSpeed = 10f;
        int extraDamage = 50;

        // The bonus is undone by subtracting the same amounts rather than restoring saved values;
        // e.g. speed 5 becomes 15 for 10 seconds, then 5 again.
        playerController.speed += extraSpeed;
        playerController.damage += extraDamage;

        yield return new WaitForSeconds(10f);

        playerController.speed -= extraSpeed;
        playerController.damage -= extraDamage;
    }

    void Shield()
    {
        StartCoroutine(ShieldRoutine());
    }

    System.Collections.IEnumerator ShieldRoutine()
    {
        playerController.invincible = true;

        yield return new WaitForSeconds(2f);

        playerController.invincible = false;
    }

    public void Heal()
    {
        playerController.Heal(30);
    }
}
