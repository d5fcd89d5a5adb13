/*
 * Starts the app on a data folder (the user profile's default, or the last --data value), prints
 * the screen tree, then passes each console line to Shell and prints its answer or error until
 * input ends or a command quits.
 */
using System;
using System.IO;

namespace Host
{
    /// <summary>
    /// dotnet run --project host [-- --data FOLDER]: starts the app and reads one command a line.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".survey-app");
            // Stopping one short of the end skips a trailing --data that has no folder after it.
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--data")
                {
                    data = args[i + 1];
                }
            }
            Console.OutputEncoding = System.Text.Encoding.UTF8;
            Shell shell = new Shell(data);
            Console.Write(shell.Tree());
            string line;
            while (!shell.quit && (line = Console.ReadLine()) != null)
            {
                try
                {
                    Console.Write(shell.Run(line));
                }
                catch (Exception e)
                {
                    // Shows the inner exception's message when there is one.
                    Console.WriteLine("error: " + (e.InnerException ?? e).Message);
                }
            }
            return 0;
        }
    }
}
