// One short test for each job of ../shared/JOBS.md, on the scenes that example/ registers, driven by
// clicks, held axes and frames; then the rules that the jobs rest on.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine stand-in's state is global.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test drives the game only through Program's Click, Hold and Wait and reads the results from
/// Engine.objects, PlayerPrefs and component state. xunit builds a new instance for every fact, so
/// the constructor runs before each test.
/// </summary>
public class GameTests
{
    private const string Congratulation = "Congratulation!!!! You have all the cards!!!";

    public GameTests()
    {
        // Saved cards are cleared before anything else, so any card state a test expects comes
        // only from the statuses it sets itself before Play.
        PlayerPrefs.DeleteAll();
        // Held axis values last across frames until they are changed, and that state is global, so
        // both inputs are released here or a held Jump would leak into the next test.
        Program.Hold("Horizontal", 0);
        Program.Hold("Jump", 0);
        Program.Start();
    }

    /// <summary>
    /// Looked up anew on each access, so after leaving the level this is null
    /// (BackToMenuLoadsTheMenu asserts it) and Body would then throw.
    /// </summary>
    private static GameObject Character => GameObject.Find("Character");
    private static Rigidbody2D Body => Character.GetComponent<Rigidbody2D>();
    /// <summary>
    /// The first registered Camera is taken as the one that follows the Character.
    /// </summary>
    private static Camera MainCamera => Engine.All<Camera>()[0];
    /// <summary>
    /// Relies on Find returning null for inactive objects, so this tells shown panels from hidden
    /// ones.
    /// </summary>
    private static bool Active(string name) => GameObject.Find(name) != null;
    private static string Text(string name) => GameObject.Find(name).GetComponent<TextMeshProUGUI>().text;
    /// <summary>
    /// The null-conditional yields null when an Image has no sprite, which
    /// GalleryPagesShowOwnedCardsAndWrap and BoxWithEveryCardOwnedSaysSo assert for cards not
    /// shown.
    /// </summary>
    private static string Sprite(string name) => GameObject.Find(name).GetComponent<Image>().sprite?.name;
    private static string Sprite(GameObject go) => go.GetComponent<SpriteRenderer>().sprite?.name;
    /// <summary>
    /// Spawned copies carry the "(Clone)" suffix, so scene objects with the bare name are left out;
    /// the list keeps Engine.objects order, which the tests index as [0], [1] and compare to
    /// neighbours.
    /// </summary>
    private static List<GameObject> Made(string name) => Engine.objects.Where(o => o.name == name + "(Clone)").ToList();

    private static GameObject Part(GameObject parent, string name)
    {
        // Matching on the direct parent keeps same-named children of different clones apart, since
        // each box has its own "card"; First throws if there is no such child.
        return Engine.objects.First(o => o.name == name && o.transform.parent == parent.transform);
    }

    private static void Play()
    {
        // The five frames after the click let the level come up before a test reads its objects.
        Assert.True(Program.Click("Play"));
        Program.Wait(5);
    }

    private static void Place(float x, float y)
    {
        // Only the transform moves; the body's velocity is kept, so callers zero it first where a
        // carried speed would matter.
        Character.transform.position = new Vector3(x, y, 0);
    }

    private static void Until(Func<bool> condition)
    {
        // The condition is checked before each frame, so one already true costs no frame, and the
        // cap of 3000 frames turns a condition that is never met into a failed assert instead of a
        // hang.
        for (int i = 0; i < 3000 && !condition(); i++)
            Program.Wait(1);
        Assert.True(condition());
    }

    // Sends the Character, and so the camera, to x: the level is made up to there.
    private static void MakeLevelTo(float x)
    {
        Place(x, 0);
        // One frame is enough for the camera to follow and for platforms to reach ahead of it, as
        // LevelKeepsBeingMadeAhead checks.
        Program.Wait(1);
    }

    // Drops the Character below botomDeath at x: it comes back at repopTop in the dead world.
    private static void GoDead(float x)
    {
        // Zeroing first means the fall speed seen afterwards comes only from the world change;
        // -7.5 is past the line that FallingAndRisingChangeWorlds crosses, which puts the
        // Character at y 7.
        Body.velocity = Vector2.zero;
        Place(x, -7.5f);
        Program.Wait(1);
    }

