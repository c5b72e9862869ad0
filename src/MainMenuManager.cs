/*
 * Runs the title menu. Exactly one of four panels is shown at a time, and the gallery panel steps
 * through paired sprite and name arrays. Buttons start the Lvl1 scene, quit, or clear saved
 * preferences.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainMenuManager : MonoBehaviour
{
    [SerializeField] private GameObject exitBt;
    [SerializeField] private GameObject mainPanel;
    [SerializeField] private GameObject galleryPanel;
    [SerializeField] private GameObject aboutPanel;
    [SerializeField] private GameObject explainPanel;
    [SerializeField] private Image gallerySpriteRenderer;
    [SerializeField] private TextMeshProUGUI galleryTextRenderer;
    [SerializeField] private Sprite[] gallerySprites;
    [SerializeField] private string[] galleryNames;
    /// <summary>
    /// Shared position in gallerySprites and galleryNames, so galleryNames needs at least as many
    /// entries as gallerySprites, and both need at least one.
    /// </summary>
    private int index = 0;
    private void Start()
    {
        ShowMain();
    }

    public void StartGame()
    {
        // Loads the scene by name, so a scene called Lvl1 must be in the build.
        SceneManager.LoadScene("Lvl1");
    }

    public void QuitGame()
    {
        // Closes a built player; in the editor this call does nothing.
        Application.Quit();
    }

    public void ShowGallery()
    {
        // Reopening the gallery always restarts at the first picture.
        index = 0;
        mainPanel.SetActive(false);
        galleryPanel.SetActive(true);
        aboutPanel.SetActive(false);
        explainPanel.SetActive(false);
        gallerySpriteRenderer.sprite = gallerySprites[index];
        galleryTextRenderer.text = galleryNames[index];
    }
    
    public void ShowMain()
    {
        mainPanel.SetActive(true);
        galleryPanel.SetActive(false);
        aboutPanel.SetActive(false);
        explainPanel.SetActive(false);
    }
    
    public void ShowAbout()
    {
        mainPanel.SetActive(false);
        galleryPanel.SetActive(false);
        aboutPanel.SetActive(true);
        explainPanel.SetActive(false);
    }

    public void ShowExplain()
    {
        mainPanel.SetActive(false);
        galleryPanel.SetActive(false);
        aboutPanel.SetActive(false);
        explainPanel.SetActive(true);
    }

    public void GalleryNext()
    {
        index = (index + 1) % gallerySprites.Length;
        gallerySpriteRenderer.sprite = gallerySprites[index];
        galleryTextRenderer.text = galleryNames[index];
    }
    
    public void GalleryPrev()
    {
        // Adding the length first keeps the index non-negative, because C# % keeps the sign: from
        // 0 with 4 sprites, (0-1+4)%4 = 3.
        index = (index - 1 + gallerySprites.Length) % gallerySprites.Length;
        gallerySpriteRenderer.sprite = gallerySprites[index];
        galleryTextRenderer.text = galleryNames[index];
    }

    public void EraseSave()
    {
        // Removes every PlayerPrefs key and value stored for this application.
        PlayerPrefs.DeleteAll();
    }
}
