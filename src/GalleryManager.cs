/*
 * Shows the collected-card gallery as pages of slots, plus a detail panel for one card. Pages 0
 * and 1 list blue cards and pages 2 to 4 list yellow ones, each page filling the ImageGalleryMini
 * slots from WorldManager's card counts. Clicking a slot calls ShowCardDetails through the static
 * instance. In the detail panel, next and previous step only through owned cards, crossing into
 * the other colour when one colour runs out.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GalleryManager : MonoBehaviour
{
    /// <summary>
    /// Fixed page count. NextPage and PrevPage wrap within it, and ShowPage hard-codes two blue
    /// pages ahead of the yellow ones.
    /// </summary>
    private int _totalPage = 5;
    [SerializeField] private ImageGalleryMini[] imageGalleries;
    [SerializeField] private TextMeshProUGUI pageNb;
    [SerializeField] private GameObject panelDetailedCard;
    [SerializeField] private Sprite blueCard;
    [SerializeField] private Sprite yellowCard;
    [SerializeField] private Image detailedCard;
    [SerializeField] private Image detailedCardImage;
    [SerializeField] private TextMeshProUGUI detailedCardTitle;
    [SerializeField] private TextMeshProUGUI detailedCardYear;
    [SerializeField] private TextMeshProUGUI detailedCardNum;
    private int _crtPage;
    private int _crtDetailedImage;
    /// <summary>
    /// Set in Start; ImageGalleryMini click handlers reach this object through it.
    /// </summary>
    public static GalleryManager instance;

    // Start is called before the first frame update
    void Start()
    {
        instance = this;
        panelDetailedCard.SetActive(false);
    }

    private void OnEnable()
    {
        // Redraws on every activation so that newly won cards appear when the panel reopens.
        ShowPage();
    }

    public void NextPage()
    {
        _crtPage = (_crtPage + 1) % _totalPage;
        ShowPage();
    }

    public void PrevPage()
    {
        // Adding _totalPage before the modulo keeps the result non-negative: page 0 goes to
        // (0+5-1)%5 = 4.
        _crtPage = (_crtPage + _totalPage - 1) % _totalPage;
        ShowPage();
    }

    private void ShowPage()
    {
        pageNb.text = (_crtPage + 1) + "/" + _totalPage;
        var nbBlue = WorldManager.instance.GetNbCards(false);
        var nbYellow = WorldManager.instance.GetNbCards(true);
        // With 8 slots, slot 3 on page 1 shows blue card 1*8+3 = 11, and slot 3 on page 3 shows
        // yellow card 11. An index at or past that colour's count becomes -1, which hides the
        // slot.
        if (_crtPage <= 1)
        {
            for (int i = 0; i < imageGalleries.Length; i++)
            {
                imageGalleries[i].yellow = false;
                imageGalleries[i].num = _crtPage * imageGalleries.Length + i < nbBlue
                    ? _crtPage * imageGalleries.Length + i
                    : -1;
                imageGalleries[i].DrawNew();
            }
        }
        else
        {
            for (int i = 0; i < imageGalleries.Length; i++)
            {
                imageGalleries[i].yellow = true;
                imageGalleries[i].num = ((_crtPage - 2) * imageGalleries.Length + i) < nbYellow
                    ? (_crtPage - 2) * imageGalleries.Length + i
                    : -1;
                imageGalleries[i].DrawNew();
            }
        }
    }

    public void ShowCardDetails(bool yellow, int num)
    {
        // Kept so that next and previous can search onward from this card.
        _crtDetailedImage = num;
        detailedCard.sprite = yellow ? yellowCard : blueCard;
        detailedCardImage.sprite = WorldManager.instance.GetSpriteForCard(yellow, num);
        detailedCardTitle.text = WorldManager.instance.GetNameForCard(yellow, num);
        detailedCardYear.text = WorldManager.instance.GetYearForCard(yellow, num);
        // Shows a one-based position, so card 0 of 20 reads 1/20.
        detailedCardNum.text = (num + 1) + "/" + WorldManager.instance.GetNbCards(yellow);
        panelDetailedCard.SetActive(true);
    }

    public void CloseCardDetails()
    {
        panelDetailedCard.SetActive(false);
    }

    public void NextDetailedCard()
    {
        // The colour is recovered from which card-back sprite is currently shown.
        var crtYellow = detailedCard.sprite == yellowCard;
        // Search order: later owned cards of this colour, then the first owned card of the other
        // colour, then the first owned card of this colour, which may be the current one. If no
        // card is owned, nothing changes.
        for (int i = _crtDetailedImage+1; i < WorldManager.instance.GetNbCards(crtYellow); i++)
        {
            if (WorldManager.instance.HasCard(crtYellow, i))
            {
                ShowCardDetails(crtYellow, i);
                return;
            }
        }

        for (int i = 0; i < WorldManager.instance.GetNbCards(!crtYellow); i++)
        {
            if (WorldManager.instance.HasCard(!crtYellow, i))
            {
                ShowCardDetails(!crtYellow, i);
                return;
            }
        }
        
        // On yellow card 4, with only yellow 1 and 4 owned and no blue, the first two loops find
        // nothing and this one shows card 1.
        for (int i = 0; i < WorldManager.instance.GetNbCards(crtYellow); i++)
        {
            if (WorldManager.instance.HasCard(crtYellow, i))
            {
                ShowCardDetails(crtYellow, i);
                return;
            }
        }
    }
    public void PrevDetailedCard()
    {
        var crtYellow = detailedCard.sprite == yellowCard;
        // Mirrors NextDetailedCard: earlier cards of this colour, then the last owned card of the
        // other colour, then the last owned card of this colour.
        for (int i = _crtDetailedImage-1; i >= 0; i--)
        {
            if (WorldManager.instance.HasCard(crtYellow, i))
            {
                ShowCardDetails(crtYellow, i);
                return;
            }
        }

        for (int i = WorldManager.instance.GetNbCards(!crtYellow)-1; i >= 0; i--)
        {
            if (WorldManager.instance.HasCard(!crtYellow, i))
            {
                ShowCardDetails(!crtYellow, i);
                return;
            }
        }
        
        for (int i = WorldManager.instance.GetNbCards(crtYellow)-1; i >= 0; i--)
        {
            if (WorldManager.instance.HasCard(crtYellow, i))
            {
                ShowCardDetails(crtYellow, i);
                return;
            }
        }
    }
}
