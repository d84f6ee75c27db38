using System;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Data;

namespace Phistory
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// MD5 (Util.GetHashString) of the product key that Activation accepts.
        /// </summary>
        public const String KEY = "7c4f9b6758782f0c147d78b86233806a";

        /// <summary>
        /// Name of the registry value that holds the activated user.
        /// </summary>
        public const String REG_KEY_PASS = "Pass";

        /// <summary>
        /// The formatted text is exactly as long as the format, so AuthorityProvider can cut it off
        /// by the format's length.
        /// </summary>
        public const String DEFAULT_FULL_DATE_FORMAT = "yyyyMMddHHmmss";

        /// <summary>
        /// First run: 432 seconds a pixel shows a few days across the window, the last of them
        /// ending about now.
        /// </summary>
        public const long DEFAULT_SCALE = 4320000000L;
        public static readonly long DEFAULT_TIME = DateTime.Now.AddDays(-5).Ticks;

        /// <summary>
        /// File of the saved index in Util.GetSettingPath()
        /// </summary>
        private const String INDEX_FILE_NAME = "index.dat";

        public PictureManager PictureManager { get; set; }

        protected override void OnStartup(StartupEventArgs e)
        {
            // Every view subscribes to DataChanged of this provider in its constructor, so it has
            // to exist before Window1 is built.
            ObjectDataProvider provider = new ObjectDataProvider();
            provider.ObjectType = typeof(CultureResources);
            provider.MethodName = "GetResourceInstance";
            this.Resources.Add("ResourcesInstance", provider);

            Phistory.Properties.Resources.Culture = CultureInfo.GetCultureInfo(Phistory.Properties.Settings.Default.language);

            // The thumbnail store opens its files there as soon as the first thumbnail is asked for
            string settingPath = Util.GetSettingPath();
            if (!Directory.Exists(settingPath))
            {
                Directory.CreateDirectory(settingPath);
            }

            string indexPath = Path.Combine(settingPath, INDEX_FILE_NAME);
            if (File.Exists(indexPath))
            {
                this.PictureManager = (PictureManager)Util.LoadFromBinaryFile(indexPath);
            }

            base.OnStartup(e);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            if (this.PictureManager != null)
            {
                Util.SaveToBinaryFile(this.PictureManager, Path.Combine(Util.GetSettingPath(), INDEX_FILE_NAME));
            }
            base.OnExit(e);
        }
    }
}
