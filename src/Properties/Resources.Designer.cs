namespace Phistory.Properties {
    /// <summary>
    ///   指定された型の文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder クラスが ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Phistory.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   すべてについて、現在のスレッドの CurrentUICulture プロパティをオーバーライドします
        ///   現在のスレッドの CurrentUICulture プロパティをオーバーライドします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Activation に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Activation {
            get {
                return ResourceManager.GetString("Activation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ad に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Ad {
            get {
                return ResourceManager.GetString("Ad", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Background に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Background {
            get {
                return ResourceManager.GetString("Background", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cancel に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   CheckUpdate に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string CheckUpdate {
            get {
                return ResourceManager.GetString("CheckUpdate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   CurrentLocalVersion に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string CurrentLocalVersion {
            get {
                return ResourceManager.GetString("CurrentLocalVersion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   DateFormat に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string DateFormat {
            get {
                return ResourceManager.GetString("DateFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   FilesCompleted に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string FilesCompleted {
            get {
                return ResourceManager.GetString("FilesCompleted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Foreground に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Foreground {
            get {
                return ResourceManager.GetString("Foreground", resourceCulture);
            }
        }
        
        /// <summary>
        ///   GeneratingIndex に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string GeneratingIndex {
            get {
                return ResourceManager.GetString("GeneratingIndex", resourceCulture);
            }
        }
        
        /// <summary>
        ///   GoDLSite に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string GoDLSite {
            get {
                return ResourceManager.GetString("GoDLSite", resourceCulture);
            }
        }
        
        /// <summary>
        ///   HomeURL に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string HomeURL {
            get {
                return ResourceManager.GetString("HomeURL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ImageFolder に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ImageFolder {
            get {
                return ResourceManager.GetString("ImageFolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   InitializeCompleted に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string InitializeCompleted {
            get {
                return ResourceManager.GetString("InitializeCompleted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   InitializeDB に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string InitializeDB {
            get {
                return ResourceManager.GetString("InitializeDB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   InitializePhistory に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string InitializePhistory {
            get {
                return ResourceManager.GetString("InitializePhistory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   InvalidKey に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string InvalidKey {
            get {
                return ResourceManager.GetString("InvalidKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Key に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Key {
            get {
                return ResourceManager.GetString("Key", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Language に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Language {
            get {
                return ResourceManager.GetString("Language", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Later に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Later {
            get {
                return ResourceManager.GetString("Later", resourceCulture);
            }
        }
        
        /// <summary>
        ///   LatestVersion に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string LatestVersion {
            get {
                return ResourceManager.GetString("LatestVersion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   LatestVersionURL に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string LatestVersionURL {
            get {
                return ResourceManager.GetString("LatestVersionURL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Loading に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Loading {
            get {
                return ResourceManager.GetString("Loading", resourceCulture);
            }
        }
        
        /// <summary>
        ///   MenuAddStar に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string MenuAddStar {
            get {
                return ResourceManager.GetString("MenuAddStar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   MenuOpenFolder に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string MenuOpenFolder {
            get {
                return ResourceManager.GetString("MenuOpenFolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   MenuRemoveStar に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string MenuRemoveStar {
            get {
                return ResourceManager.GetString("MenuRemoveStar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   MenuRotLeft に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string MenuRotLeft {
            get {
                return ResourceManager.GetString("MenuRotLeft", resourceCulture);
            }
        }
        
        /// <summary>
        ///   MenuRotRight に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string MenuRotRight {
            get {
                return ResourceManager.GetString("MenuRotRight", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Name に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Name {
            get {
                return ResourceManager.GetString("Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   NeverCheckUpdate に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string NeverCheckUpdate {
            get {
                return ResourceManager.GetString("NeverCheckUpdate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   NewUpdateArrived に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string NewUpdateArrived {
            get {
                return ResourceManager.GetString("NewUpdateArrived", resourceCulture);
            }
        }
        
        /// <summary>
        ///   OK に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string OK {
            get {
                return ResourceManager.GetString("OK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   PremiumEditionURL に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string PremiumEditionURL {
            get {
                return ResourceManager.GetString("PremiumEditionURL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   PremiumFunction に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string PremiumFunction {
            get {
                return ResourceManager.GetString("PremiumFunction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   PremiumFunctionAlert に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string PremiumFunctionAlert {
            get {
                return ResourceManager.GetString("PremiumFunctionAlert", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Settings に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Settings {
            get {
                return ResourceManager.GetString("Settings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Show に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Show {
            get {
                return ResourceManager.GetString("Show", resourceCulture);
            }
        }
        
        /// <summary>
        ///   StartupUpdateCheck に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string StartupUpdateCheck {
            get {
                return ResourceManager.GetString("StartupUpdateCheck", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Synchronizing に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Synchronizing {
            get {
                return ResourceManager.GetString("Synchronizing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Thankyou に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Thankyou {
            get {
                return ResourceManager.GetString("Thankyou", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ThisIsTheLatestVersion に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ThisIsTheLatestVersion {
            get {
                return ResourceManager.GetString("ThisIsTheLatestVersion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   TipBack に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string TipBack {
            get {
                return ResourceManager.GetString("TipBack", resourceCulture);
            }
        }
        
        /// <summary>
        ///   TipDispNext に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string TipDispNext {
            get {
                return ResourceManager.GetString("TipDispNext", resourceCulture);
            }
        }
        
        /// <summary>
        ///   TipDispPrev に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string TipDispPrev {
            get {
                return ResourceManager.GetString("TipDispPrev", resourceCulture);
            }
        }
        
        /// <summary>
        ///   TipNext に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string TipNext {
            get {
                return ResourceManager.GetString("TipNext", resourceCulture);
            }
        }
        
        /// <summary>
        ///   TipOpenFolder に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string TipOpenFolder {
            get {
                return ResourceManager.GetString("TipOpenFolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   TipPrev に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string TipPrev {
            get {
                return ResourceManager.GetString("TipPrev", resourceCulture);
            }
        }
        
        /// <summary>
        ///   TipRotLeft に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string TipRotLeft {
            get {
                return ResourceManager.GetString("TipRotLeft", resourceCulture);
            }
        }
        
        /// <summary>
        ///   TipRotRight に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string TipRotRight {
            get {
                return ResourceManager.GetString("TipRotRight", resourceCulture);
            }
        }
        
        /// <summary>
        ///   TipStar に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string TipStar {
            get {
                return ResourceManager.GetString("TipStar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   UpdatePhistory に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string UpdatePhistory {
            get {
                return ResourceManager.GetString("UpdatePhistory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   UserLicense に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string UserLicense {
            get {
                return ResourceManager.GetString("UserLicense", resourceCulture);
            }
        }
        
        /// <summary>
        ///   WarnNameEmpty に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string WarnNameEmpty {
            get {
                return ResourceManager.GetString("WarnNameEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Welcome に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Welcome {
            get {
                return ResourceManager.GetString("Welcome", resourceCulture);
            }
        }
    }
}
