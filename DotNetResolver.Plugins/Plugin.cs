/*
 * Provides the abstract base that plugins derive from and the context object linking a plugin to
 * the host. A new plugin gets a placeholder context from its constructor. The settable
 * StartUpContext lets a host supply one that carries a plugin ID and an IConnector.
 */
using System;

using TUP.AsmResolver.NET;
using TUP.AsmResolver.NET.Specialized;

namespace DotNetResolver.Plugins
{
    public abstract class Plugin
    {
        private PluginStartUpContext _context;

        protected Plugin()
        {
            // Makes StartUpContext non-null right after construction; in this placeholder,
            // PluginID is 0 and Connector is null until a real context is assigned.
            StartUpContext = new PluginStartUpContext();
        }

        public PluginStartUpContext StartUpContext
        {
            get { return _context; }
            set { _context = value; }
        }

        public virtual Version MinimumVersion
        {
            get { return new Version(3, 0, 0, 0); }
        }
        public abstract string Name { get; }
        public abstract void Entrypoint();
        public virtual void OnBeforeAssemblyLoad(string assemblyLocation) { }
        public virtual void OnAfterAssemblyLoad(string assemblyLocation) { }

        public virtual void OnDecompilingMember(MetaDataMember member) { }
        public virtual void OnDecompiledMember(MetaDataMember member) { }
    }

    public class PluginStartUpContext
    {
        private readonly IConnector connector;
        private readonly int id;

        internal PluginStartUpContext() { }

        public PluginStartUpContext(int id, IConnector connector)
        {
            this.id = id;
            this.connector = connector;
        }

        public int PluginID
        {
            get { return id; }
        }

        public IConnector Connector
        {
            get { return connector; }
        }
    }
}
