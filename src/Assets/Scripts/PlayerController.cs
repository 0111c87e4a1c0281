/*
 * Runs the player: each frame it aims toward the mouse, and each physics step it moves from axis
 * input and swings a melee attack on cooldown unless stunned. Start adds health and speed upgrade
 * bonuses and applies the selected weapon through GameManager before filling health. Hits from
 * elsewhere arrive through Damage, which applies knockback and stun, and at zero health Die ends
 * the run and removes the player.
 */
using UnityEngine;

public class PlayerController : MonoBehaviour, IDamageable
{
    [SerializeField] private int maxHealth = 100;
    public float speed = 5f;
    public int damage = 40;
    public float attackCooldown = 1.5f;
    public float attackRange = 1f;
    [SerializeField] private float inflictedStun = 1f;

    private int currentHealth;

    public bool isDead;
    public bool invincible;
    private float stunTimer;
    
    [Header("Attack Settings")]
    public string weapon;
    [SerializeField] private LayerMask attackableLayer;
    private Rigidbody2D rb;
    private SpriteRenderer sprite;
    private Animator animator;
    private Vector2 moveInput;
    private Vector2 direction;
    /// <summary>
    /// Starts at zero, so the first swing is possible only after attackCooldown seconds of
    /// unstunned physics time.
    /// </summary>
    private float attackTimeCounter;

    [SerializeField] 
    private GameObject gameOverCanvas;
    
    private void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        animator = GetComponent<Animator>();
        sprite = GetComponent<SpriteRenderer>();
        if (GameManager.Instance != null)
        {
            maxHealth += GameManager.Instance.GetBonus(GameManager.UpgradeType.HP);
            speed += GameManager.Instance.GetBonus(GameManager.UpgradeType.Speed);
            GameManager.Instance.GetWeapon(this, GameManager.Instance.weapon);
        }
        // Set after the bonus so the player starts at the upgraded maximum.
        currentHealth = maxHealth;
    }

    private void Update()
    {
        GetDirection();
    }

    private void FixedUpdate()
    {
        if (stunTimer <= 0f)
        {
            HandleMovement();
            HandleAttack();
        }
        else
        {
            // While stunned neither movement nor attack runs, so velocity is not rewritten and a
            // knockback impulse carries the body.
            stunTimer -= Time.fixedDeltaTime;
        }

    }
    
    public void Heal(int amount) 
    {
        currentHealth += amount;
    }

    private void GetDirection()
    {
        // Direction
        // mouse position
        Vector3 mouseScreenPos = Input.mousePosition;

        // character position to screen
        mouseScreenPos.z = Camera.main.WorldToScreenPoint(transform.position).z;

        // mouse position to world
        Vector3 mouseWorldPos = Camera.main.ScreenToWorldPoint(mouseScreenPos);

        // attack direction
        direction = (mouseWorldPos - transform.position).normalized;
        // Giving the mouse point the player's screen depth makes ScreenToWorldPoint land on the
        // player's plane; the sprite faces left whenever the mouse is left of the player.
        sprite.flipX = direction.x < 0f;
    }

    private void HandleMovement()
    {
        moveInput.x = Input.GetAxisRaw("Horizontal");
        moveInput.y = Input.GetAxisRaw("Vertical");
        // Normalising keeps diagonal input at straight-line speed, e.g. (1,1) becomes about
        // (0.71,0.71).
        moveInput.Normalize();
        if (moveInput.x != 0 || moveInput.y != 0)
        {
            animator.SetBool("isMoving", true);
        }
        else if (animator.GetBool("isMoving") && moveInput.x == 0 && moveInput.y == 0)
        {
            animator.SetBool("isMoving", false);
        }

        rb.linearVelocity = moveInput * speed;
    }

    private void HandleAttack()
    {
        // if left click AND cooldown is over 
        if (Input.GetMouseButton(0) && attackTimeCounter >= attackCooldown && weapon != "None")
        {
            // A weapon named None never attacks; otherwise holding the button attacks again each
            // time the counter reaches attackCooldown.
            attackTimeCounter = 0f;
            Attack();
        }
        
        // Start Cooldown
        attackTimeCounter += Time.fixedDeltaTime;
    }

    private void Attack()
    {
        // The weapon string doubles as the animator trigger name. The hit circle has radius
        // attackRange and is centred attackRange toward the mouse, so with range 1 it covers from
        // the player out to 2 units.
        animator.SetTrigger(weapon);
        // From player position to the direction, in how far, in what radius to attack
        Collider2D[] hits = Physics2D.OverlapCircleAll((Vector2)transform.position + direction * attackRange, attackRange, attackableLayer);

        foreach (Collider2D hit in hits)
        {
            IDamageable target = hit.gameObject.GetComponent<IDamageable>();
            if (target != null)
            {
                // Make sure there will be no knockback
                target.Damage(damage, Vector2.zero, inflictedStun);
            }
        }
    }

    public void Damage(int damage, Vector2 knockback, float stunTime)
    {
        // Shield sets invincible, so hits during it do nothing.
        if (isDead || invincible) return;
        currentHealth -= damage;

        if (currentHealth <= 0)
        {
            Die();
            return;
        }

        if (rb != null)
        {
            rb.AddForce(knockback, ForceMode2D.Impulse);
        }

        // A surviving hit replaces any remaining stun with the new duration rather than adding to
        // it.
        stunTimer = stunTime;
    }

    void Die()
    {
        if (isDead) return;

        isDead = true;
        Debug.Log("You died, game over");
        
        
        
        // GameManager kontrolü
        if (GameManager.Instance != null)
        {
            // The canvas is shown only when a GameManager exists.
            GameManager.Instance.EndRun();
            gameOverCanvas.SetActive(true);
            
        }

        // Oyuncuyu engellemek için:
        PlayerController pc = GetComponent<PlayerController>();
        if (pc != null)
            pc.enabled = false;      // Hareketi durdur

        // Collider'ı kapat
        Collider2D col = GetComponent<Collider2D>();
        if (col != null)
            col.enabled = false;     // Artık fizik almasın
        
        // Disabling this component and the collider stops input and further hits during the 0.1
        // second before the object is destroyed.
        Destroy(gameObject, 0.1f);
    }

    // Debug Attack Radius
    private void OnDrawGizmos()
    {
        Gizmos.DrawWireSphere(new Vector2(transform.position.x + direction.x, transform.position.y + direction.y), attackRange);
    }
}
