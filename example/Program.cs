// The start: registers the launcher's scene with the engine stand-in and runs its frame loop,
// reading the host's typed commands from standard input, until the launcher quits.
using System;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        Engine.RegisterScene(SceneBuilder.Build, typeof(LoginManager).Assembly);
        Engine.Run(Console.In);
    }
}
