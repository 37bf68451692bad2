// Stand-in for the Plugin.Share package, which no registry serves here: the phone's share sheet.
// It writes the shared title and text to standard output.
using System;
using System.Threading.Tasks;
using Plugin.Share.Abstractions;

namespace Plugin.Share.Abstractions
{
    public class ShareMessage
    {
        public string Title { get; set; }
        public string Text { get; set; }
        public string Url { get; set; }
    }

    public class ShareOptions
    {
    }

    public interface IShare
    {
        Task<bool> Share(ShareMessage message, ShareOptions options = null);
    }
}

namespace Plugin.Share
{
    public class ShareSheet : IShare
    {
        public Task<bool> Share(ShareMessage message, ShareOptions options = null)
        {
            Console.WriteLine("[share] " + message.Title);
            Console.WriteLine(message.Text);
            if (message.Url != null)
                Console.WriteLine(message.Url);
            return Task.FromResult(true);
        }
    }

    public static class CrossShare
    {
        public static IShare Current { get; } = new ShareSheet();
    }
}
