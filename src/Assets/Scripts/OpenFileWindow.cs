/*
 * Shows a window listing the project's saved files and lets the user open one, or delete one after
 * confirmation. Init fills the list and wires the callbacks. Selecting or double-clicking a row
 * stores its name in m_SelectedFile, which OnOpenFile passes to the project loader. Each row's
 * delete button uses the file name as its button name; OnDelete keeps that name in
 * DeleteButtonName until the confirmation callback uses it. The window and its scroll viewer
 * registration live in static fields, so each OpenWindow call replaces the previous ones.
 */
using Noesis;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.IO;


[Extended]
public class OpenFileWindow
{
    private static UIFileWindow m_uiFileWindow = null;
    private string m_SelectedFile;
    private Collection m_FileList;
    private static GCScrollViewerList.ScrollViewerListObject oScrollViewerListObject;

    private string DeleteButtonName = string.Empty;
    public OpenFileWindow()
    {
    }

    public static UIFileWindow OpenWindow()
    {
        var c = new OpenFileWindow();
        return c.Init();
    }

    UIFileWindow Init()
    {
        m_uiFileWindow = new UIFileWindow();
        m_uiFileWindow.AddWindow();
        m_uiFileWindow.SetTextBlockText("WindowTitle", MainWindow.GetString("OpenFileWindowTitleTxt"));
        m_uiFileWindow.SetTextBlockText("DescriptionLine1", MainWindow.GetString("OpenFileDescriptionLine1Txt"));
        m_uiFileWindow.SetTextBlockText("DescriptionLine2", MainWindow.GetString("OpenFileDescriptionLine2Txt"));

        m_FileList = new Collection();
        m_uiFileWindow.SetListCollection("FileList", m_FileList);

        m_uiFileWindow.SetListSelectionMode("FileList", SelectionMode.Single);
        FileInfo[] files = MainWindow.GetInstance().GetProject().GetAllProjectFiles();

        int i = 0;
        foreach (FileInfo f in files)
        {
            FileWindowElement fwe = new FileWindowElement();

            // Names made only of characters below U+0400 show the normal text variant; any other
            // name shows the Unicode-font variant.
            if (WordWrapper.IsStringUnicodeBelow0x400(f.Name))
            {
                fwe.VisibilityUnicode = "Collapsed";
                fwe.VisibilityNormal = "Visible";
            }
            else
            {
                fwe.VisibilityUnicode = "Visible";
                fwe.VisibilityNormal = "Collapsed";
            }
            fwe.File = f.Name;
            // The button is named after the file, which is how OnDelete later knows which file it
            // belongs to.
            fwe.Delete = MainWindow.CreateButton(f.Name, MainWindow.GetString("GlobalDeleteBtn"), OnDelete, null);
            fwe.Delete.SetWidth(200);
            m_FileList.Add(fwe);
        }

        m_uiFileWindow.SetListSelectChangeCallback("FileList", OnSelectFile);
        m_uiFileWindow.SetListDoubleClickCallback("FileList", OnDoubleClickFile);

        // OK stays disabled until a row is selected.
        m_uiFileWindow.SetEnabled("btnOK", false);
        m_uiFileWindow.SetButtonCallback("btnOK", OnOpenFile);

        // Reaches the ListView's inner ScrollViewer through its template and registers it with
        // MainWindow; OnOpenFile removes it again. The path is the ListView's first child, a
        // Border, and then that Border's first child, so it relies on that template shape.
        oScrollViewerListObject = MainWindow.oScrollViewerList.
            Add(new GCScrollViewerList.ScrollViewerListObject(VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(m_uiFileWindow.FindName<ListView>("FileList"), 0).As<Border>(), 0).As<ScrollViewer>()));


        return m_uiFileWindow;
    }

    void OnSelectFile(BaseComponent b, SelectionChangedEventArgs args)
    {
        ListBox listbox = b.As<ListBox>();
        // Disabled first so that a cleared selection, index -1, leaves OK disabled.
        m_uiFileWindow.SetEnabled("btnOK", false);
        if (listbox.GetSelectedIndex() != -1)
        {
            m_uiFileWindow.SetEnabled("btnOK", true);
            m_SelectedFile = listbox.GetSelectedItem().As<FileWindowElement>().File;
        }
    }

    void OnDoubleClickFile(BaseComponent b, MouseButtonEventArgs args)
    {
        ListBox listbox = b.As<ListBox>();
        if (listbox.GetSelectedIndex() != -1)
        {
            m_SelectedFile = listbox.GetSelectedItem().As<FileWindowElement>().File;
            OnOpenFile(null, null);
        }
    }

    void OnDelete(BaseComponent b, RoutedEventArgs args)
    {
        var button = b.As<Button>();
        DeleteButtonName = button.GetName();
        GenericInfoPopup.OpenDialog(MainWindow.GetString("FileDialogDeleteTitleTxt"), MainWindow.GetString("FileDialogDeleteContentTxt"),
          MainWindow.GetString("GlobalNoBtn"), MainWindow.GetString("GlobalYesBtn"), OnDeleteCallback);
    }

    bool OnDeleteCallback(string buttonName)
    {
        // The popup identifies the pressed button by its localized caption, so the check uses the
        // same Yes string that was passed to OpenDialog.
        if (buttonName == MainWindow.GetString("GlobalYesBtn"))
        {
            string file_name = DeleteButtonName;
            RemoveFromList(file_name);
            MainWindow.GetInstance().GetProject().RemoveProject(file_name);
        }
        return true;
    }

    public void RemoveFromList(string fileName)
    {
        // Removes only the first row whose file name matches; no match leaves the list unchanged.
        for (uint i = 0; i < m_FileList.Count(); i++)
        {
            var file = m_FileList.Get(i).As<FileWindowElement>();
            if (file.File == fileName)
            {
                m_FileList.RemoveAt(i);
                break;
            }
        }
    }

    void OnOpenFile(BaseComponent b, RoutedEventArgs args)
    {
        // m_SelectedFile was set by OnSelectFile or OnDoubleClickFile. OK is enabled only after a
        // selection, so it normally holds a name here.
        MainWindow.oScrollViewerList.Remove(oScrollViewerListObject);
        m_uiFileWindow.OnCloseWindow(null, null);
        m_FileList.Clear();
        MainWindow.GetInstance().GetProject().Load(m_SelectedFile, false);
    }
}
