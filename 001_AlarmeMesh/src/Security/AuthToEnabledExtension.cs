/*
 * XAML markup extension that turns an operation name into a bool for a property such as IsEnabled,
 * by asking AuthProvider.Instance.
 */
using System;
using System.Windows.Markup;

namespace AlarmeMesh.Security
{
    [MarkupExtensionReturnType(typeof(bool))]
    public class AuthToEnabledExtension : MarkupExtension
    {
        public string Operation { get; set; }

        public AuthToEnabledExtension()
        {
            try { Operation = string.Empty; }
            catch (Exception) { }
        }

        public AuthToEnabledExtension(string operation)
        {
            try { Operation = operation; }
            catch (Exception) { }
        }

        /// <summary>
        /// Runs once when the XAML is loaded, so later permission changes are not reflected. A
        /// missing or empty Operation gives false.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (string.IsNullOrEmpty(Operation))
            {
                return false;
            }
            else
            {
                return AuthProvider.Instance.CheckAccess(Operation);
            }
        }
    }
}
