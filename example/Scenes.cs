// Stands in for the Unity engine's scene files: the Menu and Lvl1 scenes built in code, with the
// scripts' [SerializeField] fields set as the editor would set them. Art and sound are blank
// placeholders named after their role; card names are made-up titles.
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Register must run before the first SceneManager.LoadScene. Each builder below runs when its
/// scene loads, after LoadScene has marked the old scene's objects destroyed and cleared
/// Engine.objects; the GameObject constructor adds each new object to the scene.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Lvl1 makes one sprite per title here and in blueNames, yellowPicture1 to yellowPicture7 and
    /// bluePicture1 to bluePicture5, so the names and the sprites match in length.
    /// </summary>
    public static readonly string[] yellowNames = { "Sunny Field", "Golden Gate", "Lemon Tree", "Honey Pot", "Amber Sky", "Canary Song", "Straw Hat" };
    public static readonly string[] blueNames = { "Deep Sea", "Night Rain", "Ice Cave", "Blue Moon", "Cold River" };
    /// <summary>
    /// Indexes into the arrays above: 3 picks Honey Pot out of 7 titles, and 2 picks Ice Cave out
    /// of 5.
    /// </summary>
    public const int idxLast2017Yellow = 3;
    public const int idxLast2017Blue = 2;
    // Layers: 0 Default, 1 Ground, 2 Alive, 3 Dead, 4 DecorsFront.
    public const int groundLayer = 1 << 1;
    /// <summary>
    /// The masks differ only in layer 2 against layer 3: aliveMask is 1 + 2 + 4 + 16 = 23 and
    /// deadMask is 1 + 2 + 8 + 16 = 27. Program.Print lists a collider only when cullingMask &amp;
    /// 1 &lt;&lt; layer is non-zero, so a mask of 23 leaves out layer 3.
    /// </summary>
    public const int aliveMask = 1 << 0 | 1 << 1 | 1 << 2 | 1 << 4;
    public const int deadMask = 1 << 0 | 1 << 1 | 1 << 3 | 1 << 4;

    public static void Register()
    {
        // This order fixes the layer numbers used by the masks and by Make; LayerMask.NameToLayer
        // returns the index here, so "Dead" gives 3.
        Engine.layers = new[] { "Default", "Ground", "Alive", "Dead", "DecorsFront" };
        SceneManager.scenes["Menu"] = Menu;
        SceneManager.scenes["Lvl1"] = Lvl1;
    }

    private static void Menu()
    {
        var manager = Make("MenuManager").AddComponent<MainMenuManager>();
        var main = Make("MainPanel");
        var gallery = Make("GalleryPanel");
        var about = Make("AboutPanel");
        var explain = Make("ExplainPanel");
        MakeButton("Play", main, manager.StartGame);
        MakeButton("Gallery", main, manager.ShowGallery);
        MakeButton("About", main, manager.ShowAbout);
        MakeButton("Explain", main, manager.ShowExplain);
        MakeButton("EraseSave", main, manager.EraseSave);
        MakeButton("Next", gallery, manager.GalleryNext);
        MakeButton("Prev", gallery, manager.GalleryPrev);
        // All three Back buttons share one name; Engine.Click takes the first active, interactable
        // match, so the panels' active states decide which one a click reaches.
        foreach (var panel in new[] { gallery, about, explain })
            MakeButton("Back", panel, manager.ShowMain);
        MakeText("AboutText", about, "A runner that falls between the living and the dead world.");
        MakeText("ExplainText", explain, "Run and jump. Fall to the dead world, rise to the living one. Hit boxes from below for cards.");
        // Set runs last because the Quit button and the gallery image and name only exist once
        // they are made here. exitBt receives the Quit GameObject that MakeButton returns, not its
        // Button.
        Set(manager, "exitBt", MakeButton("Quit", main, manager.QuitGame), "mainPanel", main, "galleryPanel", gallery,
            "aboutPanel", about, "explainPanel", explain,
            "gallerySpriteRenderer", MakeImage("GalleryImage", gallery, null), "galleryTextRenderer", MakeText("GalleryName", gallery, ""),
            "gallerySprites", new[] { Art("art1"), Art("art2"), Art("art3") }, "galleryNames", new[] { "Morning Hill", "Quiet Lake", "Old Tower" });
    }

    private static void Lvl1()
    {
        var cameraObject = Make("Main Camera");
        cameraObject.transform.position = new Vector3(0, 0, -10);
        var camera = cameraObject.AddComponent<Camera>();
        var character = Make("Character", null, 0, -1);
        character.tag = "Player";
        // Each frame Engine.Physics adds 9.81 × 2.5 × 0.02 = 0.4905 to the fall speed, so from
        // rest the body first sinks about 0.0098 into the platform and is pushed back up.
        character.AddComponent<Rigidbody2D>().gravityScale = 2.5f;
        character.AddComponent<BoxCollider2D>();
        // GroundCheck sits at y = -1 - 0.5 = -1.5, level with the top of the platform at y = -2,
        // whose box is 1 high. Physics2D.OverlapCircle with groundLayer, value 2, counts that
        // layer-1 platform as a hit at any radius, since its vertical gap is max(0.5 - 0.5, 0) =
        // 0.
        Set(character.AddComponent<CharacterController>(), "speed", 6f, "jumpForce", 12f, "groundLayer", (LayerMask)groundLayer,
            "groundCheck", Make("GroundCheck", character, 0, -0.5f).transform, "botomDeath", -7f, "repopTop", 7f,
            "audio", character.AddComponent<AudioSource>(), "jumpAliveSound", Sound("jumpAlive"), "jumpDeadSound", Sound("jumpDead"));
        Set(cameraObject.AddComponent<CameraManager>(), "target", character.transform, "up", 2f, "down", -1f, "left", 0f);
        // This is the one platform kept in the scene: layer 1, 6 wide, top at -1.5, right under
        // the character's 1-by-1 box.
        Box(Make("platform", null, 0, -2, 1), 6, 1);

        // These sprites are shared by the box, GalleryManager and every slot. Engine.Copy remaps
        // only parts of the copied object, so box copies keep these same sprites.
        var yellowCard = Art("yellowCard");
        var blueCard = Art("blueCard");
        var galleryPanel = Make("GalleryPanel");
        var world = Make("WorldManager").AddComponent<WorldManager>();
        // The LayerMask casts are needed because FieldInfo.SetValue applies no user-defined
        // conversion and throws ArgumentException on a boxed int. cameraObj gets the Camera
        // component, not its GameObject.
        Set(world, "aliveLayer", (LayerMask)aliveMask, "deadLayer", (LayerMask)deadMask, "cameraObj", camera,
            "aliveIndicator", MakeImage("AliveIndicator", null, Art("aliveIcon")).gameObject,
            "deadIndicator", MakeImage("DeadIndicator", null, Art("deadIcon")).gameObject,
            "yellowCardsSprite", yellowNames.Select((n, i) => Art("yellowPicture" + (i + 1))).ToArray(),
            "blueCardsSprite", blueNames.Select((n, i) => Art("bluePicture" + (i + 1))).ToArray(),
            "yellowCardsName", yellowNames, "blueCardsName", blueNames,
            "idxLast2017YellowCard", idxLast2017Yellow, "idxLast2017BlueCard", idxLast2017Blue,
            "yellowCardText", MakeText("YellowCount", null, ""), "blueCardText", MakeText("BlueCount", null, ""),
            "audio", world.gameObject.AddComponent<AudioSource>(), "toAliveSound", Sound("toAlive"), "toDeadSound", Sound("toDead"),
            "galleryPanel", galleryPanel, "newCardText", MakeText("NewCardText", null, ""), "finalText", MakeText("FinalText", null, ""));
        MakeButton("Gallery", null, world.ShowGallery);
        MakeButton("Menu", null, world.ToMenu);

        // This platform, the box, the bonus and the elevator serve only as prefabs. Engine.Prefab
        // below takes each one, children included, out of Engine.objects, so they neither collide,
        // update nor print; only their copies join the scene.
        var platform = Box(Make("platform", null, 0, 0, 1), 6, 1);
        var box = Box(Make("box", null, 0, 0, 1), 1, 1);
        box.AddComponent<SpriteRenderer>().sprite = Art("closedBox");
        var card = Make("card", box).AddComponent<SpriteRenderer>();
        // Engine.Copy maps references to parts of the original onto the copied parts, so each box
        // copy's card fields point at its own children.
        Set(box.AddComponent<BoxBehaviour>(), "yellowBox", Art("yellowBox"), "blueBox", Art("blueBox"), "card", card,
            "yellowCard", yellowCard, "blueCard", blueCard, "cardImage", Make("cardImage", card.gameObject).AddComponent<SpriteRenderer>());
        // This is a trigger on layer 3. Overlapping it sends OnTriggerEnter2D instead of pushing
        // the character out, and Print lists it only under a mask with bit 3, such as 27.
        var bonus = Box(Make("bonus", null, 0, 0, 3), 0.8f, 0.8f);
        bonus.AddComponent<Bonus>();
        bonus.GetComponent<BoxCollider2D>().isTrigger = true;
        var elevator = Box(Make("elevator"), 1, 3);
        elevator.GetComponent<BoxCollider2D>().isTrigger = true;
        Set(elevator.AddComponent<ElevatorBonus>(), "playerPlaceholder", Make("playerPlaceholder", elevator, 0, 1.1f).transform,
            "elevatorLeft", Door("elevatorLeft", elevator, -0.4f), "elevatorRight", Door("elevatorRight", elevator, 0.4f),
            "placeholderLeftOpen", Make("leftOpen", elevator, -0.8f, 1.1f).transform, "placeholderRightOpen", Make("rightOpen", elevator, 0.8f, 1.1f).transform);
        Set(Make("WorldGenerator").AddComponent<WorldGenerator>(), "cameraPosition", cameraObject.transform,
            "platformPrefab", Engine.Prefab(platform), "boxPrefab", Engine.Prefab(box), "bonusPrefabs", new[] { Engine.Prefab(bonus) },
            "elevatorBonusPrefab", Engine.Prefab(elevator));

        var bgAlive = Make("BgAlive", null, 0, 0, 2);
        bgAlive.AddComponent<SpriteRenderer>().sprite = Art("aliveBackground");
        var bgDead = Make("BgDead", null, 0, 0, 3);
        var tile = Make("deadTile", null, 0, 0, 3);
        tile.AddComponent<SpriteRenderer>().sprite = Art("deadBackground");
        Set(bgDead.AddComponent<BackgroundDead>(), "prefabBg", Engine.Prefab(tile), "repetition", 3f, "delta", 13.5f);
        Set(Make("BgManager").AddComponent<BgManager>(), "bgAlive", bgAlive.transform, "cameraT", cameraObject.transform, "bgDead", bgDead.transform);

        // The panel is inactive once this method ends, so Engine.All skips its scripts.
        // GalleryManager and the slots get Start only when the panel first becomes active.
        var gallery = galleryPanel.AddComponent<GalleryManager>();
        var slots = new ImageGalleryMini[3];
        for (int i = 0; i < slots.Length; i++)
        {
            var slot = Make("Slot" + (i + 1), galleryPanel);
            slots[i] = slot.AddComponent<ImageGalleryMini>();
            // Engine.Click finds buttons by GameObject name, so "click Slot1" reaches this Button
            // only while the panel is active.
            Set(slots[i], "cardButton", slot.AddComponent<Button>(), "card", MakeImage(slot.name + "Card", slot, null),
                "cardImage", MakeImage(slot.name + "Picture", slot, null), "cardText", MakeText(slot.name + "Number", slot, ""),
                "yellowCard", yellowCard, "blueCard", blueCard);
        }
        var details = Make("CardDetails", galleryPanel);
        Set(gallery, "imageGalleries", slots, "pageNb", MakeText("PageNb", galleryPanel, ""), "panelDetailedCard", details,
            "blueCard", blueCard, "yellowCard", yellowCard, "detailedCard", MakeImage("DetailCard", details, null),
            "detailedCardImage", MakeImage("DetailPicture", details, null), "detailedCardTitle", MakeText("DetailTitle", details, ""),
            "detailedCardYear", MakeText("DetailYear", details, ""), "detailedCardNum", MakeText("DetailNum", details, ""));
        MakeButton("NextPage", galleryPanel, gallery.NextPage);
        MakeButton("PrevPage", galleryPanel, gallery.PrevPage);
        MakeButton("Close", galleryPanel, world.HideGallery);
        MakeButton("NextCard", details, gallery.NextDetailedCard);
        MakeButton("PrevCard", details, gallery.PrevDetailedCard);
        MakeButton("CloseCard", details, gallery.CloseCardDetails);
        // Hiding sends nothing, as SetActive sends OnEnable only on becoming active. The details
        // panel stays hidden when galleryPanel is shown, since its own activeSelf is false.
        details.SetActive(false);
        galleryPanel.SetActive(false);
    }

    private static GameObject Make(string name, GameObject parent = null, float x = 0, float y = 0, int layer = 0)
    {
        var go = new GameObject(name) { layer = layer };
        go.transform.SetParent(parent?.transform);
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    private static GameObject Box(GameObject go, float width, float height)
    {
        go.AddComponent<BoxCollider2D>().size = new Vector2(width, height);
        return go;
    }

    private static GameObject Door(string name, GameObject elevator, float x)
    {
        var door = Make(name, elevator, x, 1.1f, 3);
        door.AddComponent<SpriteRenderer>().sortingLayerName = "DecorsBack";
        return door;
    }

    private static GameObject MakeButton(string name, GameObject parent, UnityAction call)
    {
        var go = Make(name, parent);
        go.AddComponent<Button>().onClick.AddListener(call);
        return go;
    }

    private static TextMeshProUGUI MakeText(string name, GameObject parent, string text)
    {
        var component = Make(name, parent).AddComponent<TextMeshProUGUI>();
        component.text = text;
        return component;
    }

    private static Image MakeImage(string name, GameObject parent, Sprite sprite)
    {
        var component = Make(name, parent).AddComponent<Image>();
        component.sprite = sprite;
        return component;
    }

    /// <summary>
    /// Each call makes a new Sprite, so art meant to be shared must reuse one value, as yellowCard
    /// and blueCard do.
    /// </summary>
    private static Sprite Art(string name)
    {
        return new Sprite { name = name };
    }

    private static AudioClip Sound(string name)
    {
        return new AudioClip { name = name };
    }

    // Sets the script's serialized fields from name and value pairs, as a scene file does.
    private static void Set(Component script, params object[] fields)
    {
        // Values come in name and value pairs. Only non-public instance fields are looked up, so a
        // public field, a misspelt name or a private field of a base class gives null and a
        // NullReferenceException.
        for (int i = 0; i < fields.Length; i += 2)
            script.GetType().GetField((string)fields[i], BindingFlags.Instance | BindingFlags.NonPublic).SetValue(script, fields[i + 1]);
    }
}
