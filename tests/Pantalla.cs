using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Runs typed commands through MainScreen's builder and command reader, as MainScreen.exe does, and returns what they print.</summary>
public static class Pantalla
{
    public static string Folder;

    public static string Run(string commands, string url = null)
    {
        Folder = Path.Combine(Path.GetTempPath(), "rio4-" + Guid.NewGuid().ToString("N"));
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        try
        {
            MainScreenBuilder.Build(url, Folder);
            CommandReader.Run(new StringReader(commands));
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }
}
