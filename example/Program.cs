// The start: builds the bar's scene as build index 0 and plays it from commands typed on standard
// input, one a line, printing a status line after each.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

EngineHost.RegisterScene(0, Bar.Build);
SceneManager.LoadScene(0);
EngineHost.RunFrames(1);
Console.WriteLine(Bar.Positions());
Console.WriteLine(Bar.Usage);
string line;
while (!Bar.quit && (line = Console.ReadLine()) != null)
{
    Console.WriteLine(Bar.Run(line) ? Bar.Status() : Bar.Usage);
}