    // Stands the Character under a box, then holds Jump until the box opens.
    private static GameObject OpenBox(int index = 0)
    {
        // Six hundred units make enough level for the boxes that CardsAreSavedAndCounted opens one
        // index after another.
        MakeLevelTo(600);
        var box = Made("box")[index];
        Body.velocity = Vector2.zero;
        Place(box.transform.position.x, box.transform.position.y - 2.5f);
        // Thirty frames let the Character settle under the box before Jump is held, and the hold
        // is left on after return.
        Program.Wait(30);
        Program.Hold("Jump", 1);
        Until(() => Sprite(box) != "closedBox");
        return box;
    }

    private static List<int> Owned(bool yellow)
    {
        // Indices run over the whole name array of the chosen colour, and only those HasCard
        // reports are kept.
        var count = (yellow ? Scenes.yellowNames : Scenes.blueNames).Length;
        return Enumerable.Range(0, count).Where(i => WorldManager.instance.HasCard(yellow, i)).ToList();
    }

    [Fact]
    public void MenuShowsOnePanelAtATime()
    {
        var panels = new[] { "MainPanel", "GalleryPanel", "AboutPanel", "ExplainPanel" };
        // The whole filtered sequence is compared, so exactly one panel may be active, not merely
        // the expected one.
        Assert.Equal(new[] { "MainPanel" }, panels.Where(Active));
        foreach (var (button, panel) in new[] { ("About", "AboutPanel"), ("Explain", "ExplainPanel"), ("Gallery", "GalleryPanel") })
        {
            Assert.True(Program.Click(button));
            Assert.Equal(new[] { panel }, panels.Where(Active));
            Assert.True(Program.Click("Back"));
            Assert.Equal(new[] { "MainPanel" }, panels.Where(Active));
        }
    }

    [Fact]
    public void MenuGalleryStepsAndWraps()
    {
        Program.Click("Gallery");
        // Prev from the first entry wraps to the third; two Next clicks from there give the
        // second; reopening the gallery starts again at the first.
        Assert.Equal(("art1", "Morning Hill"), (Sprite("GalleryImage"), Text("GalleryName")));
        Program.Click("Prev");
        Assert.Equal(("art3", "Old Tower"), (Sprite("GalleryImage"), Text("GalleryName")));
        Program.Click("Next");
        Program.Click("Next");
        Assert.Equal(("art2", "Quiet Lake"), (Sprite("GalleryImage"), Text("GalleryName")));
        Program.Click("Back");
        Program.Click("Gallery");
        Assert.Equal("art1", Sprite("GalleryImage"));
    }

    [Fact]
    public void EraseSaveDeletesEveryCard()
    {
        // Both statuses are set before the click so the erase has something to remove.
        PlayerPrefs.SetString("yellowStatus", "1111111");
        PlayerPrefs.SetString("blueStatus", "11000");
        Assert.True(Program.Click("EraseSave"));
        // With the defaults "none" and "", the joined text is "none" only if the yellow key is
        // gone and the blue one is gone or empty.
        Assert.Equal("none", PlayerPrefs.GetString("yellowStatus", "none") + PlayerPrefs.GetString("blueStatus", ""));
        Play();
        Assert.Equal(("0/7", "0/5"), (Text("YellowCount"), Text("BlueCount")));
    }

    [Fact]
    public void StartGameLoadsTheLevel()
    {
        Play();
        Assert.NotNull(Character);
        Assert.False(Active("MainPanel"));
    }

    [Fact]
    public void QuitEndsTheGame()
    {
        var quit = false;
        Action onQuit = () => quit = true;
        // The handler is removed before asserting, so it does not stay attached to the global
        // quitting event in later tests.
        Application.quitting += onQuit;
        Program.Click("Quit");
        Application.quitting -= onQuit;
        Assert.True(quit);
    }

