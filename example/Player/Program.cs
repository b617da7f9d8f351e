// The host's part: starts the player and reads one command a line from standard input.
using System;
using System.IO;

public static class Program
{
    public static void Main()
    {
        // UTF-8 output keeps the scene's Chinese texts readable.
        Console.OutputEncoding = System.Text.Encoding.UTF8;
        string storage = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
        // An unset or empty variable falls back to a folder in the user's profile.
        if (string.IsNullOrEmpty(storage))
            storage = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".hololens-training");
        string cloud = Environment.GetEnvironmentVariable("CLOUD_PLATFORM_URL");
        // Without the variable, the cloud platform is expected on the local machine at port 5080.
        if (string.IsNullOrEmpty(cloud)) cloud = "http://127.0.0.1:5080";
        Console.WriteLine("device storage: " + storage);
        Console.WriteLine("cloud platform: " + cloud);
        var player = new Player(Console.Out, storage, cloud);
        player.Start();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Piped commands are echoed so the transcript shows each command above its output.
            if (Console.IsInputRedirected) Console.WriteLine("> " + line);
            if (!player.Execute(line)) return;
        }
        // End of input sends quit, so the app ends through the same path as a typed quit.
        player.Execute("quit");
    }
}
