// The start: does the engine's part and no more. It builds the game's boot (Boot), runs the
// stand-in's frame loop until Application.Quit is called or for the number of frames given
// (default 600), and prints the name of the state running then and the language in effect.
using System;
using UnityEngine;

static class Program
{
    static int Main(string[] _asArgs)
    {
        int iFrames = _asArgs.Length > 0 ? int.Parse(_asArgs[0]) : 600;

        Boot oBoot = new Boot();
        oBoot.start();
        oBoot.run(iFrames);
        Console.WriteLine("bounce: " + Time.frameCount + " frames" + (Application.quitRequested ? ", quit" : "") + ", state " + oBoot.activeState().name
            + ", language " + bounce.Localization.getCurrentLanguage());
        return 0;
    }
}
