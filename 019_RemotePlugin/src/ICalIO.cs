/*
 * Contract for a dialog shown via ShowDialog, then asked for a filename, a settings path and its
 * result.
 */
namespace Remote_Plugin
{
    public interface ICalIO
    {
        string GetFilename();
        void ShowDialog();

        void MessmodusSetzen(bool recal, Data data);
        void FarbeSetzen(Calvitro.Gamma.ThemeDark systemFarben);

        string PfadRückgabeFürSettingsSpeicherung();

        bool GetDialogResoult();
    }
}
