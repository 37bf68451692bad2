/*
 * Loads activity records from a tab-separated text file into DataFormat objects and can merge them
 * by activity, summing time spent. GetActivityGrouped gets a new list from GetActivityDetails on
 * each call, so the file is reread every time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace MockGyrfalconService
{
    public class MockService
    {
        /// <summary>
        /// Builds one record per line in file order; an empty file gives an empty list.
        /// </summary>
        public List<DataFormat> GetActivityDetails(DateTime startTime, DateTime endTime)
        {
            List<DataFormat> ret = new List<DataFormat>();
            // The relative path resolves against the process working directory.
            using(StreamReader sr = File.OpenText("MockData.txt"))
            {
                String read;
                while ((read = sr.ReadLine()) != null)
                {
                    // A line with fewer than seven tab-separated fields, or a non-numeric rank,
                    // time or productivity, throws and ends the whole read.
                    String[] splits = read.Split('\t');
                    DataFormat temp = new DataFormat
                    {
                        Rank = int.Parse(splits[0]),
                        TimeSpent = long.Parse(splits[1]),
                        Activity = splits[2],
                        Document = splits[3],
                        Overview = splits[4],
                        Category = splits[5],
                        Productivity = int.Parse(splits[6])
                    };
                    ret.Add(temp);
                }
            }
            return ret;
        }

        public List<DataFormat> GetActivityGrouped(DateTime startTime, DateTime endTime)
        {
            List<DataFormat> details = GetActivityDetails(startTime, endTime);
            Dictionary<String, DataFormat> dicts = new Dictionary<string, DataFormat>();
            // The first record for each activity is kept, and its TimeSpent grows in place while
            // its other fields stay from that first line. For example, lines with times 30 and 45
            // for one activity give a single record of 75. Activity names match by exact,
            // case-sensitive text.
            foreach (DataFormat df in details)
                if (dicts.ContainsKey(df.Activity))
                    dicts[df.Activity].TimeSpent = dicts[df.Activity].TimeSpent + df.TimeSpent;
                else
                    dicts.Add(df.Activity, df);

            return dicts.Values.ToList();
        }
    }
}
