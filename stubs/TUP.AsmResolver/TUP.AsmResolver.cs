// Stand-in for TUP.AsmResolver, the product maker's own assembly library, which is not to be had.
// It holds only the types that the plugin library names; no line calls a member of them.
namespace TUP.AsmResolver
{
    public class Win32Assembly { }
}

namespace TUP.AsmResolver.NET.Specialized
{
    public class MetaDataMember { }
    public class AssemblyDefinition { }
    public class AssemblyReference { }
}
