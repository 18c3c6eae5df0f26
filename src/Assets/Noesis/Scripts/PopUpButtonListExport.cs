/*
 * Offers export actions in a pop-up: a screenshot, the project file, a CSV parts list, a parts
 * list mail and a SoMachine script. Each file export writes a file named after the current time,
 * records its name and the mail text in instance fields, and starts a coroutine that waits for the
 * file and then asks in an info pop-up whether to mail it. The answer reaches OnExportCallback,
 * which sends the mail if Yes was chosen and closes the pop-up, so these exports keep the pop-up
 * open until then. The screenshot and mail buttons close it at once.
 */
using UnityEngine;
using Noesis;
using System;

public class PopUpButtonListExport {
    /// <summary>
    /// Static, so CloseDialog can reach the pop-up without an instance; opening another pop-up
    /// replaces this reference.
    /// </summary>
    private static UIPopUpButtonListExport m_UIPopUp;
    /// <summary>
    /// Both fields are set by each export before its coroutine starts and read when it finishes, so
    /// a second export started before the first completes overwrites them.
    /// </summary>
    private string m_ExportedFile;
    private string m_MailText;
    public PopUpButtonListExport() {

    }
    public static UIPopUpButtonListExport OpenPopUp() {
        PopUpButtonListExport Dlg = new PopUpButtonListExport();
        return Dlg.Init();
    }

    public static void CloseDialog() {
        //close the Pop Up
        MainWindow.RemoveUIElement(m_UIPopUp);
        // Also calls the main window to uncheck its export toggle button.
        MainWindow.GetInstance().UncheckExportToggleButton();
    }
    private UIPopUpButtonListExport Init() {
        m_UIPopUp = new UIPopUpButtonListExport();
        m_UIPopUp.AddWindow();

        m_UIPopUp.SetButtonText("btnPicture", MainWindow.GetString("PictureItemTxt"));
        m_UIPopUp.SetButtonCallback("btnPicture", OnPicture);

        m_UIPopUp.SetButtonCallback("btnClose", OnClose);

        m_UIPopUp.SetButtonText("btnConfig", MainWindow.GetString("ConfigItemTxt"));
        m_UIPopUp.SetButtonCallback("btnConfig", OnConfig);

        m_UIPopUp.SetButtonText("btnExportParts", MainWindow.GetString("ExportPartsItemTxt"));
        m_UIPopUp.SetButtonCallback("btnExportParts", OnExportParts);

        m_UIPopUp.SetButtonText("btnMailParts", MainWindow.GetString("MailPartsItemTxt"));
        m_UIPopUp.SetButtonCallback("btnMailParts", OnMailParts);
        if (Communication.IsMAPISendMailWAvailable()) {
            m_UIPopUp.SetButtonVisibility("btnMailParts", Visibility.Collapsed);
        }
        else {
            m_UIPopUp.SetButtonVisibility("btnMailParts", Visibility.Visible);
        }

        m_UIPopUp.SetButtonText("btnExportSoMachine", MainWindow.GetString("ExportSoMachineItemTxt"));
        m_UIPopUp.SetButtonCallback("btnExportSoMachine", OnExportSoMachineScript);
        return m_UIPopUp;
    }

    private void OnPicture(BaseComponent b, RoutedEventArgs args) {
        ScreenshotWindow.OpenDialog();

        CloseDialog();
    }

    private void OnConfig(BaseComponent b, RoutedEventArgs args) {
        ExportProject();
    }

    private void ExportProjectAsSomachineScript()
    {
        string Export = MainWindow.GetInstance().GetProject().GetExportPath();
        DateTime systemTime = DateTime.Now;

        // The stamp is 14 digits: year, month, day, then 24-hour hours, minutes and seconds, so
        // two exports within one second get the same name, and any existing file with that name is
        // deleted first.
        string FullFilename = "project" + systemTime.ToString("yyyyMMddHHmmss") + ".py";

        if (System.IO.File.Exists(Export + FullFilename))
        {
            System.IO.File.Delete(Export + FullFilename);
        }

        // Only the bare file name is passed here, while the coroutine below looks for the file
        // under the export path.
        MainWindow.GetInstance().GetProject().SaveAsSoMachineScript(FullFilename, true);
        m_ExportedFile = FullFilename;
        m_MailText = MainWindow.GetString("MailTxt");

        Coroutiner.instance.StartNonMonoCoroutine(CoWaitForFileAndExport(Export));
    }

