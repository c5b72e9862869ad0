/*
 * In the dead world only, a player entering this trigger keeps its horizontal speed, is launched
 * upward at 25, and the pickup is destroyed.
 */
using UnityEngine;

public class Bonus : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D col)
    {
        if (!WorldManager.IsAlive() && col.gameObject.CompareTag("Player"))
        {
            col.attachedRigidbody.velocity = new Vector2(col.attachedRigidbody.velocity.x, 25);
            Destroy(gameObject);
        }
    }
}
