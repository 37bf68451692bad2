// Stand-in for the phone (see Host.cs): dotnet run --project stubs/PhoneHost -- <API base URL>,
// then one command a line: tap, type, date, row, toggle, more, back, quit.
using System;

var baseUrl = args.Length > 0 ? args[0] : "http://127.0.0.1:5080/";
if (!baseUrl.EndsWith("/"))
    baseUrl += "/";
var host = new PhoneHost.Host();
Console.Write(host.Start(baseUrl));
string line;
while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
{
    Console.WriteLine("> " + line);
    Console.Write(host.Do(line));
}
