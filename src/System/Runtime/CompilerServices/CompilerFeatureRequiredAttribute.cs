using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Represents a currently empty implementation for compilers in older
    /// Unity versions not providing certain compiler extensions that
    /// might be necessary.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = false)]
    internal sealed class CompilerFeatureRequiredAttribute : Attribute
    {
        /// <summary>
        /// Declared here so the attribute resolves on Unity versions whose runtime does not provide
        /// it; the compiler only needs the name and shape.
        /// </summary>
        public CompilerFeatureRequiredAttribute(string featureName)
        {
        }

        /// <summary>Gets the name of the compiler feature.</summary>
        public string FeatureName { get; }

        /// <summary>Gets or sets a value indicating whether the compiler can choose to allow access to the location where this attribute is applied if it does not understand <see cref="P:System.Runtime.CompilerServices.CompilerFeatureRequiredAttribute.FeatureName" />.</summary>
        public bool IsOptional { get; set; }

        /// <summary>The <see cref="T:System.Runtime.CompilerServices.CompilerFeatureRequiredAttribute" /> name used for C# ref structs.</summary>
        public const string RefStructs = "RefStructs";

        /// <summary>The <see cref="T:System.Runtime.CompilerServices.CompilerFeatureRequiredAttribute" /> name used for C# required members.</summary>
        public const string RequiredMembers = "RequiredMembers";
    }
}
