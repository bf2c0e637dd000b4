/*
 * Declares the attribute in the namespace where the compiler looks for it, so it can be used even
 * where the framework does not supply it.
 */
using System;

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Allowed once per parameter and not inherited.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter, AllowMultiple = false, Inherited = false)]
    internal sealed class CallerArgumentExpressionAttribute : Attribute
    {
        private readonly string m_parameterName;

        public string ParameterName
        {
            get { return this.m_parameterName; }
        }
    }
}
