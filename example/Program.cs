// The start (Unity's part): builds MainScreen as the scene holds it, then runs the typed commands read from standard input.
using System;

public static class Program
{
    /// <summary>MainScreen.exe [WebServiceURL]: the run's folders go under $RIO4_RUN (default ./run).</summary>
    public static void Main(string[] args)
    {
        MainScreenBuilder.Build(args.Length > 0 ? args[0] : null, Environment.GetEnvironmentVariable("RIO4_RUN") ?? "run");
        CommandReader.Run(Console.In);
    }
}
