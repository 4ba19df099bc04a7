/*
 * Command-line entry point: reads "--flag value" pairs into Options, starts the Player on the
 * console and feeds it standard input line by line until end of input or a quit command.
 */
using System;
using System.IO;
using UnityEngine;

namespace Example
{
    public static class Program
    {
        const string Usage = "usage: example [--width N] [--height N] [--dpi N] [--device MODEL] [--store googleplay|amazon] [--save FOLDER]";

        public static int Main(string[] args)
        {
            Options options = new Options();
            try
            {
                // Flags come in pairs; an odd count makes args[i + 1] throw
                // IndexOutOfRangeException, which the catch turns into the usage message.
                for (int i = 0; i < args.Length; i += 2)
                {
                    string value = args[i + 1];
                    switch (args[i])
                    {
                        case "--width": options.Width = int.Parse(value); break;
                        case "--height": options.Height = int.Parse(value); break;
                        case "--dpi": options.Dpi = float.Parse(value); break;
                        case "--device": options.Device = value; break;
                        // Only "amazon" and "googleplay", in lower case, are accepted; anything
                        // else throws FormatException.
                        case "--store": options.Store = value == "amazon" ? AndroidDistributionChannel.AmazonAppStore : value == "googleplay" ? AndroidDistributionChannel.GooglePlay : throw new FormatException(value); break;
                        case "--save": options.SaveFolder = value; break;
                        default: throw new FormatException(args[i]);
                    }
                }
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
            {
                Console.Error.WriteLine(Usage);
                // Exit code 2 for bad arguments; a normal run returns 0.
                return 2;
            }
            Player.Start(options, Console.Out);
            string line;
            while ((line = Console.ReadLine()) != null)
                if (!Player.Run(line))
                    break;
            return 0;
        }
    }
}
