// The host's part of starting the game: in Unity the engine loads the first scene, whose
// MainController builds the state machine, then calls Update every frame. Here this program makes
// that GameObject and runs the stand-in engine's frame loop, printing loading progress and state
// changes; the engine stand-in prints the game's own log. It stops after a number of frames
// (first argument, default 600) or on a key.
using System;
using System.Reflection;
using UnityEngine;

static class Program
{
    static int Main(string[] args)
    {
        int frames = args.Length > 0 ? int.Parse(args[0]) : 600;
        EngineLoop.Reset();
        Fenlano.StateLoading.OnLoadProgressUpdate += progress => Console.WriteLine("[host] loading progress " + progress.ToString("0.00"));

        var main = new GameObject("MainController").AddComponent<Fenlano.MainController>();
        FieldInfo machineField = typeof(Fenlano.MainController).GetField("stateMachine", BindingFlags.NonPublic | BindingFlags.Instance);
        object lastState = null;
        for (int frame = 0; frame < frames; frame++)
        {
            EngineLoop.RunFrame();
            var machine = (StateMachine)machineField.GetValue(main);
            object state = machine == null ? null : machine.CurrentState;
            if (state != lastState)
            {
                Console.WriteLine("[host] frame " + frame + ": state " + (state == null ? "none" : state.GetType().Name));
                lastState = state;
            }
            if (!Console.IsInputRedirected && Console.KeyAvailable)
                break;
        }
        Console.WriteLine("[host] stopped after " + Time.frameCount + " frames");
        return 0;
    }
}
