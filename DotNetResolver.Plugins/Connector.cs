using System.Windows.Forms;

using TUP.AsmResolver;
using TUP.AsmResolver.NET.Specialized;

namespace DotNetResolver.Plugins
{
    public interface IConnector
    {
        Plugin ParentPlugin { get; }
        void Disconnect();
        MetaDataMember CurrentMember { get; set; }
        uint CurrentMetaDataToken { get; }
        string CurrentDecompilation { get; }
        Language CurrentLanguage { get; set; }
        Win32Assembly CurrentAssembly { get; }
        AssemblyDefinition CurrentAssemblyDefinition { get; }
        void ReloadAssemblyTreeview();
        string DecompileObject(MetaDataMember member, Language language, bool onlyName);
        IControlManager ControlManager { get; }
        INavigator Navigator { get; }
        void ClearMemberCache(MetaDataMember member);
        void OpenAssembly(string file);
    }

    public interface IControlManager
    {
        void RemoveAllControls();

        // Tree menu
        void AddTreeMenuItem(ToolStripMenuItem item);
        void RemoveTreeMenuItem(ToolStripMenuItem item);

        void AddDecompilerMenuItem(ToolStripMenuItem item);
        void RemoveDecompilerMenuItem(ToolStripMenuItem item);

        void AddToolBarButton(ToolStripButton item);
        void RemoveToolBarButton(ToolStripButton item);

        void AddMenuItem(ToolStripMenuItem item);
        void RemoveMenuItem(ToolStripMenuItem item);

        void AddTabPage(TabPage item);
        void RemoveTabPage(TabPage item);
    }

    public interface INavigator
    {
        /// <summary>
        /// A metadata token is only meaningful within one assembly, so asmRef chooses which
        /// assembly the token is looked up in.
        /// </summary>
        void NavigateToMember(AssemblyReference asmRef, uint token);
    }

    public enum Language
    {
        MSIL,
        CSharp,
        VisualBasic
    }
}
