/*
 * Hosts an IWindowsService interactively: Run starts it, then reads single keys without echo until
 * Q, turning P and R into pause and continue calls, and at the end stops, shuts down and disposes
 * the service in that order. HandleConsoleInput returns whether the loop should keep running; any
 * other key prints the key help and keeps running. WriteToConsole, which the installer also calls,
 * writes one coloured, flushed line and then restores the previous console colour.
 */
using System;

namespace NMServer.Framework
{
    /// <summary>
    /// Runs a service implementation as a console program: start, then P pauses, R resumes,
    /// Q stops and ends.
    /// </summary>
    public static class ConsoleHarness
    {
        public static void Run(string[] args, IWindowsService service)
        {
            string serviceName = service.GetType().Name;
            bool isRunning = true;

            service.OnStart(args);
            WriteToConsole(ConsoleColor.Green, "{0} started. [Q]uit, [P]ause, [R]esume", serviceName);

            while (isRunning)
            {
                // ReadKey(true) blocks until a key is pressed and does not echo it. P and R call
                // the service whatever its current state, so pressing P twice calls OnPause twice.
                isRunning = HandleConsoleInput(service, Console.ReadKey(true));
            }

            // In a console run the service gets both OnStop and OnShutdown before it is disposed.
            service.OnStop();
            service.OnShutdown();
            service.Dispose();
        }

        private static bool HandleConsoleInput(IWindowsService service, ConsoleKeyInfo key)
        {
            switch (key.Key)
            {
                case ConsoleKey.Q:
                    WriteToConsole(ConsoleColor.Yellow, "Stopping.");
                    return false;
                case ConsoleKey.P:
                    service.OnPause();
                    WriteToConsole(ConsoleColor.Yellow, "Paused.");
                    return true;
                case ConsoleKey.R:
                    service.OnContinue();
                    WriteToConsole(ConsoleColor.Green, "Resumed.");
                    return true;
                default:
                    WriteToConsole(ConsoleColor.Red, "Unknown command: [Q]uit, [P]ause, [R]esume");
                    return true;
            }
        }

        public static void WriteToConsole(ConsoleColor foregroundColor, string format, params object[] formatArguments)
        {
            ConsoleColor originalColor = Console.ForegroundColor;
            Console.ForegroundColor = foregroundColor;
            Console.WriteLine(format, formatArguments);
            Console.Out.Flush();
            Console.ForegroundColor = originalColor;
        }
    }
}
