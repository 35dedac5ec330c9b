/*
 * Commands whose permission check goes to the current AuthProvider: the command parameter is
 * passed to CheckAccess(object), while execution calls the wrapped action.
 */
using System;

namespace AlarmeMesh.Security
{
    public class AuthDelegateCommand : DelegateCommandBase
    {
        /// <summary>
        /// AuthProvider.Instance is read on every check, so Initialize must run before the command
        /// is queried, or the call fails on a null instance.
        /// </summary>
        public AuthDelegateCommand(Action executeMethod) : base(_ => executeMethod.Invoke(), _ => AuthProvider.Instance.CheckAccess(_))
        {
            if (executeMethod == null)
            {
                throw new ArgumentNullException("executeMethod");
            }
        }

        public void Execute()
        {
            this.Execute(null);
        }
    }

    public class AuthDelegateCommand<T> : DelegateCommandBase
    {
        public AuthDelegateCommand(Action<T> executeMethod) : base(_ => executeMethod.Invoke((T)_), _ => AuthProvider.Instance.CheckAccess(_))
        {
            if (executeMethod == null)
            {
                throw new ArgumentNullException("executeMethod");
            }

            Type type = typeof(T);
            if (type.IsValueType)
            {
                // Only reference types and Nullable types pass: string and int? are accepted,
                // while int throws, because casting a null parameter to a non-nullable value type
                // would fail.
                if ((type.IsGenericType == false) || (typeof(Nullable<>).IsAssignableFrom(type.GetGenericTypeDefinition()) == false))
                {
                    throw new InvalidCastException("T for AuthDelegateCommand<T> is not an object nor Nullable.");
                }
            }
        }

        // NotSupportedException - This class does not support the CanExecute method.
        public bool CanExecute(T parameter)
        {
            throw new NotSupportedException();
        }

        public void Execute(T parameter)
        {
            base.Execute(parameter);
        }
    }
}
