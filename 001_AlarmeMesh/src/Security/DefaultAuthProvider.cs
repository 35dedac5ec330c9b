/*
 * Grants an operation when its name, compared case-insensitively, is in the list of strings given
 * at construction.
 */
using System.Linq;
using System;

namespace AlarmeMesh.Security
{
    public class DefaultAuthProvider : AuthProvider
    {
        /// <summary>
        /// Static, so constructing a second provider replaces the list for every instance.
        /// </summary>
        private static string[] _operations;
        public DefaultAuthProvider(object[] parameters)
        {
            _operations = parameters.Cast<string>().ToArray();
        }

        public override bool CheckAccess(string operation)
        {
            if (string.IsNullOrEmpty(operation))
            {
                return false;
            }
            else 
                return ((_operations != null) && (_operations.Length > 0))
                    && _operations.Any(p => p.ToUpperInvariant() == operation.ToUpperInvariant());
        }

        public override bool CheckAccess(object commandParameter)
        {
            // Convert.ToString turns null into an empty string, which is denied, and other values
            // into their text, such as 5 into "5".
            string operation = Convert.ToString(commandParameter);

            return CheckAccess(operation);
        }
    }
}
