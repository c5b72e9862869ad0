/*
 * Draws one gallery slot for card num of the given colour, both set by GalleryManager before each
 * DrawNew call. A num of -1 hides the slot, a card not owned shows its one-based number on a
 * locked button with no image, and an owned card shows its image and opens the detail panel when
 * clicked.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ImageGalleryMini : MonoBehaviour
{
    [SerializeField] private Button cardButton;

    [SerializeField] private Image cardImage;
    [SerializeField] private Image card;
    [SerializeField] private TextMeshProUGUI cardText;
    [SerializeField] private Sprite yellowCard;
    [SerializeField] private Sprite blueCard;
    public bool yellow;
    public int num;

    public void DrawNew()
    {
        if (num == -1)
        {
            gameObject.SetActive(false);
            return;
        }
        gameObject.SetActive(true);
        card.sprite = yellow ? yellowCard : blueCard;
        var hasCard = WorldManager.instance.HasCard(yellow, num);
        cardButton.interactable = hasCard;
        cardText.text = hasCard ? "" : (num+1).ToString();
        cardImage.sprite = hasCard ? WorldManager.instance.GetSpriteForCard(yellow, num) : null;
        // Old listeners are cleared so repeated redraws do not stack handlers; the lambda reads
        // yellow and num at click time.
        cardButton.onClick.RemoveAllListeners();
        cardButton.onClick.AddListener(() =>
        {
            GalleryManager.instance.ShowCardDetails(yellow, num);
        });
    }
}
