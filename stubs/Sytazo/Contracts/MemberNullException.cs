// Stand-in for Sytazo.Contracts.MemberNullException (the maker's utility library).
using System;

namespace Sytazo.Contracts
{
    /// <summary>
    /// A member that must be set is null.
    /// </summary>
    public class MemberNullException : NullReferenceException
    {
        public MemberNullException(string memberName)
            : base($"{memberName} is null.")
        {
        }
    }
}
