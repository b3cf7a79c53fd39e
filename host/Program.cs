// The start: does the engine's part and no more. It builds the game's root GameStateManager,
// driven by an AutoUpdateMachine as the game drives its machines, and runs the stand-in's frame
// loop until Application.Quit is called or for the number of frames given (default 600).
using System;
using bounce;
using UnityEngine;

static class Program
{
    static int Main(string[] _asArgs)
    {
        int iFrames = _asArgs.Length > 0 ? int.Parse(_asArgs[0]) : 600;

        new GameObject("EventManager", typeof(EventManager));

        // Built inactive so that its fields are set before Awake, as a scene would hand it in.
        GameObject oRoot = new GameObject("GameStateManager");
        oRoot.SetActive(false);
        GameStateManager oManager = oRoot.AddComponent<GameStateManager>();
        AutoUpdateMachine oDriver = oRoot.AddComponent<AutoUpdateMachine>();
        oDriver.m_oTarget = new FENVERIXComponentStateMachine { m_oComponent = oManager };
        oRoot.SetActive(true);

        EngineLoop.Run(iFrames);
        Console.WriteLine("bounce: " + Time.frameCount + " frames" + (Application.quitRequested ? ", quit" : ""));
        return 0;
    }
}
