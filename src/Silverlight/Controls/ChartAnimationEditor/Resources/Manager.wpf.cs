/*
 * Lazily creates and caches one ResourceManager for the string resources embedded in the executing
 * assembly. If the assembly embeds a culture-specific resource, the manager uses that name instead
 * of the plain one. Current builds the manager from the UI culture on first use. ApplyCulture
 * replaces it for a given culture name and records that name. GetString reads through Current.
 */
using System.Text;
using System.Globalization;
using System.Reflection;
using System.Resources;
using Dorlalix.P5.Silverlight.ChartAnimationEditor.Animations;

namespace Dorlalix.P5.Silverlight.Controls.ChartAnimationEditor.Resources
{
    public static class Manager
    {
        private static ResourceManager m_Current = null;
        private static string m_CurrentCultureName = string.Empty;

        public static string CurrentCultureName
        {
            get
            {
                // Until a culture name has been recorded, this reports the UI culture's name.
                return string.IsNullOrEmpty(m_CurrentCultureName)
                    ? CultureInfo.CurrentUICulture.Name
                    : m_CurrentCultureName;
            }
        }

        public static void ApplyCulture(string cultureName)
        {
            // Returns early for an empty name or the already reported culture. Before any call,
            // passing the UI culture's name does nothing.
            if (CurrentCultureName == cultureName || string.IsNullOrEmpty(cultureName)) return;
            Assembly assembly = Assembly.GetExecutingAssembly();
            string nameResource = string.Format("{0}.Resources.Strings",
                AnimationsHelper.EditorType.Namespace);
            // The culture name is appended with no separator. With namespace A.B and culture
            // ru-RU, the probe is A.B.Resources.Stringsru-RU.resources. If that resource is
            // absent, the plain base name is kept.
            if (assembly.GetManifestResourceInfo(nameResource + cultureName + ".resources") != null)
            {
                nameResource = nameResource + cultureName;
            }

            m_CurrentCultureName = cultureName;
            m_Current = new ResourceManager(nameResource, assembly, null);
        }

        public static ResourceManager Current
        {
            get
            {
                // Built only once here; afterwards only ApplyCulture replaces it.
                if (m_Current == null)
                {
                    Assembly assembly = Assembly.GetExecutingAssembly();
                    string nameResource = string.Format("{0}.Resources.Strings",
                        AnimationsHelper.EditorType.Namespace);
                    if (assembly.GetManifestResourceInfo(nameResource + CultureInfo.CurrentUICulture.Name + ".resources") != null)
                    {
                        nameResource = nameResource + CultureInfo.CurrentUICulture.Name;
                    }

                    m_CurrentCultureName = CultureInfo.CurrentUICulture.Name;
                    m_Current = new ResourceManager(nameResource, assembly, null);
                }

                return m_Current;
            }
        }

        public static string GetString(string Name)
        {
            return Current.GetString(Name);
        }
    }
}
