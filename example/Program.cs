// The start: builds the scene, launches it and plays the commands read from standard input, one a
// line, printing what changed on screen after each. QuitGame or the end of input ends it.
using System;

Scene scene = new Scene();
foreach (string change in scene.Launch())
    Console.WriteLine(change);

string line;
while (!scene.quit && (line = Console.ReadLine()) != null)
{
    if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#"))
        continue;
    Console.WriteLine("> " + line.Trim());
    foreach (string change in scene.Run(line))
        Console.WriteLine(change);
}
