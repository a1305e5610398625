using UnityEngine;

public class Spikes : MonoBehaviour
{
    /// <summary>
    /// The parameter is the entering collider, not the spikes; damage each physics step is limited
    /// by the invincibility window.
    /// </summary>
    void OnTriggerStay2D(Collider2D spikes)
    {
        RubyController controller = spikes.GetComponent<RubyController>();

        if (controller != null && controller.health > 0)
        {
            controller.ChangeHealth(-1);
        }
    }
}
