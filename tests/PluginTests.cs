/*
 * Checks with a minimal plugin that a new plugin holds a placeholder start-up context, ID 0 with
 * no connector, until a host assigns its own.
 */
using System;
using DotNetResolver.Plugins;
using Xunit;

namespace Tests
{
    public class PluginTests
    {
        class TestPlugin : Plugin
        {
            public override string Name { get { return "Test"; } }
            public override void Entrypoint() { }
        }

        [Fact]
        public void HostReplacesPlaceholderContext()
        {
            var plugin = new TestPlugin();
            Assert.Equal(0, plugin.StartUpContext.PluginID);
            Assert.Null(plugin.StartUpContext.Connector);

            plugin.StartUpContext = new PluginStartUpContext(7, null);
            Assert.Equal(7, plugin.StartUpContext.PluginID);
            Assert.Equal(new Version(3, 0, 0, 0), plugin.MinimumVersion);
        }
    }
}
