/*
 * Starts a fresh server on a free loopback port for each run and builds the screen against it. It
 * then pipes the command script through the reader while capturing console output, and restores
 * the console and stops the server even on failure. The helpers slice that text by show, by first
 * matching line, or by counting occurrences. Test parallelization is off because each run changes
 * process-wide state: Console.Out, environment variables and the static Folder.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Runs typed commands through MainScreen's builder and command reader, as MainScreen.exe does, against the Rio4WCF replacement started in-process with fresh data; returns what they print.</summary>
public static class Pantalla
{
    /// <summary>
    /// Resolved once by walking up from the test binaries to the folder holding Rio4.sln; stub data
    /// and print scripts are located under it.
    /// </summary>
    public static readonly string Root = FindRoot(AppDomain.CurrentDomain.BaseDirectory);
    /// <summary>
    /// Folder of the latest run, kept so tests can read the files it wrote after Run returns.
    /// </summary>
    public static string Folder;

    public static string Run(string commands)
    {
        // A unique folder per run keeps the spool and print output of one test out of the next.
        Folder = Path.Combine(Path.GetTempPath(), "rio4-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("LCPRINTER_SPOOL", Path.Combine(Folder, "spool"));
        string print = Path.Combine(Root, "stubs", "print");
        // The stub print folder is prepended only once, because PATH persists across runs in the
        // same process; the colon separator is the Unix form.
        if (!Environment.GetEnvironmentVariable("PATH").StartsWith(print))
            Environment.SetEnvironmentVariable("PATH", print + ":" + Environment.GetEnvironmentVariable("PATH"));
        // Binding to port 0 lets the OS choose a free port, which is read back and released for
        // the server to take.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        var servidor = new Rio4WCF.Servidor("http://localhost:" + port + "/Rio4WCF/", Path.Combine(Root, "stubs", "Rio4WCF", "datos.json"));
        servidor.Start();
        var output = new StringWriter();
        var console = Console.Out;
        // Everything the builder and reader write to Console goes into the returned text.
        Console.SetOut(output);
        try
        {
            MainScreenBuilder.Build("http://localhost:" + port + "/Rio4WCF", Folder);
            CommandReader.Run(new StringReader(commands));
        }
        finally
        {
            // Restoring the console and stopping the server in finally keeps a failing script from
            // leaving the redirect or the server in place for later runs.
            Console.SetOut(console);
            servidor.Stop();
        }
        return output.ToString();
    }

    /// <summary>The lines that show prints for the object named name (its first one).</summary>
    public static string Line(string output, string name)
    {
        // Accepts a trimmed line that equals name or starts with name plus a space, so a shorter
        // name does not match a longer one; returns that trimmed line, or null when none matches.
        foreach (var line in output.Split('\n'))
            if (line.TrimStart().StartsWith(name + " ") || line.Trim() == name) return line.Trim();
        return null;
    }

    /// <summary>The commands of a login.</summary>
    public static string Login(string usuario, string password)
    {
        return "type Authentication.txtUsuario " + usuario + "\ntype Authentication.txtContraseña " + password + "\nclick Authentication.btnIngresar_click\nwait\n";
    }

    /// <summary>The output split at each show: [0] before the first one.</summary>
    public static string[] Shows(string output) { return output.Replace("\r", "").Split(new[] { "> show" }, StringSplitOptions.None); }

    public static int Count(string text, string part)
    {
        // Removing every occurrence shortens the text by count × part length: text "abab" with
        // part "ab" gives (4 − 0) / 2 = 2. Carriage returns are stripped first so multi-line parts
        // still match.
        return (text.Replace("\r", "").Length - text.Replace("\r", "").Replace(part, "").Length) / part.Length;
    }

    /// <summary>
    /// Each step trims the trailing slash first, because GetDirectoryName on a path ending in a
    /// separator returns that same folder.
    /// </summary>
    static string FindRoot(string folder)
    {
        while (!File.Exists(Path.Combine(folder, "Rio4.sln"))) folder = Path.GetDirectoryName(folder.TrimEnd('/'));
        return folder;
    }
}
