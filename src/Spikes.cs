using UnityEngine;

public class Spikes : MonoBehaviour
{
    /// <summary>
    /// Damage each physics step is limited by the invincibility window.
    /// </summary>
    void OnTriggerStay2D(Collider2D other)
    {
        RubyController controller = other.GetComponent<RubyController>();

        if (controller != null && controller.health > 0)
        {
            controller.ChangeHealth(-1);
        }
    }
}