    [Fact]
    public void CharacterRunsAndJumpsOnlyFromTheGround()
    {
        Play();
        var x = Character.transform.position.x;
        Program.Hold("Horizontal", -1);
        Program.Wait(10);
        // Ten frames of left input give an exact speed of -6 and more than one unit of travel.
        Assert.Equal(-6, Body.velocity.x);
        Assert.True(Character.transform.position.x < x - 1);
        Program.Hold("Horizontal", 0);
        Program.Hold("Jump", 1);
        Program.Wait(1);
        // The jump speed of 12 shows on the first frame with Jump held and drops on the next, as
        // gravity acts.
        Assert.Equal(12, Body.velocity.y);
        Assert.Equal("jumpAlive", Engine.played.Last().name);
        Program.Wait(1);
        Assert.True(Body.velocity.y < 12);
        GoDead(Character.transform.position.x);
        Program.Wait(1);
        // In the dead world the body falls first; with Jump still held it jumps again once it can,
        // at 8 and with a different sound.
        Assert.True(Body.velocity.y < 0);
        Until(() => Body.velocity.y == 8);
        Assert.Equal("jumpDead", Engine.played.Last().name);
    }

    [Fact]
    public void FallingAndRisingChangeWorlds()
    {
        Play();
        GoDead(0);
        Assert.False(WorldManager.IsAlive());
        // Falling below the line at x 0 puts the Character at y 7; rising past 7.5 in the dead
        // world puts it at -7.
        Assert.Equal(7, Character.transform.position.y);
        // The culling mask and the red part of the background colour change with the world.
        Assert.Equal((Scenes.deadMask, 0.424f), (MainCamera.cullingMask, MainCamera.backgroundColor.r));
        Assert.Equal((false, true), (Active("AliveIndicator"), Active("DeadIndicator")));
        Assert.Equal("toDead", Engine.played.Last().name);
        Place(0, 7.5f);
        Program.Wait(1);
        Assert.True(WorldManager.IsAlive());
        Assert.Equal(-7, Character.transform.position.y);
        Assert.Equal((Scenes.aliveMask, 0.4941176f), (MainCamera.cullingMask, MainCamera.backgroundColor.r));
        Assert.Equal((true, false), (Active("AliveIndicator"), Active("DeadIndicator")));
        Assert.Equal("toAlive", Engine.played.Last().name);
    }

    [Fact]
    public void CameraFollowsWithinItsBounds()
    {
        Play();
        Place(20, 0.5f);
        Program.Wait(1);
        // At (20, 0.5) the camera sits on the Character; x -5 is clamped to 0, y -5 to -1 and y 5
        // to 2.
        Assert.Equal(Character.transform.position.x, MainCamera.transform.position.x);
        Assert.Equal(Character.transform.position.y, MainCamera.transform.position.y);
        Place(-5, 0);
        Program.Wait(1);
        Assert.Equal(0, MainCamera.transform.position.x);
        Place(5, -5);
        Program.Wait(1);
        Assert.Equal(-1, MainCamera.transform.position.y);
        Place(5, 5);
        Program.Wait(1);
        Assert.Equal(2, MainCamera.transform.position.y);
    }

    [Fact]
    public void BackgroundsFollowTheCamera()
    {
        Play();
        Place(20, 6.5f);
        Program.Wait(2);
        // Two frames after the move the alive background is at the camera's x of 20, while the
        // dead one is at 13.5.
        Assert.Equal(20, GameObject.Find("BgAlive").transform.position.x);
        Assert.Equal(13.5f, GameObject.Find("BgDead").transform.position.x);
        var tiles = Made("deadTile");
        Assert.Equal(3, tiles.Count);
        for (int i = 0; i < tiles.Count; i++)
            Assert.Equal(-2.2 + i * 13.5, tiles[i].transform.localPosition.x, 4);
    }

