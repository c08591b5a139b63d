// Replaces the Seagull.Framework namespaces that the program only imports (plain stand-in):
// Seagull.Framework, .Logging, .WinForms, .WinForms.Docking and .Configuration. A namespace
// exists only when it declares a type, so each holds one empty internal type and nothing else.

namespace Seagull.Framework
{
    internal static class NamespacePlaceholder { }
}

namespace Seagull.Framework.Logging
{
    internal static class NamespacePlaceholder { }
}

namespace Seagull.Framework.WinForms
{
    internal static class NamespacePlaceholder { }
}

namespace Seagull.Framework.WinForms.Docking
{
    internal static class NamespacePlaceholder { }
}

namespace Seagull.Framework.Configuration
{
    internal static class NamespacePlaceholder { }
}
