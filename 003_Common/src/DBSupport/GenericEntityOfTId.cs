using System;

namespace Common.DBSupport
{
    /// <summary>
    /// Persistent entity: Id and Version are mapped by the class maps (Common.Mappings).
    /// Two saved entities of the same type are equal when their Ids are.
    /// </summary>
    [Serializable]
    public abstract class GenericEntity<TId> : BaseObject
    {
        [NonSerialized]
        private int? cachedHashCode;

        public virtual TId Id { get; set; }

        public virtual int Version { get; set; }

        /// <summary>
        /// True while the entity has not been saved (no Id yet).
        /// </summary>
        public virtual bool IsTransient()
        {
            return Equals(Id, default(TId));
        }

        public override bool Equals(object obj)
        {
            var other = obj as GenericEntity<TId>;
            if (ReferenceEquals(this, other)) return true;
            if (other == null || GetTypeUnproxied() != other.GetTypeUnproxied()) return false;

            if (!IsTransient() && !other.IsTransient())
                return Id.Equals(other.Id);

            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            if (cachedHashCode.HasValue) return cachedHashCode.Value;

            // a transient entity keeps its hash code after it is saved (it may sit in a set)
            if (IsTransient())
            {
                cachedHashCode = base.GetHashCode();
                return cachedHashCode.Value;
            }
            return (GetTypeUnproxied().GetHashCode() * 31) ^ Id.GetHashCode();
        }
    }
}
