using System;

namespace System.Security
{
    /// <summary>
    /// Tagging to a method which contains security dynamic code.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true, Inherited = false)]
    internal sealed class DynamicSecurityMethodAttribute : Attribute
    {

        /// <summary>
        /// Default constructor
        /// </summary>
        public DynamicSecurityMethodAttribute()
            : base()
        {
        }
    }
}
