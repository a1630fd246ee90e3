// The program's start: a match for two players in one process, played by commands on standard input, one a line
// (README.md lists them). The first argument, when given, seeds Random, so that a map can be played again.
using System;

var match = new Match(args.Length > 0 ? int.Parse(args[0]) : null);
string line;
while ((line = Console.ReadLine()) != null) Console.Write(match.Run(line));
