/*
 * Shows a modal file list for saving the project under a new or existing name. The list of .msx
 * files comes from Project, and each entry has a delete button named after its file. Selecting or
 * double-clicking a file, or typing a name, sets m_SelectedFile. The OK button is enabled only for
 * a non-empty name without invalid file-name characters. Saving adds the .msx extension, asks
 * before overwriting a different existing project, closes the window and then calls Project.Save.
 * The window and its registered scroll viewer are kept in static fields, so they refer to the last
 * window opened.
 */
using System.IO;
using Noesis;
using static GCScrollViewerList;
using UnityEngine;
public class SaveFileWindow
{
    private string m_SelectedFile;

    private Noesis.Collection m_FileList;

    /// <summary>
    /// Holds the name of the delete button that was pressed, which is the file name, until the
    /// confirmation dialog answers.
    /// </summary>
    private string DeleteButtonName = string.Empty;

    private static UIFileWindow m_uiFileWindow;

    private static ScrollViewerListObject oScrollViewerListObject;

    public SaveFileWindow()
    { }

    /// <summary>
    /// Each call makes a new instance, which also replaces the static window reference that the
    /// handlers use.
    /// </summary>
    public static UIFileWindow OpenWindow()
    {
        SaveFileWindow oSaveFileWindow = new SaveFileWindow();
        return oSaveFileWindow.Init();
    }

    private UIFileWindow Init()
    {
        m_uiFileWindow = new UIFileWindow();
        m_uiFileWindow.AddWindow();
        m_uiFileWindow.SetTextBlockText("WindowTitle", MainWindow.GetString("SaveFileWindowTitleTxt"));
        m_uiFileWindow.SetTextBlockText("DescriptionLine1", MainWindow.GetString("SaveFileDescriptionLine1Txt"));
        m_uiFileWindow.SetTextBlockText("DescriptionLine2", MainWindow.GetString("SaveFileDescriptionLine2Txt"));
        m_FileList = new Noesis.Collection();
        m_uiFileWindow.SetListCollection("FileList", m_FileList);
        m_uiFileWindow.SetListSelectionMode("FileList", SelectionMode.Single);

        FileInfo[] loFiles = MainWindow.GetInstance().GetProject().GetAllProjectFiles();

        foreach (System.IO.FileInfo loLoop in loFiles)
        {
            FileWindowElement element = new FileWindowElement();
            //Filenames have to be shown in 2 lines when unicode chars are included, to prevent hitting the delete-button when double clicking the filename to open it
            if (!WordWrapper.IsStringUnicodeBelow0x400(loLoop.Name))
            {
                element.VisibilityUnicode = "Visible";
                element.VisibilityNormal = "Collapsed";
            }
            else
            {
                element.VisibilityUnicode = "Collapsed";
                element.VisibilityNormal = "Visible";
            }
            element.File = loLoop.Name;
            // Naming the button after the file is what lets OnDelete recover which file to delete.
            element.Delete = MainWindow.CreateButton(loLoop.Name, MainWindow.GetString("GlobalDeleteBtn"), OnDelete, null);
            element.Delete.SetWidth(210f);
            m_FileList.Add(element);
        }

        m_uiFileWindow.SetListSelectChangeCallback("FileList", OnSelectFile);
        m_uiFileWindow.SetListDoubleClickCallback("FileList", OnDoubleClickFile);

        // OK starts disabled until OnTextChanged accepts a name; prefilling the text box below
        // goes through that check.
        m_uiFileWindow.SetEnabled("btnOK", false);
        m_uiFileWindow.SetButtonCallback("btnOK", OnSaveFile);

        //fill in text input field with selected file
        m_uiFileWindow.SetUIElementVisible("lblDescription", Visibility.Visible);
        m_uiFileWindow.SetTextBlockText("lblDescription", MainWindow.GetString("SaveFileWindowFilenameTxt"));
        m_uiFileWindow.SetUIElementVisible("txtField", Visibility.Visible);
        m_uiFileWindow.SetTextBoxChangedCallback("txtField", OnTextChanged);
        m_uiFileWindow.SetTextBoxText("txtField", MainWindow.GetInstance().GetProject().GetCurrentProject());

        // Finds the ScrollViewer inside the ListView's template (its first child Border, then that
        // border's first child) and registers it in the main window's scroll list; ExitAndSave
        // unregisters the same object.
        oScrollViewerListObject = MainWindow.oScrollViewerList.Add(new ScrollViewerListObject(VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(m_uiFileWindow.FindName<ListView>("FileList"), 0u).As<Border>(), 0u).As<ScrollViewer>()));

