using System;

namespace Common.Attributes
{
    /// <summary>
    /// required that a default constructor exist
    ///
    /// useful for .Net serialization/deserialization and command processing
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class PrivateDefaultConstructorAttribute : Attribute
    {
        /// <summary>
        /// EnforcePrivate defaults to true. Set EnforcePrivate = false where the attribute is
        /// applied to opt out.
        /// </summary>
        public PrivateDefaultConstructorAttribute()
        {
            mEnforcePrivate = true;
        }

        public bool EnforcePrivate
        {
            get
            {
                return mEnforcePrivate;
            }
            set
            {
                mEnforcePrivate = value;
            }
        }
        private bool mEnforcePrivate;
    }
}