    [Fact]
    public void LevelKeepsBeingMadeAhead()
    {
        Play();
        // Nine thousand units give enough platforms for the odds checks below to hold within the
        // 0.6 to 1.4 band.
        MakeLevelTo(9000);
        var platforms = Made("platform").Select(p => p.transform.position).ToList();
        Assert.InRange(platforms[0].x, 9, 11.5f);
        Assert.True(platforms.Last().x >= MainCamera.transform.position.x + 10);
        for (int i = 1; i < platforms.Count; i++)
            Assert.InRange(platforms[i].x - platforms[i - 1].x, 7.5f, 10);
        // Heights are whole numbers and every value from -4 to 1 appears.
        Assert.Equal(Enumerable.Range(-4, 6), platforms.Select(p => (int)p.y).Distinct().OrderBy(y => y));
        Assert.All(platforms, p => Assert.Equal(Math.Round(p.y), p.y));
        // Each thing stands on a platform, at the code's height and odds.
        foreach (var (name, low, high, odds) in new[] { ("box", 3.7f, 4.2f, 1 / 3f), ("bonus", 1.1f, 1.3f, 0.2f), ("elevator", -0.1f, -0.1f, 1 / 15f) })
        {
            var things = Made(name).Select(o => o.transform.position).ToList();
            // The 1e-4 margin covers float rounding in the height above the platform; an
            // elevator's offset is exactly -0.1.
            Assert.All(things, t => Assert.Contains(platforms, p => Math.Abs(t.x - p.x) <= 2 && t.y - p.y >= low - 1e-4 && t.y - p.y <= high + 1e-4));
            Assert.InRange(things.Count / (float)platforms.Count, odds * 0.6f, odds * 1.4f);
        }
    }

    [Fact]
    public void BonusThrowsUpOnlyInTheDeadWorld()
    {
        Play();
        MakeLevelTo(600);
        var bonuses = Made("bonus");
        Body.velocity = Vector2.zero;
        // In the living world, standing on a bonus for 60 frames neither removes it nor throws the
        // Character up.
        Place(bonuses[1].transform.position.x, 5);
        Program.Wait(60);
        Assert.Contains(bonuses[1], Engine.objects);
        Assert.True(Body.velocity.y <= 0);
        // Lands just left of the bonus, then runs into it with Jump held: the throw is not a jump.
        GoDead(bonuses[0].transform.position.x - 0.96f);
        Until(() => Body.velocity.y == 0);
        Program.Hold("Horizontal", 1);
        Program.Wait(1);
        Program.Hold("Jump", 1);
        Program.Wait(1);
        Assert.DoesNotContain(bonuses[0], Engine.objects);
        Assert.Equal(25, Body.velocity.y);
    }

    [Fact]
    public void ElevatorTakesTheCharacterBackToTheLivingWorld()
    {
        Play();
        // Two thousand units make sure at least one elevator exists.
        MakeLevelTo(2000);
        var elevator = Made("elevator")[0];
        var x = elevator.transform.position.x;
        var left = Part(elevator, "elevatorLeft");
        var leftOpen = Part(elevator, "leftOpen");
        var controller = Character.GetComponent<CharacterController>();
        Body.velocity = Vector2.zero;
        Place(x, 3);
        Program.Wait(60);
        // In the living world the elevator leaves the controller on, so it does nothing there.
        Assert.True(controller.enabled);
        GoDead(x);
        bool pulled = false, openedDead = false, openedAlive = false, movedWithControl = false;
        var lastY = elevator.transform.position.y;
        Until(() =>
        {
            // The flags are ORed each frame, so each event only has to happen at some point before
            // the elevator is destroyed, in any frame.
            pulled |= !controller.enabled && Math.Abs(Character.transform.position.x - x) <= 0.1f;
            openedDead |= left.transform.position == leftOpen.transform.position && !WorldManager.IsAlive();
            openedAlive |= left.transform.position == leftOpen.transform.position && WorldManager.IsAlive();
            movedWithControl |= elevator && elevator.transform.position.y < lastY && controller.enabled;
            // The elevator's bool conversion turns false once it is destroyed, so lastY keeps its
            // last height, later asserted as -8.
            lastY = elevator ? elevator.transform.position.y : lastY;
            return !elevator;
        });
        Assert.True(pulled && openedDead && openedAlive && movedWithControl);
        Assert.True(WorldManager.IsAlive());
        Assert.Equal(-8, lastY, 3);
    }

