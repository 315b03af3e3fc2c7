namespace Calvitro.Gamma.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.11.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("C:\\")]
        public string DefaultPath {
            get {
                return ((string)(this["DefaultPath"]));
            }
            set {
                this["DefaultPath"] = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0, 181, 0")]
        public global::System.Drawing.Color FarbeRTL {
            get {
                return ((global::System.Drawing.Color)(this["FarbeRTL"]));
            }
            set {
                this["FarbeRTL"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("190, 190, 190")]
        public global::System.Drawing.Color FarbeDTF {
            get {
                return ((global::System.Drawing.Color)(this["FarbeDTF"]));
            }
            set {
                this["FarbeDTF"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("180, 0, 0")]
        public global::System.Drawing.Color FarbeTrans {
            get {
                return ((global::System.Drawing.Color)(this["FarbeTrans"]));
            }
            set {
                this["FarbeTrans"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("255, 200, 5")]
        public global::System.Drawing.Color FarbeAnalyser {
            get {
                return ((global::System.Drawing.Color)(this["FarbeAnalyser"]));
            }
            set {
                this["FarbeAnalyser"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2, 250, 250")]
        public global::System.Drawing.Color FarbeRest {
            get {
                return ((global::System.Drawing.Color)(this["FarbeRest"]));
            }
            set {
                this["FarbeRest"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("186, 117, 255")]
        public global::System.Drawing.Color FarbePIMimVsTime {
            get {
                return ((global::System.Drawing.Color)(this["FarbePIMimVsTime"]));
            }
            set {
                this["FarbePIMimVsTime"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("186, 50, 255")]
        public global::System.Drawing.Color FarbeSweepPIM {
            get {
                return ((global::System.Drawing.Color)(this["FarbeSweepPIM"]));
            }
            set {
                this["FarbeSweepPIM"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2")]
        public float StärkeKurvenLinie {
            get {
                return ((float)(this["StärkeKurvenLinie"]));
            }
            set {
                this["StärkeKurvenLinie"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool DeltaABS {
            get {
                return ((bool)(this["DeltaABS"]));
            }
            set {
                this["DeltaABS"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("800")]
        public int BildExportBreite {
            get {
                return ((int)(this["BildExportBreite"]));
            }
            set {
                this["BildExportBreite"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("566")]
        public int BildExportHöhe {
            get {
                return ((int)(this["BildExportHöhe"]));
            }
            set {
                this["BildExportHöhe"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("4")]
        public double Auswahlradius {
            get {
                return ((double)(this["Auswahlradius"]));
            }
            set {
                this["Auswahlradius"] = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("5")]
        public string BildSpeichernFilter {
            get {
                return ((string)(this["BildSpeichernFilter"]));
            }
            set {
                this["BildSpeichernFilter"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Language {
            get {
                return ((string)(this["Language"]));
            }
            set {
                this["Language"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Printer1 {
            get {
                return ((string)(this["Printer1"]));
            }
            set {
                this["Printer1"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Printer2 {
            get {
                return ((string)(this["Printer2"]));
            }
            set {
                this["Printer2"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool DruckerSortiert {
            get {
                return ((bool)(this["DruckerSortiert"]));
            }
            set {
                this["DruckerSortiert"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::System.DateTime LastUpdate {
            get {
                return ((global::System.DateTime)(this["LastUpdate"]));
            }
            set {
                this["LastUpdate"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string UpdatePath {
            get {
                return ((string)(this["UpdatePath"]));
            }
            set {
                this["UpdatePath"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://updates.example/download/repo/KOM/Mesprove/Extern")]
        public string UpdateServer {
            get {
                return ((string)(this["UpdateServer"]));
            }
            set {
                this["UpdateServer"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public int ComPortNr {
            get {
                return ((int)(this["ComPortNr"]));
            }
            set {
                this["ComPortNr"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string VorlagePath {
            get {
                return ((string)(this["VorlagePath"]));
            }
            set {
                this["VorlagePath"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double UpdateDays {
            get {
                return ((double)(this["UpdateDays"]));
            }
            set {
                this["UpdateDays"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LogoPath {
            get {
                return ((string)(this["LogoPath"]));
            }
            set {
                this["LogoPath"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool VorlageAnwendenDeleteMarkers {
            get {
                return ((bool)(this["VorlageAnwendenDeleteMarkers"]));
            }
            set {
                this["VorlageAnwendenDeleteMarkers"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool VorlageAnwendenDeleteLimits {
            get {
                return ((bool)(this["VorlageAnwendenDeleteLimits"]));
            }
            set {
                this["VorlageAnwendenDeleteLimits"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ImportPath {
            get {
                return ((string)(this["ImportPath"]));
            }
            set {
                this["ImportPath"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0, 0")]
        public global::System.Drawing.Size DialogNamenMessungenÄndernBounds {
            get {
                return ((global::System.Drawing.Size)(this["DialogNamenMessungenÄndernBounds"]));
            }
            set {
                this["DialogNamenMessungenÄndernBounds"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ExportImmerHell {
            get {
                return ((bool)(this["ExportImmerHell"]));
            }
            set {
                this["ExportImmerHell"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("250, 250, 250")]
        public global::System.Drawing.Color FarbeCL {
            get {
                return ((global::System.Drawing.Color)(this["FarbeCL"]));
            }
            set {
                this["FarbeCL"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("150, 150, 150")]
        public global::System.Drawing.Color FarbeSWR {
            get {
                return ((global::System.Drawing.Color)(this["FarbeSWR"]));
            }
            set {
                this["FarbeSWR"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("150, 150, 0")]
        public global::System.Drawing.Color FarbeDTFSWR {
            get {
                return ((global::System.Drawing.Color)(this["FarbeDTFSWR"]));
            }
            set {
                this["FarbeDTFSWR"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("186, 0, 255")]
        public global::System.Drawing.Color FarbeDTP {
            get {
                return ((global::System.Drawing.Color)(this["FarbeDTP"]));
            }
            set {
                this["FarbeDTP"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("86, 150, 255")]
        public global::System.Drawing.Color FarbeOTDR {
            get {
                return ((global::System.Drawing.Color)(this["FarbeOTDR"]));
            }
            set {
                this["FarbeOTDR"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2")]
        public double PdfRandOben {
            get {
                return ((double)(this["PdfRandOben"]));
            }
            set {
                this["PdfRandOben"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public double PdfRandUnten {
            get {
                return ((double)(this["PdfRandUnten"]));
            }
            set {
                this["PdfRandUnten"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1.5")]
        public double PdfRandRechts {
            get {
                return ((double)(this["PdfRandRechts"]));
            }
            set {
                this["PdfRandRechts"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool PdfÖffnen {
            get {
                return ((bool)(this["PdfÖffnen"]));
            }
            set {
                this["PdfÖffnen"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double PdfRandLinks {
            get {
                return ((double)(this["PdfRandLinks"]));
            }
            set {
                this["PdfRandLinks"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool KeinLogo {
            get {
                return ((bool)(this["KeinLogo"]));
            }
            set {
                this["KeinLogo"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("17")]
        public int DatensatzIconGröße {
            get {
                return ((int)(this["DatensatzIconGröße"]));
            }
            set {
                this["DatensatzIconGröße"] = value;
            }
        }    
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("17")]
        public int TraceIconGröße {
            get {
                return ((int)(this["TraceIconGröße"]));
            }
            set {
                this["TraceIconGröße"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LetzterOpenSavePfad {
            get {
                return ((string)(this["LetzterOpenSavePfad"]));
            }
            set {
                this["LetzterOpenSavePfad"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int MinPlotNamenLänge {
            get {
                return ((int)(this["MinPlotNamenLänge"]));
            }
            set {
                this["MinPlotNamenLänge"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool PlotnamenKürzen {
            get {
                return ((bool)(this["PlotnamenKürzen"]));
            }
            set {
                this["PlotnamenKürzen"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool OperatorEingabefenster {
            get {
                return ((bool)(this["OperatorEingabefenster"]));
            }
            set {
                this["OperatorEingabefenster"] = value;
            }
        }
    }
}
