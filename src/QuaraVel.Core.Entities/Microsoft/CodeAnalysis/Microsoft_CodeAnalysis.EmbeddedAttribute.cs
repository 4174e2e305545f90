#if !NET40 && !NET35 && !NET20
namespace Microsoft.CodeAnalysis
{
    /// <summary>
    /// Indicates that the specified symbol was brought into the compilation
    /// from a symbol generation.  This allows tool features like find all
    /// references to avoid showing these in their list by default.
    /// Because this attribute was not explicitly written, it is not considered visible to users
    /// </summary>
    internal sealed class EmbeddedAttribute : System.Attribute
    {
    }
}
#endif