    [Fact]
    public void BoxHitFromBelowGivesANewCardOnce()
    {
        Play();
        var box = OpenBox();
        var card = Part(box, "card");
        var yellow = Sprite(box) == "yellowBox";
        Assert.Equal(yellow ? "yellowCard" : "blueCard", Sprite(card));
        var owned = Owned(yellow);
        // A fresh save gives exactly one owned card, n, of the box's colour.
        var n = Assert.Single(owned);
        // The year is 2017 when n is at or below the last 2017 index of that colour, else 2018;
        // the picture name is 1-based, so n 0 gives Picture1.
        var year = n <= (yellow ? Scenes.idxLast2017Yellow : Scenes.idxLast2017Blue) ? 2017 : 2018;
        var text = "Nouvelle carte: " + (yellow ? Scenes.yellowNames : Scenes.blueNames)[n] + " (" + year + ")";
        Assert.Equal(text, Text("NewCardText"));
        Assert.Equal((yellow ? "yellowPicture" : "bluePicture") + (n + 1), Sprite(Part(card, "cardImage")));
        // Jump stays held, so the box is hit again while the card rises.
        Until(() => !card.activeSelf);
        Assert.Equal(box.transform.position.y + 6, card.transform.position.y, 3);
        Assert.Equal(owned, Owned(yellow));
        Assert.Empty(Owned(!yellow));
        Assert.Equal(text, Text("NewCardText"));
    }

    [Fact]
    public void CardsAreSavedAndCounted()
    {
        // Each character stands for one card, as the asserted 6/7 and 4/5 show; only the last card
        // of each colour is missing.
        PlayerPrefs.SetString("yellowStatus", "1111110");
        PlayerPrefs.SetString("blueStatus", "11110");
        Play();
        Assert.Equal(("6/7", "4/5", ""), (Text("YellowCount"), Text("BlueCount"), Text("FinalText")));
        var yellow = Sprite(OpenBox()) == "yellowBox";
        // Whichever colour the box is, it gives that colour's last card, dated 2018.
        Assert.Equal("Nouvelle carte: " + (yellow ? "Straw Hat" : "Cold River") + " (2018)", Text("NewCardText"));
        Assert.Equal(yellow ? ("7/7", "4/5", "") : ("6/7", "5/5", ""), (Text("YellowCount"), Text("BlueCount"), Text("FinalText")));
        // Boxes are opened one after another until both colours are full and FinalText is set;
        // Menu then Play reloads the saved statuses and shows the congratulation.
        for (int i = 1; Text("FinalText") == ""; i++)
            OpenBox(i);
        Program.Click("Menu");
        Play();
        Assert.Equal(("7/7", "5/5", Congratulation), (Text("YellowCount"), Text("BlueCount"), Text("FinalText")));
    }

    [Fact]
    public void InGameGalleryStopsTheCharacter()
    {
        Play();
        Program.Hold("Horizontal", 1);
        // Right is held when the gallery opens; the controller is turned off, x speed is zeroed
        // and the Character stays put for ten frames, then moves again after Close.
        Program.Wait(2);
        Program.Click("Gallery");
        var controller = Character.GetComponent<CharacterController>();
        Assert.False(controller.enabled);
        Assert.Equal(0, Body.velocity.x);
        var x = Character.transform.position.x;
        Program.Wait(10);
        Assert.Equal(x, Character.transform.position.x);
        Program.Click("Close");
        Assert.True(controller.enabled);
        Assert.False(Active("GalleryPanel"));
        Program.Wait(5);
        Assert.True(Character.transform.position.x > x);
    }

