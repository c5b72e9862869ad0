/*
 * Drives the player each frame: horizontal speed comes from input, jumps happen only when
 * grounded, and a vertical wrap-around between the bottom and top limits switches WorldManager
 * between dead and alive.
 */
using UnityEngine;

public class CharacterController : MonoBehaviour
{
    [SerializeField] private float speed;
    [SerializeField] private float jumpForce;
    [SerializeField] private LayerMask groundLayer;
    [SerializeField] private Transform groundCheck;
    [SerializeField] private float botomDeath;
    [SerializeField] private float repopTop;
    [SerializeField] private AudioSource audio;
    [SerializeField] private AudioClip jumpAliveSound;
    [SerializeField] private AudioClip jumpDeadSound;

    private Rigidbody2D rb;
    // Start is called before the first frame update
    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
    }

    // Update is called once per frame
    void Update()
    {
        // Requiring no upward speed stops a second jump while the body is still rising through the
        // ground check.
        var isGrounded = Physics2D.OverlapCircle(groundCheck.position, 0.05F, groundLayer) && rb.velocity.y <= 0;
        var x = Input.GetAxis("Horizontal") * speed;

        
        // Only x is overwritten, so vertical speed set by physics or by pickups such as Bonus is
        // kept.
        rb.velocity = new Vector2(x, rb.velocity.y);

        if (isGrounded && Input.GetAxis("Jump") > 0)
        {
            // Dead jumps use two thirds of the force, so 15 becomes 10.
            rb.velocity = new Vector2(rb.velocity.x, WorldManager.IsAlive() ? jumpForce : jumpForce/1.5f);
            audio.clip = WorldManager.IsAlive() ? jumpAliveSound : jumpDeadSound;
            audio.Play();
        }

        // Falling below botomDeath drops the player into the dead world from the top, and rising
        // above repopTop brings them back to the living world at the bottom. Each teleport lands
        // exactly on the other limit, so the opposite check cannot fire in the same frame.
        if (transform.position.y < botomDeath)
        {
            transform.position = new Vector3(transform.position.x, repopTop, transform.position.z); 
            WorldManager.instance.ChangeToDead();
        }

        if (transform.position.y > repopTop)
        {
            transform.position = new Vector3(transform.position.x, botomDeath, transform.position.z); 
            WorldManager.instance.ChangeToAlive();
        }
    }
}