        return m_uiFileWindow;
    }

    private void OnSelectFile(BaseComponent b, SelectionChangedEventArgs args)
    {
        ListBox listbox = b.As<ListBox>();
        if (listbox.GetSelectedIndex() != -1)
        {
            m_SelectedFile = listbox.GetSelectedItem().As<FileWindowElement>().File;
            m_uiFileWindow.SetTextBoxText("txtField", m_SelectedFile);
        }
    }

    private void OnDoubleClickFile(BaseComponent b, MouseButtonEventArgs args)
    {
        ListBox listbox = b.As<ListBox>();
        if (listbox.GetSelectedIndex() != -1)
        {
            m_SelectedFile = listbox.GetSelectedItem().As<FileWindowElement>().File;
            // A double-click saves at once, without waiting for the OK button.
            OnSaveFile(null, null);

        }
    }

    private void OnTextChanged(BaseComponent b, RoutedEventArgs args)
    {
        //check if input has valid characters
        TextBox tbField = b.As<TextBox>();
        // The limits are set again on every change; typed text is cut to 80 characters and a
        // single line.
        tbField.SetMaxLength(80);
        tbField.SetMaxLines(1);
        m_SelectedFile = tbField.GetText();
        bool bPressedEnter = false;
        // A newline in the text means Enter was pressed. It is stripped and written back to the
        // box, and a valid name is then saved straight away.
        if (m_SelectedFile.Contains("\n")) //after reading the selected file in a dialog, the text includes a newline
        {
            m_SelectedFile = m_SelectedFile.Replace("\n", string.Empty);
            tbField.SetText(m_SelectedFile);
            bPressedEnter = true;
        }

        bool bValidFilename = CheckForValidFilename(m_SelectedFile);

        if (m_SelectedFile == string.Empty) //validchars con't be empty
        {
            bValidFilename = false;
        }

        // check for valid component and enable ok button if additionally a component is selected
        if (!bValidFilename)
        {
            m_uiFileWindow.SetEnabled("btnOK", false); //not valid
        }
        else
        {
            m_uiFileWindow.SetEnabled("btnOK", true); // valid
            if (bPressedEnter && (m_SelectedFile != string.Empty))
            {
                OnSaveFile(null, null);
            }
        }
    }

    /// <summary>
    /// Only records the file and asks for confirmation; OnDeleteCallback does the actual removal.
    /// </summary>
    private void OnDelete(BaseComponent b, Noesis.RoutedEventArgs args)
    {
        Button btns = b.As<Button>();
        DeleteButtonName = btns.GetName();

        GenericInfoPopup.OpenDialog(MainWindow.GetString("FileDialogDeleteTitleTxt"), MainWindow.GetString("FileDialogDeleteContentTxt"), MainWindow.GetString("GlobalNoBtn"), MainWindow.GetString("GlobalYesBtn"), OnDeleteCallback);
    }

    /// <summary>
    /// Removes the entry from the visible list before deleting the file, and only for the Yes
    /// answer. Returning true in every case closes the popup.
    /// </summary>
    private bool OnDeleteCallback(string buttonName)
    {
        if (buttonName == MainWindow.GetString("GlobalYesBtn"))
        {
            string sProjectName = DeleteButtonName;
            RemoveFromList(sProjectName);
            MainWindow.GetInstance().GetProject().RemoveProject(sProjectName);
        }
        return true;
    }

    private void OnSaveFile(BaseComponent b, Noesis.RoutedEventArgs args)
    {
        // For example, "plant" becomes "plant.msx"; a name that already ends in .msx is left
        // unchanged.
        if (!m_SelectedFile.EndsWith(".msx"))
        {
            m_SelectedFile += ".msx";
        }
        //check, if file exists.
        string sCurrentlyOpenFile = MainWindow.GetInstance().GetProject().GetCurrentProject();
        // Saving over the project that is currently open needs no confirmation; any other existing
        // file asks first.
        if (MainWindow.GetInstance().GetProject().IsProjectExisting(m_SelectedFile) && sCurrentlyOpenFile != m_SelectedFile)
        {
            GenericInfoPopup.OpenDialog(MainWindow.GetString("SaveFileDialogOverwriteTitleTxt"), MainWindow.GetString("SaveFileDialogOverwriteContentTxt"), MainWindow.GetString("GlobalNoBtn"), MainWindow.GetString("GlobalYesBtn"), OnSaveFileCallback);
        }
        else
        {
            ExitAndSave();
        }
    }

    private bool OnSaveFileCallback(string buttonName)
    {
        if (buttonName == MainWindow.GetString("GlobalYesBtn"))
        {
            ExitAndSave();
        }
        return true;
    }

    /// <summary>
    /// The scroll viewer is unregistered and the window closed before the save, and a pending
    /// import request then runs after the project has been written.
    /// </summary>
    private void ExitAndSave()
    {
        MainWindow.oScrollViewerList.Remove(oScrollViewerListObject);
        m_uiFileWindow.OnCloseWindow(null, null);
        m_FileList.Clear();
        MainWindow.GetInstance().GetProject().Save(m_SelectedFile, false);
        if (MainWindow.m_ImportProjectRequested)
        {
            MainWindow.GetInstance().ImportProject();
        }
    }

    /// <summary>
    /// Rejects any name containing a character from the platform's invalid file-name set, checking
    /// one character at a time.
    /// </summary>
    private bool CheckForValidFilename(string fileName)
    {
        char[] invalidFileNameChars = Path.GetInvalidFileNameChars();
        foreach (char invalidChar in invalidFileNameChars)
        {
            string strInvalidChar = new string(invalidChar, 1);
            if (fileName.Contains(strInvalidChar))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Removes only the first entry with that exact file name; a name that is not listed is
    /// ignored.
    /// </summary>
    public void RemoveFromList(string fileName)
    {
        for (uint i = 0; i < m_FileList.Count(); i++)
        {
            FileWindowElement oElement = m_FileList.Get(i).As<FileWindowElement>();
            if (oElement.File == fileName)
            {
                m_FileList.RemoveAt(i);
                return;
            }
        }
    }
}
