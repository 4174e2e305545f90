/*
 * Declares two empty, internal, sealed marker attributes under their well-known full names,
 * Microsoft.CodeAnalysis.EmbeddedAttribute and
 * System.Runtime.CompilerServices.IsReadOnlyAttribute, so they can be applied inside this
 * assembly. Both accept classes, structs, enums, constructors, methods, properties, fields,
 * events, interfaces and delegates, and both are excluded from code coverage. IsReadOnlyAttribute
 * itself carries the Embedded marker declared above it.
 */
using System;

namespace Microsoft.CodeAnalysis
{
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Delegate)]
    internal sealed class EmbeddedAttribute : Attribute
    {

    }
}
namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Delegate)]
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::Microsoft.CodeAnalysis.Embedded]
    internal sealed class IsReadOnlyAttribute : System.Attribute
    {
    }
}
