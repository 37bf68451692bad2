// Stand-in for the Plugin.Connectivity package, which no registry serves here: the device's
// network state. It says connected unless a test's own call sets IsConnected otherwise.
namespace Plugin.Connectivity
{
    public class Connectivity
    {
        public bool IsConnected { get; set; } = true;
    }

    public static class CrossConnectivity
    {
        public static Connectivity Current { get; } = new Connectivity();
    }
}
