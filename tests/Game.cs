using System;
using System.IO;
using System.Linq;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Plays the host as a player would, and reads what the worlds hold.</summary>
static class Game
{
    static int rooms;
    public static string Room;

    public static Host Do(this Host host, params string[] lines)
    {
        foreach (var line in lines) host.Run(line);
        return host;
    }

    /// <summary>A creates a room as the shooter, B joins it as the ghost; A starts and the first cooldown passes.</summary>
    public static Host Arena(bool start = true)
    {
        Room = "arena" + ++rooms;
        var host = new Host().Do("A type Alice", "A press connect", "A press create", "A type " + Room, "A press confirm",
            "B type Bob", "B press connect", "B press join", "B type " + Room, "B press confirm", "wait 0.1");
        return start ? host.Do("A press start", "wait 1") : host;
    }

    public static T Get<T>(this World world, string name = null) =>
        world.Objects.Where(o => name == null || o.name == name).Select(o => o.GetComponent<T>()).FirstOrDefault(c => c != null);

    public static GameObject Named(this World world, string name) => world.Objects.FirstOrDefault(o => o.name == name);
    public static int Count(this World world, string name) => world.Objects.Count(o => o.name == name);
    public static string Show(this World world) => Host.Show(world);

    public static string Output(Action action)
    {
        var writer = new StringWriter();
        var console = Console.Out;
        Console.SetOut(writer);
        try { action(); } finally { Console.SetOut(console); }
        return writer.ToString();
    }
}
