/*
 * Tests MockService by writing a MockData.txt into a fresh temporary folder and making that folder
 * the working directory during each read. The detail and grouping tests use the lines of the
 * shipped file, and the failure test uses single hand-made lines. The asserts fix the field order
 * and the summing that the service's two read methods must keep.
 */
using System;
using System.IO;
using System.Linq;
using MockGyrfalconService;
using Xunit;

namespace MockGyrfalconService.Tests
{
    /// <summary>MockService reads MockData.txt from the working directory, so these run in one class, one at a time.</summary>
    public class MockServiceTests
    {
        /// <summary>
        /// The copy of MockData.txt next to the test assembly; its lines are copied into the
        /// temporary folder rather than read in place.
        /// </summary>
        static readonly string shipped = Path.Combine(AppContext.BaseDirectory, "MockData.txt");

        /// <summary>
        /// Writes the lines as MockData.txt into a new temporary folder, switches the working
        /// directory to it and runs read. The finally block restores the previous directory even
        /// when read throws, so a failing test leaves later tests where they started.
        /// </summary>
        static T InFolderWith<T>(string[] lines, Func<T> read)
        {
            var folder = Directory.CreateTempSubdirectory().FullName;
            var before = Directory.GetCurrentDirectory();
            File.WriteAllLines(Path.Combine(folder, "MockData.txt"), lines);
            Directory.SetCurrentDirectory(folder);
            try
            {
                return read();
            }
            finally
            {
                Directory.SetCurrentDirectory(before);
            }
        }

        [Fact]
        public void DetailsReadEveryLineWithItsFields()
        {
            var lines = File.ReadAllLines(shipped);
            var rows = InFolderWith(lines, () => new MockService().GetActivityDetails(DateTime.Today, DateTime.Now));

            // One detail row is expected per line; the tuple then checks seven fields of the first
            // row in a single comparison.
            Assert.Equal(lines.Length, rows.Count);
            var first = rows[0];
            Assert.Equal((1, 3600L, "Visual Studio", "MockService.cs", "Editing the service", "Software Development", 2),
                (first.Rank, first.TimeSpent, first.Activity, first.Document, first.Overview, first.Category, first.Productivity));
            Assert.Equal(-2, rows.Last().Productivity);
        }

        [Fact]
        public void GroupingGivesOneRowPerActivityWithTimesSummed()
        {
            var rows = InFolderWith(File.ReadAllLines(shipped), () => new MockService().GetActivityGrouped(DateTime.Today, DateTime.Now));

            // The five activities must come back in this order, each once; the shipped file holds
            // two Visual Studio lines (3600 and 1200), so the grouped row holds 4800.
            Assert.Equal(new[] { "Visual Studio", "Outlook", "Chrome", "Slack", "YouTube" }, rows.Select(r => r.Activity));
            Assert.Equal(3600 + 1200, rows.Single(r => r.Activity == "Visual Studio").TimeSpent);
            Assert.Equal(1800 + 300, rows.Single(r => r.Activity == "Outlook").TimeSpent);
        }

        [Fact]
        public void AShortLineOrANonNumericRankEndsTheRead()
        {
            // A line of six tab-separated fields, one short of the seven read, must throw
            // IndexOutOfRangeException; a rank of "first" that does not parse must throw
            // FormatException, checked through the grouping read.
            Assert.Throws<IndexOutOfRangeException>(() => InFolderWith(new[] { "1\t60\tChrome\tpage\tview\tReference" },
                () => new MockService().GetActivityDetails(DateTime.Today, DateTime.Now)));
            Assert.Throws<FormatException>(() => InFolderWith(new[] { "first\t60\tChrome\tpage\tview\tReference\t1" },
                () => new MockService().GetActivityGrouped(DateTime.Today, DateTime.Now)));
        }
    }
}
