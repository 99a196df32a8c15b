// The namespaces under MELMEREN.Tools held the utilities of an older version of the library,
// which now live in MELMEREN.XUtility (and the updater in MELMEREN.SourceCode). About fifty
// files (most of them in the icon code, 016) still import these namespaces, without using any
// type from them: the declarations below keep those using directives valid. Nothing is declared
// in them; a type added here would be a second copy of one that already exists.

namespace MELMEREN.Tools
{
}

namespace MELMEREN.Tools.Resources
{
}

namespace MELMEREN.Tools.XUtil
{
}

namespace MELMEREN.Tools.Utility
{
}

namespace MELMEREN.Tools.Utility.CustomTypeDescriptors
{
}

namespace MELMEREN.Tools.Utility.Objects
{
}

namespace MELMEREN.Tools.Utility.StringFormatting
{
}
