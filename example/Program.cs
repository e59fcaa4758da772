using System;
using System.Globalization;

// The game in a console: --data DIR (./saves), --device ID (device1), --seed N, --online; then one command a line
public static class Program
{
    /// <summary>
    /// Any unknown option, an option missing its value, or a --seed that is not an integer falls to
    /// the default case and exits with 2 before the host starts.
    /// </summary>
    public static int Main(string[] args)
    {
        string data = "./saves";
        string device = "device1";
        bool online = false;
        int? seed = null;
        for (int i = 0; i < args.Length; i++)
        {
            switch (args[i])
            {
                case "--data" when i + 1 < args.Length:
                    data = args[++i];
                    break;
                case "--device" when i + 1 < args.Length:
                    device = args[++i];
                    break;
                case "--seed" when i + 1 < args.Length && int.TryParse(args[i + 1], NumberStyles.Integer, CultureInfo.InvariantCulture, out int parsed):
                    seed = parsed;
                    i++;
                    break;
                case "--online":
                    online = true;
                    break;
                default:
                    Console.Error.WriteLine("usage: Example [--data DIR] [--device ID] [--seed N] [--online]");
                    return 2;
            }
        }

        Host.Start(data, device, online, seed);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            // Blank lines and lines starting with # are skipped, so a script can carry comments.
            if (line.Length == 0 || line.StartsWith("#"))
            {
                continue;
            }
            // With piped input, echo each command so the output reads as a transcript.
            if (Console.IsInputRedirected)
            {
                Console.WriteLine("> " + line);
            }
            // "quit" is still executed before the loop stops, so its answer is printed.
            Console.WriteLine(Host.Execute(line));
            if (line == "quit")
            {
                break;
            }
        }
        return 0;
    }
}
