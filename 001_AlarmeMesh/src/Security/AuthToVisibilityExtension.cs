/*
 * XAML markup extension that shows an element only when AuthProvider.Instance grants the named
 * operation, and collapses it otherwise.
 */
using System;
using System.Windows;
using System.Windows.Markup;

namespace AlarmeMesh.Security
{
    [MarkupExtensionReturnType(typeof(Visibility))]
    public class AuthToVisibilityExtension : MarkupExtension
    {
        public string Operation { get; set; }

        public AuthToVisibilityExtension()
        {
            try { Operation = string.Empty; }
            catch (Exception) { }
        }

        public AuthToVisibilityExtension(string operation)
        {
            try { Operation = operation; }
            catch (Exception) { }
        }

        /// <summary>
        /// Uses Collapsed rather than Hidden, so denied elements take no layout space. As with any
        /// markup extension, the result is computed once when the XAML is loaded and is not
        /// refreshed.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (string.IsNullOrEmpty(Operation))
            {
                return Visibility.Collapsed;
            }
            else
            if (AuthProvider.Instance.CheckAccess(Operation))
            {
                return Visibility.Visible;
            }
            else
            {
                return Visibility.Collapsed;
            }
        }
    }
}
