using System;
using System.Linq;
using UnityEngine;

// The start: builds one level's scene, lets the level start, drives the bus through the trigger tags in the order
// given, and prints what a player would see after the start and after each stop.
if (args.Length == 0 || !int.TryParse(args[0], out int level))
{
    Console.Error.WriteLine("usage: dotnet run --project example -- LEVEL TAG...   (e.g. 7 Pickup Pick_2 Drop Final)");
    return 1;
}

string[] tags = args.Skip(1).ToArray();
LevelScene scene = new LevelScene(level, tags);
Engine.Advance(3);
Console.Write(scene.Report($"the start of level {level} (3 s)"));
float time = 3;
foreach (string tag in tags)
{
    scene.Drive(tag);
    time += 30;
    Console.Write(scene.Report($"{tag} ({time} s)"));
}
return 0;