    [Fact]
    public void GalleryPagesShowOwnedCardsAndWrap()
    {
        PlayerPrefs.SetString("blueStatus", "10000");
        PlayerPrefs.SetString("yellowStatus", "0000001");
        Play();
        Program.Click("Gallery");
        // Three slots per page: blue 1 to 3 and 4 to 5, then yellow 1 to 3, 4 to 6 and 7, giving
        // five pages; a missing slot is inactive.
        Assert.Equal("1/5", Text("PageNb"));
        Assert.Equal(("blueCard", "bluePicture1", ""), (Sprite("Slot1Card"), Sprite("Slot1Picture"), Text("Slot1Number")));
        // An unowned card shows its number and no picture, and its slot does not accept the click.
        Assert.Equal(("blueCard", null, "2"), (Sprite("Slot2Card"), Sprite("Slot2Picture"), Text("Slot2Number")));
        Assert.False(Program.Click("Slot2"));
        Program.Click("NextPage");
        Assert.Equal(("2/5", "4", "5", false), (Text("PageNb"), Text("Slot1Number"), Text("Slot2Number"), Active("Slot3")));
        Program.Click("NextPage");
        Assert.Equal(("3/5", "yellowCard", "3"), (Text("PageNb"), Sprite("Slot1Card"), Text("Slot3Number")));
        Program.Click("PrevPage");
        Program.Click("PrevPage");
        Program.Click("PrevPage");
        // Three PrevPage clicks from page 3 wrap round to page 5, and NextPage from there wraps to
        // page 1.
        Assert.Equal(("5/5", "yellowPicture7", false), (Text("PageNb"), Sprite("Slot1Picture"), Active("Slot2")));
        Program.Click("NextPage");
        Assert.Equal("1/5", Text("PageNb"));
        Assert.True(Program.Click("Slot1"));
    }

    [Fact]
    public void CardDetailsGoThroughOwnedCards()
    {
        PlayerPrefs.SetString("blueStatus", "10010");
        PlayerPrefs.SetString("yellowStatus", "0100000");
        Play();
        Program.Click("Gallery");
        Func<(string, string, string, string, string)> details = () =>
            (Sprite("DetailCard"), Sprite("DetailPicture"), Text("DetailTitle"), Text("DetailYear"), Text("DetailNum"));
        Assert.True(Program.Click("Slot1"));
        Assert.Equal(("blueCard", "bluePicture1", "Deep Sea", "2017", "1/5"), details());
        // NextCard and PrevCard step only through owned cards, blue before yellow, and wrap at
        // both ends.
        Program.Click("NextCard");
        Assert.Equal(("blueCard", "bluePicture4", "Blue Moon", "2018", "4/5"), details());
        Program.Click("NextCard");
        Assert.Equal(("yellowCard", "yellowPicture2", "Golden Gate", "2017", "2/7"), details());
        Program.Click("NextCard");
        Assert.Equal(("blueCard", "1/5"), (Sprite("DetailCard"), Text("DetailNum")));
        Program.Click("PrevCard");
        Assert.Equal(("yellowCard", "2/7"), (Sprite("DetailCard"), Text("DetailNum")));
        Program.Click("PrevCard");
        Assert.Equal(("blueCard", "4/5"), (Sprite("DetailCard"), Text("DetailNum")));
        Program.Click("CloseCard");
        Assert.False(Active("CardDetails"));
    }

    [Fact]
    public void BackToMenuLoadsTheMenu()
    {
        Play();
        // Going back to the menu unloads the level, so the Character is gone.
        Assert.True(Program.Click("Menu"));
        Assert.True(Active("MainPanel"));
        Assert.Null(Character);
    }

    [Fact]
    public void BoxLandedOnStaysShut()
    {
        Play();
        MakeLevelTo(600);
        var box = Made("box")[0];
        Body.velocity = Vector2.zero;
        // Dropped from 2 above, the Character rests on the box for 100 frames without opening it.
        Place(box.transform.position.x, box.transform.position.y + 2);
        Program.Wait(100);
        Assert.True(Character.transform.position.y > box.transform.position.y);
        Assert.Equal("closedBox", Sprite(box));
    }

    [Fact]
    public void BoxWithEveryCardOwnedSaysSo()
    {
        PlayerPrefs.SetString("yellowStatus", "1111111");
        PlayerPrefs.SetString("blueStatus", "11111");
        Play();
        var box = OpenBox();
        var yellow = Sprite(box) == "yellowBox";
        // With every card owned, the box names its colour, shows no card image and leaves the
        // counts as they were.
        Assert.Equal("Vous avez déjà toutes les cartes " + (yellow ? "jaunes" : "bleues"), Text("NewCardText"));
        Assert.Null(Sprite(Part(Part(box, "card"), "cardImage")));
        Assert.Equal(("7/7", "5/5"), (Text("YellowCount"), Text("BlueCount")));
    }
}
