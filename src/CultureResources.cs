/*
 * Holds the selectable cultures and switches the language of the resource strings at run time.
 * ChangeCulture sets the culture on the generated Resources class first, then refreshes the
 * application's ObjectDataProvider so that bindings through it read the strings again.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Phistory
{
    class CultureResources
    {
        private static readonly List<CultureInfo> cultures = new List<CultureInfo>();
        private static ObjectDataProvider provider;

        static CultureResources()
        {
            cultures.Add(CultureInfo.GetCultureInfo("en"));
            cultures.Add(CultureInfo.GetCultureInfo("ja"));
        }

        public static IList<CultureInfo> Cultures
        {
            get { return cultures; }
        }

        public Phistory.Properties.Resources GetResourceInstance()
        {
            return new Phistory.Properties.Resources();
        }

        public static ObjectDataProvider ResourceProvider
        {
            get
            {
                // The provider is looked up once and cached; with no running application, null is
                // returned and the lookup is tried again on the next call.
                if (provider == null && Application.Current != null)
                {
                    provider = (ObjectDataProvider)Application.Current.FindResource("ResourcesInstance");
                }
                return provider;
            }
        }

        public static void ChangeCulture(CultureInfo culture)
        {
            Phistory.Properties.Resources.Culture = culture;
            ResourceProvider.Refresh();
        }
    }
}
