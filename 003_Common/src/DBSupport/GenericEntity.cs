/*
 * Non-generic abstract serializable shorthand for GenericEntity<long>, so subclasses need no type
 * argument.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;
 

namespace Common.DBSupport
{
    [Serializable]
    public abstract class GenericEntity : GenericEntity<long>
    {
    }
}
