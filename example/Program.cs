/*
 * Runs each input line as a command on the scene given, else scene 0.
 */
using System;
using JalroNex.Example;

Host.Start(args.Length > 0 ? int.Parse(args[0]) : 0);
string line;
while ((line = Console.ReadLine()) != null)
{
    var output = Host.Run(line);
    if (output.Length > 0) Console.WriteLine(output);
}
