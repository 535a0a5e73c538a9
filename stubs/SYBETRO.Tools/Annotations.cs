// Replacement of the maker's tools library, written from this project's calls (SYBETRO.PW).
using System;

namespace SYBETRO.Tools.Properties
{
    /// <summary>Marks a value that must not be null (documentation for readers and analyzers only).</summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Field |
                    AttributeTargets.Method | AttributeTargets.ReturnValue | AttributeTargets.Delegate)]
    public sealed class NotNullAttribute : Attribute { }
}
