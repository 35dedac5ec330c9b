using System;

namespace Common.DBSupport
{
    /// <summary>
    /// Attribute that marks a property to be used as a natural id for equals() and hashcode().
    /// </summary>
    [Serializable]
    public class DomainSignatureAttribute : Attribute
    {
    }

}
