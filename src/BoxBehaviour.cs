/*
 * Opens a box once when the player hits it from below. It picks yellow or blue at random, gives
 * the player a card of that colour not yet owned through WorldManager, and floats the card upward
 * while a message shows. The open flag makes every later collision do nothing.
 */
using System.Collections;
using UnityEngine;
using Random = System.Random;

public class BoxBehaviour : MonoBehaviour
{
    private bool open;
    [SerializeField] private Sprite yellowBox;
    [SerializeField] private Sprite blueBox;
    [SerializeField] private SpriteRenderer card;
    [SerializeField] private Sprite yellowCard;
    [SerializeField] private Sprite blueCard;
    [SerializeField] private SpriteRenderer cardImage;

    private void OnCollisionEnter2D(Collision2D col)
    {
        // The player must be lower than the box's pivot, so landing on top does not open it.
        if (!open && col.gameObject.CompareTag("Player") &&
            col.gameObject.transform.position.y < transform.position.y)
        {
            open = true;
            bool yellow = new Random().Next(2) == 0;
            GetComponent<SpriteRenderer>().sprite = yellow ? yellowBox : blueBox;
            var crtNb = WorldManager.instance.GetRandomNonObtainedCard(yellow);
            card.sprite = yellow ? yellowCard : blueCard;
            // A negative number means every card of that colour is already owned, so the card
            // rises with no image and a notice instead.
            if (crtNb >= 0)
            {
                cardImage.sprite = WorldManager.instance.GetSpriteForCard(yellow, crtNb);
                WorldManager.instance.AddCard(yellow, crtNb);
                StartCoroutine(ShowCard("Nouvelle carte: " + WorldManager.instance.GetNameWithYearForCard(yellow, crtNb)));
            }
            else
            {
                cardImage.sprite = null;
                StartCoroutine(ShowCard("Vous avez déjà toutes les cartes " + (yellow?"jaunes":"bleues")));
            }
        }
    }

    private IEnumerator ShowCard(string text)
    {
        // The card climbs 6 units in steps of 0.03, which is 200 steps at least 0.02 s apart, so
        // about 4 s, and is then hidden.
        var goal = new Vector3(card.transform.position.x, card.transform.position.y + 6, card.transform.position.z);
        WorldManager.instance.UpdateNewCardText(text);
        while (card.transform.position != goal)
        {
            card.transform.position = Vector3.MoveTowards(card.transform.position, goal, 0.03f);
            yield return new WaitForSeconds(0.02f);
        }

        card.gameObject.SetActive(false);
    }
}
