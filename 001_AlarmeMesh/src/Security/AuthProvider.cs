/*
 * Holds the single process-wide authorization provider that the commands and markup extensions
 * query. Derived classes supply the two CheckAccess overloads, and one of the Initialize methods
 * stores the instance that Instance returns. Until then Instance is null, and calling Initialize
 * again replaces the provider for all later checks.
 */
using System;

namespace AlarmeMesh.Security
{
    public abstract class AuthProvider
    {
        private static AuthProvider _instance;

        public abstract bool CheckAccess(string operation);
        public abstract bool CheckAccess(object commandParameter);

        /// <summary>
        /// Sets the Authentication/Authorization provider to be used by <see cref="AuthDelegateCommand"/>, 
        /// <see cref="AuthDelegateCommand{T}"/>, <see cref="AuthToEnabledExtension"/> and <see cref="AuthToVisibilityExtension"/>.
        /// This should be called at application bootstrapping, preferably right at application start.
        /// </summary>
        /// <typeparam name="TProvider">The authentication/authorization provider that implements <see cref="AuthProvider"/> and has 
        /// parameterless constructor.</typeparam>
        public static void Initialize<TProvider>() where TProvider : AuthProvider, new()
        {
            _instance = new TProvider();
        }

        /// <summary>
        /// Sets the Authentication/Authorization provider to be used by <see cref="AuthDelegateCommand"/>, 
        /// <see cref="AuthDelegateCommand{T}"/>, <see cref="AuthToEnabledExtension"/> and <see cref="AuthToVisibilityExtension"/>.
        /// This should be called at application bootstrapping, preferably right at application start.
        /// </summary>
        /// <typeparam name="TProvider">The authentication/authorization provider that implements <see cref="AuthProvider"/>.</typeparam>
        /// <param name="parameters"></param>
        public static void Initialize<TProvider>(object[] parameters)
        {
            // Finds a public constructor taking a single object[] and wraps parameters in another
            // array, so it arrives as that one argument instead of being spread. A type without
            // such a constructor fails on the null constructor, and one not derived from
            // AuthProvider fails the cast.
            _instance = (AuthProvider)typeof(TProvider).GetConstructor(new Type[] { typeof(object[]) }).Invoke(new object[] { parameters });
        }

        public static AuthProvider Instance
        {
            get { return _instance; }
        }
    }
}
