/*
 * Offers disclaimer, about and instructions entries in a pop-up; each opens a TextInfoPopup with a
 * localized headline and text, then closes this pop-up through CloseDialog, which also unchecks
 * the main window's info toggle button. The pop-up is kept in a static field, so CloseDialog needs
 * no instance and opening another pop-up replaces the reference it removes.
 */
using UnityEngine;
using Noesis;

public class PopUpButtonListInfo {
    private static UIPopUpButtonListInfo m_UIPopUp;
    public PopUpButtonListInfo() {

    }
    public static UIPopUpButtonListInfo OpenPopUp() {
        PopUpButtonListInfo Dlg = new PopUpButtonListInfo();
        return Dlg.Init();
    }

    public static void CloseDialog() {
        //close the Pop Up
        MainWindow.RemoveUIElement(m_UIPopUp);
        MainWindow.GetInstance().UncheckInfoToggleButton();
    }
    private UIPopUpButtonListInfo Init() {
        m_UIPopUp = new UIPopUpButtonListInfo();
        m_UIPopUp.AddWindow();
        m_UIPopUp.SetButtonText("btnDisclaimer", MainWindow.GetString("DisclaimerHeadlineTxt"));
        m_UIPopUp.SetButtonCallback("btnDisclaimer", OnDisclaimer);

        // The close button only closes the pop-up, without opening any text.
        m_UIPopUp.SetButtonCallback("btnClose", OnClose);

        m_UIPopUp.SetButtonText("btnAbout", MainWindow.GetString("AboutHeadlineTxt"));
        m_UIPopUp.SetButtonCallback("btnAbout", OnAbout);

        m_UIPopUp.SetButtonText("btnInstructions", MainWindow.GetString("InstructionsHeadlineTxt"));
        m_UIPopUp.SetButtonCallback("btnInstructions", OnInstructions);

        return m_UIPopUp;
    }

    private void OnDisclaimer(BaseComponent b, RoutedEventArgs args) {
        TextInfoPopup.OpenWindow(MainWindow.GetString("DisclaimerHeadlineTxt"), MainWindow.GetString("DisclaimerTextTxt"));

        CloseDialog();
    }

    private void OnAbout(BaseComponent b, RoutedEventArgs args) {
        string AppVersion = MainWindow.GetAppVersion();
        string PartsDBVersion = MainWindow.GetPartsDBVersion();
        // The app version and parts database version fill the first and second format arguments of
        // the localized about text.
        TextInfoPopup.OpenWindow(MainWindow.GetString("AboutHeadlineTxt"), string.Format(MainWindow.GetString("AboutTextTxt"), AppVersion, PartsDBVersion));

        CloseDialog();
    }

    private void OnInstructions(BaseComponent b, RoutedEventArgs args) {
        TextInfoPopup.OpenWindow(MainWindow.GetString("InstructionsHeadlineTxt"), MainWindow.GetString("InstructionsTextTxt"));

        CloseDialog();
    }

    private void OnClose(BaseComponent b, RoutedEventArgs args) {
        CloseDialog();
    }
}
