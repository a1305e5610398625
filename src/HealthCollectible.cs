/*
 * Restores one health point to a RubyController entering its trigger and then destroys itself, but
 * only while that controller is below maxHealth; otherwise the pickup stays.
 */
using UnityEngine;

public class HealthCollectible : MonoBehaviour
{
    public Sprite GetSprite
    {
        get { return (GetComponent<SpriteRenderer>().sprite); }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        RubyController controller = other.GetComponent<RubyController>();
        if (controller != null)
        {
            if (controller.health < controller.maxHealth)
            {

                controller.ChangeHealth(1);
                Destroy(gameObject);
            }
        }
    }
}
