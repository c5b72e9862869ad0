// Stands in for the Unity engine's scene loading, input and screen: registers the Menu and Lvl1
// scenes (Scenes.cs), loads the Menu, then reads one command a line from standard input and prints
// what the screen shows after each. It stops at the end of input or when the game quits.
using System;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    public static void Main()
    {
        var quit = false;
        Application.quitting += () => quit = true;
        Start();
        Print();
        string line;
        while (!quit && (line = Console.ReadLine()) != null)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 2 && words[0] == "click")
            {
                if (!Click(words[1]))
                    Console.WriteLine("no active button " + words[1]);
            }
            else if (words.Length == 3 && words[0] == "hold")
                Hold(words[1], float.Parse(words[2], CultureInfo.InvariantCulture));
            else if (words.Length == 2 && words[0] == "wait")
                Wait(int.Parse(words[1]));
            else
                Console.WriteLine("commands: click NAME, hold AXIS VALUE, wait N");
            Print();
        }
    }

    public static void Start()
    {
        Scenes.Register();
        SceneManager.LoadScene("Menu");
        Wait(1);
    }

    // Clicks the active, interactable button named name, then runs one frame.
    public static bool Click(string name)
    {
        if (!Engine.Click(name))
            return false;
        Wait(1);
        return true;
    }

    public static void Hold(string axis, float value)
    {
        Input.SetAxis(axis, value);
    }

    public static void Wait(int frames)
    {
        for (int i = 0; i < frames; i++)
            Engine.Frame();
    }

    private static void Print()
    {
        Console.WriteLine("----");
        var camera = Engine.All<Camera>().FirstOrDefault();
        var character = GameObject.Find("Character");
        if (camera)
        {
            var c = camera.backgroundColor;
            Console.WriteLine(Format("camera: background ({0:0.###}, {1:0.###}, {2:0.###}), culling mask {3}", c.r, c.g, c.b, camera.cullingMask));
        }
        if (character)
            Console.WriteLine("Character at " + Position(character));
        // Objects with a collider on a layer that the camera draws, within its view.
        foreach (var collider in Engine.All<Collider2D>().Where(c => camera && c.gameObject != character))
        {
            var p = collider.transform.position - camera.transform.position;
            if ((camera.cullingMask & 1 << collider.gameObject.layer) != 0 && Math.Abs(p.x) < 9 && Math.Abs(p.y) < 6)
                Console.WriteLine(collider.gameObject.name + " at " + Position(collider.gameObject));
        }
        foreach (var text in Engine.All<TextMeshProUGUI>())
            Console.WriteLine(text.gameObject.name + ": " + text.text);
        foreach (var image in Engine.All<Image>())
            Console.WriteLine(image.gameObject.name + ": " + (image.sprite ? image.sprite.name : "(none)"));
        foreach (var clip in Engine.played)
            Console.WriteLine("sound: " + clip.name);
        Engine.played.Clear();
        var buttons = Engine.All<Button>().Where(b => b.interactable).Select(b => b.gameObject.name);
        Console.WriteLine("buttons: " + string.Join(" ", buttons));
    }

    private static string Position(GameObject go)
    {
        return Format("({0:0.00}, {1:0.00})", go.transform.position.x, go.transform.position.y);
    }

    private static string Format(string format, params object[] values)
    {
        return string.Format(CultureInfo.InvariantCulture, format, values);
    }
}
