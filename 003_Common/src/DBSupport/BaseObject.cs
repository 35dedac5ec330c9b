using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using NHibernate.Proxy;

namespace Common.DBSupport
{
    /// <summary>
    /// Base of the persistent objects: equality by the properties marked [DomainSignature];
    /// an object without such properties equals only itself.
    /// </summary>
    [Serializable]
    public abstract class BaseObject
    {
        private static readonly ConcurrentDictionary<Type, PropertyInfo[]> signatures = new ConcurrentDictionary<Type, PropertyInfo[]>();

        public override bool Equals(object obj)
        {
            var other = obj as BaseObject;
            if (ReferenceEquals(this, other)) return true;
            if (other == null || GetTypeUnproxied() != other.GetTypeUnproxied()) return false;

            var properties = SignatureProperties();
            return properties.Length > 0 && properties.All(p => Equals(p.GetValue(this, null), p.GetValue(other, null)));
        }

        public override int GetHashCode()
        {
            var properties = SignatureProperties();
            if (properties.Length == 0) return base.GetHashCode();

            int hash = GetTypeUnproxied().GetHashCode();
            foreach (var p in properties)
                hash = hash * 31 + (p.GetValue(this, null)?.GetHashCode() ?? 0);
            return hash;
        }

        /// <summary>
        /// The entity type, also for an NHibernate proxy (without loading it).
        /// </summary>
        protected virtual Type GetTypeUnproxied()
        {
            return NHibernateProxyHelper.GuessClass(this);
        }

        private PropertyInfo[] SignatureProperties()
        {
            return signatures.GetOrAdd(GetTypeUnproxied(), t => t.GetProperties().Where(p => p.IsDefined(typeof(DomainSignatureAttribute), true)).ToArray());
        }
    }
}