    private void ExportProject() {
        string Export = MainWindow.GetInstance().GetProject().GetExportPath();
        DateTime systemTime = DateTime.Now;

        string FullFilename = "project" + systemTime.ToString("yyyyMMddHHmmss") + ".msx";

        if (System.IO.File.Exists(Export + FullFilename)) {
            System.IO.File.Delete(Export + FullFilename);
        }

        MainWindow.GetInstance().GetProject().Save(FullFilename, true);
        m_ExportedFile = FullFilename;
        m_MailText = MainWindow.GetString("MailTxt");

        Coroutiner.instance.StartNonMonoCoroutine(CoWaitForFileAndExport(Export));
    }

    private void OnExportParts(BaseComponent b, RoutedEventArgs args) {
        string partsListString = MainWindow.GetInstance().GetProject().GetPartsListForCSV();
        // The UTF-8 preamble is the three-byte byte order mark, copied in front of the text, so a
        // 100-byte text gives a 103-byte buffer.
        byte[] unicodePreamble = System.Text.Encoding.UTF8.GetPreamble();
        byte[] unicodeText = System.Text.Encoding.UTF8.GetBytes(partsListString);
        int intLength = unicodePreamble.Length + unicodeText.Length;
        byte[] fileData = new byte[intLength];
        unicodePreamble.CopyTo(fileData, 0);
        unicodeText.CopyTo(fileData, unicodePreamble.Length);
        DateTime systemTime = DateTime.Now;
        string Export = MainWindow.GetInstance().GetProject().GetExportPath();
        string FullFilename = "partslist_" + systemTime.ToString("yyyyMMddHHmmss") + ".csv";
        if (System.IO.File.Exists(Export + FullFilename)) {
            System.IO.File.Delete(Export + FullFilename);
        }

        // Writes the mark and the text bytes in order, one byte per call.
        using (var fs = new System.IO.FileStream(Export + FullFilename, System.IO.FileMode.Create)) {
            foreach (var dataByte in fileData) {
                fs.WriteByte(dataByte);
            }
            fs.Close();
        }
        m_ExportedFile = FullFilename;
        m_MailText = MainWindow.GetString("MailTxt");

        Coroutiner.instance.StartNonMonoCoroutine(CoWaitForFileAndExport(Export));
    }

    private System.Collections.IEnumerator CoWaitForFileAndExport(string FilePath) {
        // Checks once each time the coroutine resumes, yielding null in between, and keeps waiting
        // as long as the file is absent; m_ExportedFile is read on every check.
        while (!System.IO.File.Exists(FilePath + m_ExportedFile)) {
            yield return null;
        }

        OpenExplorerPopUp(OnExportCallback);
    }
    private void OpenExplorerPopUp(Func<string, bool> function) {
        // The buttons are passed as No then Yes; OnExportCallback compares the name it receives
        // with the localized Yes text.
        GenericInfoPopup.OpenDialog(MainWindow.GetString("GenericInfoPopupExportTxt"), string.Format(MainWindow.GetString("GenericInfoPopupExportShowTxt"), m_ExportedFile), MainWindow.GetString("GlobalNoBtn"), MainWindow.GetString("GlobalYesBtn"), function);
    }
    private bool OnExportCallback(string ButtonName) {
        if (ButtonName == MainWindow.GetString("GlobalYesBtn")) {
            // The attachment path joins the relative "Export/" folder with the stored file name.
            Communication.eMail(m_MailText, "Export/" + m_ExportedFile);
        }
        // Closes the pop-up whichever button was chosen, and true is the only result returned.
        CloseDialog();
        return true;
    }

    private void OnMailParts(BaseComponent b, RoutedEventArgs args) {
        // Sends the parts list as the mail text with no attachment.
        Communication.eMail(MainWindow.GetInstance().GetProject().GetPartsListForEmail(), null);

        CloseDialog();
    }

    private void OnExportSoMachineScript(BaseComponent b, RoutedEventArgs args)
    {
        ExportProjectAsSomachineScript();
    }

    private void OnClose(BaseComponent b, RoutedEventArgs args) {
        CloseDialog();
    }
}
