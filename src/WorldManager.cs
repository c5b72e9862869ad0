/*
 * Runs a scene that switches between an alive and a dead world and tracks a collection of yellow
 * and blue cards. ChangeToAlive and ChangeToDead swap the camera's culling mask, background
 * colour, indicator objects and sound, and record the state in a static flag that IsAlive exposes.
 * Card ownership is held per colour as a char array of '0' and '1', one slot per sprite, loaded
 * from and written back to PlayerPrefs. Each change goes through AddCard, which saves the array
 * and refreshes the counters via UpdateCardsNb. Other scripts reach these methods through the
 * static instance, which Start sets.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class WorldManager : MonoBehaviour
{
    [SerializeField] private LayerMask aliveLayer;
    [SerializeField] private LayerMask deadLayer;
    [SerializeField] private Camera cameraObj;

    [SerializeField] private GameObject aliveIndicator;
    [SerializeField] private GameObject deadIndicator;

    [SerializeField] private Sprite[] yellowCardsSprite;
    [SerializeField] private Sprite[] blueCardsSprite;
    [SerializeField] private string[] yellowCardsName;
    [SerializeField] private string[] blueCardsName;
    [SerializeField] private int idxLast2017YellowCard;
    [SerializeField] private int idxLast2017BlueCard;

    [SerializeField] private TextMeshProUGUI yellowCardText;
    [SerializeField] private TextMeshProUGUI blueCardText;

    [SerializeField] private AudioSource audio;
    [SerializeField] private AudioClip toAliveSound;
    [SerializeField] private AudioClip toDeadSound;

    [SerializeField] private GameObject galleryPanel;
    [SerializeField] private TextMeshProUGUI newCardText;
    [SerializeField] private TextMeshProUGUI finalText;

    public static WorldManager instance;
    /// <summary>
    /// Static, so it outlives a scene reload; Start resets it to true through ChangeToAlive.
    /// </summary>
    private static bool _isAlive = true;

    /// <summary>
    /// Slot i is '1' once card i of that colour is obtained and '0' otherwise; counting the '1'
    /// chars gives the totals shown on screen.
    /// </summary>
    private char[] _yellowCardObtained;
    private char[] _blueCardObtained;

    public static bool IsAlive()
    {
        return _isAlive;
    }

    private void Start()
    {
        galleryPanel.SetActive(false);
        ChangeToAlive();
        instance = this;
        // With no saved value the default is all '0', sized to the sprite array, so a first run
        // starts with no cards.
        _yellowCardObtained = PlayerPrefs.GetString("yellowStatus", new string('0', yellowCardsSprite.Length)).ToCharArray();
        _blueCardObtained = PlayerPrefs.GetString("blueStatus", new string('0', blueCardsSprite.Length)).ToCharArray();
        // Must come after both arrays are loaded, since it counts their entries.
        UpdateCardsNb();
    }

    public void ChangeToAlive()
    {
        cameraObj.cullingMask = aliveLayer;
        cameraObj.backgroundColor = new Color(0.4941176f, 0.7137255f, 0.5529412f);
        aliveIndicator.SetActive(true);
        deadIndicator.SetActive(false);
        _isAlive = true;
        audio.clip = toAliveSound;
        audio.Play();
    }

    public void ChangeToDead()
    {
        cameraObj.cullingMask = deadLayer;
        cameraObj.backgroundColor = new Color(0.424f, 0.545f, 0.553f);
        aliveIndicator.SetActive(false);
        deadIndicator.SetActive(true);
        _isAlive = false;
        audio.clip = toDeadSound;
        audio.Play();
    }

    public void AddCard(bool yellow, int num)
    {
        if (yellow)
        {
            _yellowCardObtained[num] = '1';
            // The whole array is saved as a string after each new card, so progress survives
            // restarts.
            PlayerPrefs.SetString("yellowStatus", new string(_yellowCardObtained));
        }
        else
        {
            _blueCardObtained[num] = '1';
            PlayerPrefs.SetString("blueStatus", new string(_blueCardObtained));
        }
        UpdateCardsNb();
    }

    public int GetRandomNonObtainedCard(bool yellow)
    {
        List<int> nonObtained = new List<int>();
        // Collects every index still at '0'; for example, status "101" leaves only index 1 to pick
        // from.
        for(int i = 0; i < (yellow ? yellowCardsSprite.Length : blueCardsSprite.Length); i++)
        {
            if ((yellow ? _yellowCardObtained : _blueCardObtained)[i] == '0')
            {
                nonObtained.Add(i);
            }
        }
        if(nonObtained.Count == 0)
        {
            // -1 means every card of that colour is owned, so callers must check for it before
            // using the result as an index.
            return -1;
        }

        return nonObtained[Random.Range(0, nonObtained.Count)];
    }

    private void UpdateCardsNb()
    {
        int blueObtained = _blueCardObtained.Count(x => x == '1');
        int yellowObtained = _yellowCardObtained.Count(x => x == '1');

        yellowCardText.text = yellowObtained + "/" + yellowCardsSprite.Length;
        blueCardText.text = blueObtained + "/" + blueCardsSprite.Length;

        // The final message shows only when both colours are complete; otherwise it is cleared.
        if(blueObtained == blueCardsSprite.Length && yellowObtained == yellowCardsSprite.Length)
        {
            finalText.text = "Congratulation!!!! You have all the cards!!!";
        } else
        {
            finalText.text = "";
        }
    }

    public Sprite GetSpriteForCard(bool yellow, int num)
    {
        return (yellow ? yellowCardsSprite : blueCardsSprite)[num];
    }

    public string GetNameWithYearForCard(bool yellow, int num)
    {
        // Example: with idxLast2017YellowCard = 4, yellow card 4 gets " (2017)" after its name and
        // card 5 gets " (2018)".
        return (yellow ? yellowCardsName : blueCardsName)[num] + " (" + (yellow ? (num <= idxLast2017YellowCard ? 2017 : 2018) : (num <= idxLast2017BlueCard ? 2017 : 2018)) + ")";
    }

    public string GetNameForCard(bool yellow, int num)
    {
        return (yellow ? yellowCardsName : blueCardsName)[num];
    }

    public string GetYearForCard(bool yellow, int num)
    {
        return (yellow ? (num <= idxLast2017YellowCard ? 2017 : 2018) : (num <= idxLast2017BlueCard ? 2017 : 2018)) + "";
    }

    public void UpdateNewCardText(string value)
    {
        newCardText.text = value;
    }

    public bool HasCard(bool yellow, int num)
    {
        return (yellow ? _yellowCardObtained : _blueCardObtained)[num] == '1';
    }

    public int GetNbCards(bool yellow)
    {
        return yellow ? yellowCardsSprite.Length : blueCardsSprite.Length;
    }

    public void ShowGallery()
    {
        galleryPanel.SetActive(true);
        // Disabling the controller alone could leave the body moving, so the next line also zeroes
        // its velocity.
        GameObject.Find("Character").GetComponent<CharacterController>().enabled = false;
        GameObject.Find("Character").GetComponent<Rigidbody2D>().velocity = Vector2.zero;
    }

    public void HideGallery()
    {
        galleryPanel.SetActive(false);
        // Velocity is not restored here; the character resumes from rest.
        GameObject.Find("Character").GetComponent<CharacterController>().enabled = true;
    }

    public void ToMenu()
    {
        SceneManager.LoadScene("Menu");
    }
}
