// MELMEREN.SourceCode.Data was the name of this part's assembly and the root of its resource
// names (the project upgrade sheets). Code in the icon code, the editor, the IDE and the object
// browser still imports it as a namespace, without using any type from it: the declaration below
// keeps those using directives valid. The model's types live in MELMEREN.SourceCode.UserData and
// MELMEREN.SourceCode.Project; nothing is declared here.

namespace MELMEREN.SourceCode.Data
{
}
