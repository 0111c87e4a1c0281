/*
 * Drives a melee enemy that finds the Player-tagged object once at start. On each physics step it
 * either counts down a stun or advances an attack cooldown and a wind-up that must be spent in
 * range, and then turns its sprite toward the player. Hits arriving through IDamageable lower its
 * health and set the stun. A lethal hit credits droppedGold and a kill counter to the shared
 * GameManager, advances the floor for a boss, and destroys the object.
 */
using UnityEngine;

public class BasicEnemy : MonoBehaviour, IDamageable
{

    /// <summary>
    /// Checked before isMiniBoss in Die, so an enemy flagged as both counts only as a boss.
    /// </summary>
    public bool isBoss;
    public bool isMiniBoss;
    [Header("Stats")]
    public int maxHealth = 100;
    public int droppedGold = 15;

    [Header("Attack Settings")]
    public int damage = 20;
    public float knockbackForce = 1.5f;
    public float attackCooldown = 1.5f;
    public float attackStartup = 0.5f;
    public float attackRange = 1f;
    public float inflictedStun = 1f;

    private GameObject player;
    private PlayerController pc;

    private int currentHealth;
    private Rigidbody2D rb;
    private SpriteRenderer sprite;

    /// <summary>
    /// Physics time gathered since the last attack; it keeps growing while the player is out of
    /// range.
    /// </summary>
    private float attackTimeCounter;
    /// <summary>
    /// Wind-up time spent in range; it drops to zero whenever the player leaves attackRange, so the
    /// startup must be spent without a break.
    /// </summary>
    private float attackTime;

    private float stunTimer;
    private bool isDead;

    private void Start()
    {
        // If no Player-tagged object exists at this point, player and pc stay null and FixedUpdate
        // returns early for this enemy's whole lifetime.
        GameObject pl = GameObject.FindGameObjectWithTag("Player");
        if (pl != null)
        {
            player = pl;
            pc = pl.GetComponent<PlayerController>();
        }
        currentHealth = maxHealth;
        rb = GetComponent<Rigidbody2D>();
        sprite = GetComponent<SpriteRenderer>();
    }

    void FixedUpdate()
    {
        if (isDead) return;
        if (player == null) return;
        if (pc == null) return;

        // While the player is dead, the stun and attack timers freeze but the sprite still turns.
        if (!pc.isDead)
        {
            // --- STUN KONTROLÜ ---
            if (stunTimer <= 0f)
            {
                HandleAttack();
            }
            else
            {
                // HandleAttack is skipped while stunned, so the cooldown does not advance during a
                // stun.
                stunTimer -= Time.fixedDeltaTime;
            }
        }

        UpdateDirection();
    }

    private void HandleAttack()
    {
        // Cooldown update
        attackTimeCounter += Time.fixedDeltaTime;
        // With the defaults, an attack comes at least 1.5 s after the previous one, followed by
        // 0.5 s spent without a break within 1 unit.
        if (attackTimeCounter < attackCooldown) return;

        // If not in range reset startup timer and return
        float dist = Vector2.Distance(transform.position, player.transform.position);
        if (dist > attackRange)
        {
            attackTime = 0f;
            return;
        }

        // Startup update
        attackTime += Time.fixedDeltaTime;

        // Attack if startup over
        if (attackTime >= attackStartup)
        {
            attackTime = 0f;
            attackTimeCounter = 0f;
            Attack();
        }
    }

    private void Attack()
    {
        if (player == null) return;

        IDamageable target = player.GetComponent<IDamageable>();
        if (target == null) return;

        // Pushes from this enemy toward the player with length knockbackForce; it is zero if both
        // are at the same position.
        Vector2 knockback = (player.transform.position - transform.position).normalized * knockbackForce;
        target.Damage(damage, knockback, inflictedStun);
    }

    public void Damage(int damage, Vector2 knockback, float stunTime)
    {
        if (isDead) return;

        currentHealth -= damage;

        if (currentHealth <= 0)
        {
            Die();
            return;
        }
        // Each hit that is not lethal replaces stunTimer rather than adding to it, so a shorter
        // stun can cut a longer one short.
        stunTimer = stunTime;
    }


    void Die()
    {
        if (isDead) return;


        isDead = true;
        // Gold and the boss count are updated before NextFloor reloads the level scene.
        if (isBoss && GameManager.Instance != null)
        {
            GameManager.Instance.gold += droppedGold;
            Debug.Log("Boss defeated → Next floor");
            GameManager.Instance.bossesKilled++;
            GameManager.Instance.NextFloor();
        }
        else if (GameManager.Instance != null)
        {
            GameManager.Instance.gold += droppedGold;
            if (isMiniBoss)
            {
                GameManager.Instance.miniBossesKilled++;
            }
            else
            {
                GameManager.Instance.enemiesKilled++;
            }
        }

        Destroy(gameObject);
    }

    private void UpdateDirection()
    {

        if (player == null || sprite == null) return;

        Vector2 direction = (player.transform.position - transform.position).normalized;

        // flipX is set only when the player is strictly to the right; at equal x it is cleared.
        sprite.flipX = direction.x > 0f;
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.DrawWireSphere(transform.position, attackRange);
    }
}
