namespace ValtaNix.UI
{
    using System.Diagnostics;
    using System.Reflection;
    using System.Windows;

    /// <summary>
    /// Settings of the ValtaNix.UI application
    /// </summary>
    internal class UIValtaNixSettings : DependencyObject
    {
        /// <summary>
        /// Construct a new instance of UIValtaNixSettings.
        /// </summary>
        public UIValtaNixSettings()
        {
            var assembly = Assembly.GetExecutingAssembly();
            var version = FileVersionInfo.GetVersionInfo(assembly.Location);

            // Both values are set once here; the properties have no setters, so bindings see them
            // as read-only.
            SetValue(VersionProperty, version.ProductVersion);
            SetValue(CopyrightProperty, version.LegalCopyright);
        }

        /// <summary>
        /// Gets the build version
        /// </summary>
        public string Version
        {
            get
            {
                // Null when the file carries no product version resource.
                return (string)GetValue(VersionProperty);
            }
        }

        /// <summary>
        /// Gets the legal copyright
        /// </summary>
        public string Copyright
        {
            get
            {
                return (string)GetValue(CopyrightProperty);
            }
        }

        /// <summary>
        /// Dependency properties
        /// </summary>
        public static readonly DependencyProperty VersionProperty = DependencyProperty.Register("Version", typeof(string), typeof(UIValtaNixSettings));

        /// <summary>
        /// Dependency properties
        /// </summary>
        public static readonly DependencyProperty CopyrightProperty = DependencyProperty.Register("Copyright", typeof(string), typeof(UIValtaNixSettings));
    }
}
