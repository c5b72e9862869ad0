/*
 * Carries a dead player back to the living world through a two-door elevator. Entering the trigger
 * in the dead world starts one coroutine that disables the player's controller and slides the
 * player onto a placeholder. The doors then open and close, the world switches while the player is
 * hidden, and the doors open and close again. Control is then re-enabled, and this object moves to
 * y -8 and destroys itself. Every movement uses MoveTowards with the same step, paced by
 * WaitForSeconds.
 */
using System.Collections;
using UnityEngine;

public class ElevatorBonus : MonoBehaviour
{
    /// <summary>
    /// Distance moved per step by every loop below; a smaller value slows every phase.
    /// </summary>
    private float _maxDeltaDistance = 0.015f;
    [SerializeField] private Transform playerPlaceholder;
    [SerializeField] private GameObject elevatorLeft;
    [SerializeField] private GameObject elevatorRight;
    [SerializeField] private Transform placeholderLeftOpen;
    [SerializeField] private Transform placeholderRightOpen;
    private void OnTriggerEnter2D(Collider2D col)
    {
        if (!WorldManager.IsAlive() && col.gameObject.CompareTag("Player"))
        {
            col.attachedRigidbody.velocity = new Vector2(0, 0);
            StartCoroutine(ElevationAnimation(col.gameObject, col.attachedRigidbody));
        }
    }

    private IEnumerator ElevationAnimation(GameObject player, Rigidbody2D rb)
    {
        CharacterController cc = player.GetComponent<CharacterController>();
        // Disabling the controller stops its Update from overwriting velocity from input and from
        // running its wrap-around checks while this script moves the player.
        cc.enabled = false;
        //Coté mvt joueur
        rb.velocity = new Vector2(0, 0);
        // Stops within 0.1 rather than at exact equality; at 0.015 per 0.01 s, a 1.5 unit slide
        // takes at least 100 steps.
        while (Vector3.Distance(player.transform.position, playerPlaceholder.transform.position) > .1)
        {
            player.transform.position = Vector3.MoveTowards(player.transform.position, playerPlaceholder.transform.position, _maxDeltaDistance);
            yield return new WaitForSeconds(0.01f);
        }
        rb.velocity = new Vector2(0, 0);
        
        //Coté mvt ascenseur (ouvrir)
        var leftClose = elevatorLeft.transform.position;
        // Closed positions are recorded before opening so that the close loops return the doors
        // there.
        var rightClose = elevatorRight.transform.position;
        // Loops until both doors arrive. MoveTowards lands exactly on its target and Unity's
        // Vector3 comparison is approximate, so the loop ends.
        while (elevatorLeft.transform.position != placeholderLeftOpen.position || elevatorRight.transform.position != placeholderRightOpen.position)
        {
            elevatorLeft.transform.position = Vector3.MoveTowards(elevatorLeft.transform.position, placeholderLeftOpen.position, _maxDeltaDistance);
            elevatorRight.transform.position = Vector3.MoveTowards(elevatorRight.transform.position, placeholderRightOpen.position, _maxDeltaDistance);
            yield return new WaitForSeconds(0.05f);
        }
        // The sorting layer changes between opening and closing, which changes the doors' draw
        // order for the close that follows.
        elevatorLeft.GetComponent<SpriteRenderer>().sortingLayerName = "DecorsFront";
        elevatorRight.GetComponent<SpriteRenderer>().sortingLayerName = "DecorsFront";
        //Coté mvt ascenseur (fermer)
        while (elevatorLeft.transform.position != leftClose || elevatorRight.transform.position != rightClose)
        {
            elevatorLeft.transform.position = Vector3.MoveTowards(elevatorLeft.transform.position, leftClose, _maxDeltaDistance);
            elevatorRight.transform.position = Vector3.MoveTowards(elevatorRight.transform.position, rightClose, _maxDeltaDistance);
            yield return new WaitForSeconds(0.05f);
        }
        
        //Coté du monde (cache joueur, change de monde, replace les layers necessaires, affiche joueur)
        player.SetActive(false);
        // The world changes while the player is inactive, and the doors' physics layer is set to
        // DecorsFront before the player is shown again.
        WorldManager.instance.ChangeToAlive(); 
        elevatorLeft.layer = LayerMask.NameToLayer("DecorsFront");
        elevatorRight.layer = LayerMask.NameToLayer("DecorsFront");
        player.SetActive(true);
        
        //Coté mvt ascenseur (ouvrir)
        leftClose = elevatorLeft.transform.position;
        // Closed positions are read again because the world switch happens between the two door
        // cycles.
        rightClose = elevatorRight.transform.position;
        while (elevatorLeft.transform.position != placeholderLeftOpen.position || elevatorRight.transform.position != placeholderRightOpen.position)
        {
            elevatorLeft.transform.position = Vector3.MoveTowards(elevatorLeft.transform.position, placeholderLeftOpen.position, _maxDeltaDistance);
            elevatorRight.transform.position = Vector3.MoveTowards(elevatorRight.transform.position, placeholderRightOpen.position, _maxDeltaDistance);
            yield return new WaitForSeconds(0.05f);
        }
        // Sorting returns to DecorsBack before the second close.
        elevatorLeft.GetComponent<SpriteRenderer>().sortingLayerName = "DecorsBack";
        elevatorRight.GetComponent<SpriteRenderer>().sortingLayerName = "DecorsBack";
        //Coté mvt ascenseur (fermer)
        while (elevatorLeft.transform.position != leftClose || elevatorRight.transform.position != rightClose)
        {
            elevatorLeft.transform.position = Vector3.MoveTowards(elevatorLeft.transform.position, leftClose, _maxDeltaDistance);
            elevatorRight.transform.position = Vector3.MoveTowards(elevatorRight.transform.position, rightClose, _maxDeltaDistance);
            yield return new WaitForSeconds(0.05f);
        }
        
        //Coté mvt joueur (remonte le joueur)
        cc.enabled = true;
        // This object, not the player, moves to y -8 at the same step size before destroying
        // itself.
        var goalPosition = new Vector3(transform.position.x, -8, transform.position.z);
        while (transform.position != goalPosition)
        {
            transform.position = Vector3.MoveTowards(transform.position, goalPosition, _maxDeltaDistance);
            yield return new WaitForSeconds(0.01f);
        }
        Destroy(gameObject);
    }
}
