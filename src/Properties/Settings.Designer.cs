namespace Phistory.Properties {
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    
    public sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
    }
}
