// Stands in for an Android phone running the app: reads commands from standard input, one a line,
// and prints the screen after each (see Phone.cs). End of input quits.
using System;

var phone = new StandInPhone.Phone();
Console.WriteLine(phone.Start(args));
string line;
while (!phone.HasQuit && (line = Console.ReadLine()) != null)
{
    Console.WriteLine("> " + line);
    Console.WriteLine(phone.Run(line));
}
phone.Stop();
