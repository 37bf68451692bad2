// The library's example: run it with MockData.txt in the working directory (see the README).
using System;
using MockGyrfalconService;

var service = new MockService();
Console.WriteLine("Details:");
foreach (var row in service.GetActivityDetails(DateTime.Today, DateTime.Now))
    Console.WriteLine($"{row.Rank}\t{row.TimeSpent}\t{row.Activity}\t{row.Document}\t{row.Overview}\t{row.Category}\t{row.Productivity}");
Console.WriteLine("Grouped:");
foreach (var row in service.GetActivityGrouped(DateTime.Today, DateTime.Now))
    Console.WriteLine($"{row.Activity}\t{row.TimeSpent}");
