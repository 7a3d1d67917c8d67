// Stands in for the phone's launcher and its user: starts the app, then reads commands from standard input
// and prints the screen after each one.
using System;
using System.IO;

namespace PhoneHost
{
    public static class Program
    {
        public static void Main()
        {
            var stdout = new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true };
            var phone = new Phone();
            phone.Start();
            stdout.WriteLine(phone.Run("show"));
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                if (line.Trim().Length == 0) continue;
                stdout.WriteLine("> " + line.Trim());
                stdout.WriteLine(phone.Run(line));
            }
        }
    }
}
