// The example host: takes its options, then one command a line from standard input (README).
using System;
using System.Linq;

var host = new Host();
for (int i = 0; i < args.Length; i++) {
	if (args[i] == "--select") Constants.DEBUG_SELECT = true;
	if (args[i] == "--no-diffuse") host.noDiffuse = true;
	if (args[i] == "--debug") host.debugRound = args.Skip(i + 1).Take(4).Select(int.Parse).ToArray();
}
for (string line; (line = Console.ReadLine()) != null;) {
	try {
		Console.Write(host.Do(line));
	} catch (Exception e) {
		Console.WriteLine("error: " + e.Message);
	}
}
