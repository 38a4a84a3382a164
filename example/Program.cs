using System;

using DotNetResolver.Plugins;

namespace Example
{
    // A plugin, and the part of a host that creates and starts it.
    class HelloPlugin : Plugin
    {
        public override string Name
        {
            get { return "Hello plugin"; }
        }

        public override void Entrypoint()
        {
            Console.WriteLine("{0}: ID {1}, minimum version {2}", Name, StartUpContext.PluginID, MinimumVersion);
        }
    }

    static class Program
    {
        static void Main()
        {
            Plugin plugin = new HelloPlugin();
            Console.WriteLine("Placeholder ID: {0}", plugin.StartUpContext.PluginID);
            // No host program here, so no connector is handed in.
            plugin.StartUpContext = new PluginStartUpContext(1, null);
            plugin.Entrypoint();
        }
    }
}
