/*
 * Moves the rigidbody at 3 units per second from the input axes and keeps health within
 * 0..maxHealth. After any damage, further damage is ignored for timeInvincible seconds, while
 * healing always applies.
 */
using UnityEngine;

public class RubyController : MonoBehaviour
{
    public int maxHealth = 5;
    
    public int health
    {
        get { return currentHealth; }
    }		
    
    int currentHealth;
    
    public float timeInvincible = 2.0f;
    
    Rigidbody2D rigidBody2D;
    bool isInvincible;
    float invincibleTimer;
    // Start is called before the first frame update
    void Start()
    {
        rigidBody2D = GetComponent<Rigidbody2D>();
        currentHealth = maxHealth;
    }

    // Update is called once per frame
    void Update()
    {

        float horizontal = Input.GetAxis("Horizontal");
        float vertical = Input.GetAxis("Vertical");

        Vector2 position = rigidBody2D.position;

        position.x = position.x + 3.0f * horizontal * Time.deltaTime;
        position.y = position.y + 3.0f * vertical * Time.deltaTime;

        rigidBody2D.MovePosition(position);

        if (isInvincible)
        {
            invincibleTimer -= Time.deltaTime;
            // Example: with 2.0 s set, the flag clears on the first frame after the timer passes
            // zero.
            if (invincibleTimer < 0)
            {
                isInvincible = false;
            }
        }
    }
    
    public void ChangeHealth(int amount)
    {
        if(amount < 0)
        {
            if (isInvincible)
            {
                return;
            }
			
            isInvincible = true;
            invincibleTimer = timeInvincible;
        }
	
        // The clamp keeps health in range, so at 5 of 5 a heal of +1 leaves 5, and at 0 damage
        // leaves 0.
        currentHealth = Mathf.Clamp(currentHealth + amount, 0, maxHealth);
        Debug.Log(currentHealth + "/" + maxHealth);
    }
}
