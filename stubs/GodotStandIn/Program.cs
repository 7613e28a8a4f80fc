/*
 * The start: boots the game on the stand-in engine and reads one command a line from standard
 * input until the input ends or the game quits, printing the screen after each.
 */
using System;
using GodotStandIn;

Session session = new();
Console.WriteLine(session.Run("wait 0"));
string line;
while (!session.Ended && (line = Console.ReadLine()) != null)
{
	if (line.Trim().Length > 0) Console.WriteLine(session.Run(line));
}
