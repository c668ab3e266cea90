using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// The engine stand-in is one world per process, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives the host as a user would, and reads what it prints.</summary>
static class Play {
    // Screen points from the README.
    public static readonly string[] SpawnAt = { "406 376", "448 474", "874 376", "832 474" };
    public static readonly string[] PutDown = { "564 384", "578 482", "716 384", "702 482" };
    public static readonly string[] ItemIn = { "566 362", "580 464", "714 362", "700 464" };
    public const int Lizard = 0, Salt = 1, Poison = 2, Book = 3;

    public static string Run(params string[] commands) => Capture(() => {
        foreach (var command in commands) {
            Host.Run(command);
        }
    });

    public static string Capture(Action act) {
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        try {
            act();
        } finally {
            Console.SetOut(console);
        }
        Assert.DoesNotContain("exception:", output.ToString());
        return output.ToString();
    }

    public static void Menu(int seed) {
        Console.SetOut(TextWriter.Null);
        Host.Start(seed);
    }

    /// <summary>Seed 11's ritual: a Lizard in quadrant 0, a Lizard in 3, a Salt in 3, then the first Lizard to 1.</summary>
    public static void Main(int seed = 11) {
        Menu(seed);
        Assert.Contains("scene: Main", Run("wait 7", "button Start", "wait 1.2"));
    }

    public static string Place(int spawn, int quadrant) =>
        Run("mouse " + SpawnAt[spawn], "click", "mouse " + PutDown[quadrant], "click", "wait 1");

    public static string Move(int from, int to) =>
        Run("mouse " + ItemIn[from], "click", "mouse " + PutDown[to], "click", "wait 1");

    public static Image Image(string name) => Object.FindObjectsOfType<Image>().First(i => i.name == name);

    public static int Count(string text, string line) => text.Split('\n').Count(l => l.Trim() == line);
}
