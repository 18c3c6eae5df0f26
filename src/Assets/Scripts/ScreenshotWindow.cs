/*
 * Captures the configuration area as a PNG in the export folder and offers to send it by email.
 * Pressing OK hides the window's buttons and frame, then a coroutine waits a frame, renders every
 * camera into an off-screen texture, flips the rows and writes the file. Once the file exists the
 * UI is restored and a popup asks whether to email it. The window is kept in a static field, so
 * CloseDialog and the callbacks act on the last window opened.
 */
using System.Collections;
using Noesis;
using System.IO;
using UnityEngine;
using System;

public class ScreenshotWindow
{

    private static UIScreenshotWindow m_UIScreenshotWindow;

    private string m_ExportedFile;

    public ScreenshotWindow()
    {
    }

    public static UIScreenshotWindow OpenDialog()
    {
        ScreenshotWindow oScreenshotWindow = new ScreenshotWindow();
        return oScreenshotWindow.Init();
    }

    public static void CloseDialog()
    {
        MainWindow.RemoveUIElement(m_UIScreenshotWindow);
    }

    private UIScreenshotWindow Init()
    {
        m_UIScreenshotWindow = new UIScreenshotWindow();
        m_UIScreenshotWindow.AddWindow();
        m_UIScreenshotWindow.AddConfigurationArea();
        m_UIScreenshotWindow.SetUIElementVisible("bottomPanel", Visibility.Visible);
        m_UIScreenshotWindow.SetButtonText("btnOK", MainWindow.GetString("PictureItemTxt"));
        m_UIScreenshotWindow.SetButtonCallback("btnOK", OnCaptureScreenShot);
        return m_UIScreenshotWindow;
    }

    private void OnCaptureScreenShot(BaseComponent b, RoutedEventArgs a)
    {
        // Buttons and frame are hidden first so they do not show up in the captured image.
        m_UIScreenshotWindow.SetUIElementVisible("btnOK", Visibility.Hidden);
        m_UIScreenshotWindow.SetUIElementVisible("btnClose", Visibility.Hidden);
        m_UIScreenshotWindow.SetBorderThickness("FrameBorder", 0f);

        Coroutiner.instance.StartNonMonoCoroutine(CoCaptureScreenShot());

    }

    /// <summary>
    /// The first yield lets the hidden buttons and the removed border take effect before rendering.
    /// The file name uses the current time to the second as 14 digits, and a file with the same
    /// name is deleted first so the existence wait below cannot succeed early.
    /// </summary>
    IEnumerator CoCaptureScreenShot()
    {
        //Initialize filename
        yield return null;
        string filepath = MainWindow.GetInstance().GetProject().GetExportPath();
        DateTime dt = DateTime.Now;
        string filename = "screen_" + dt.ToString("yyyyMMddHHmmss") + ".png";
        //always delete existing files with same name!
        if (File.Exists(filepath + filename))
        {
            File.Delete(filepath + filename);
        }

        //create screenshot file
        yield return Coroutiner.instance.StartNonMonoCoroutine(SaveScreenshot_RenderToTexAsynch(filepath + filename));

        //wait for file to exist
        while (!File.Exists(filepath + filename))
        {
            yield return null;
        }

        ResetCaptureUI();

        m_ExportedFile = filename;
        GenericInfoPopup.OpenDialog(MainWindow.GetString("GenericInfoPopupExportTxt"), string.Format(MainWindow.GetString("GenericInfoPopupExportShowTxt"), filename), MainWindow.GetString("GlobalNoBtn"), MainWindow.GetString("GlobalYesBtn"), ExportCallback);
    }

    private void ResetCaptureUI()
    {
        m_UIScreenshotWindow.SetUIElementVisible("btnOK", Visibility.Visible);
        m_UIScreenshotWindow.SetUIElementVisible("btnClose", Visibility.Visible);
        m_UIScreenshotWindow.SetBorderThickness("FrameBorder", 2f);
        // Ends capture mode, which was switched on in SaveScreenshot_RenderToTexAsynch.
        MainWindow.GetInstance().SetCaptureMode(false);
    }


    private bool ExportCallback(string buttonname)
    {
        if (buttonname == MainWindow.GetString("GlobalYesBtn"))
        {
            // The attachment path is relative, the folder name followed by the file name kept in
            // m_ExportedFile.
            Communication.eMail(MainWindow.GetString("MailTxt"), "Export/" + m_ExportedFile);
        }
        // The screenshot window closes whether or not the user chose to email.
        m_UIScreenshotWindow.OnCloseWindow(null, null);
        return true;
    }

    /// <summary>
    /// Switches on capture mode and waits for the end of the frame, then renders every camera into
    /// one 2048x1536 render texture with a 24-bit depth buffer and reads the pixels back into a
    /// texture. Rows are copied in reverse order, so row 0 goes to row 1535 and row 1535 to row 0.
    /// The textures are destroyed once they are no longer needed, and the flipped image is written
    /// as PNG.
    /// </summary>
    private IEnumerator SaveScreenshot_RenderToTexAsynch(string filePath)
    {
        MainWindow.GetInstance().SetCaptureMode(true);
        yield return new WaitForEndOfFrame();
        int width = 2048;
        int height = 1536;

        RenderTexture rt = new RenderTexture(width, height, 24);
        Texture2D screenShot = new Texture2D(width, height, TextureFormat.RGB24, false);

        foreach (Camera cam in Camera.allCameras)
        {
            cam.targetTexture = rt;
            cam.Render();
            // Each camera's target is reset right after it renders, so normal on-screen rendering
            // goes on.
            cam.targetTexture = null;
        }

        RenderTexture.active = rt;

        screenShot.ReadPixels(new UnityEngine.Rect(0, 0, width, height), 0, 0);
        screenShot.Apply();

        Camera.main.targetTexture = null;
        RenderTexture.active = null;
        UnityEngine.Object.Destroy(rt);

        // Flip screenshot
        Texture2D flippedShot = new Texture2D(width, height, TextureFormat.RGB24, false);
        for (int nY = 0; nY < height; nY++)
        {
            UnityEngine.Color[] pix = screenShot.GetPixels(0, nY, width, 1);
            flippedShot.SetPixels(0, (height - 1) - nY, width, 1, pix);
        }
        flippedShot.Apply();
        UnityEngine.Object.Destroy(screenShot);

        // Save flipped screenshot
        byte[] bytes = flippedShot.EncodeToPNG();
        UnityEngine.Object.Destroy(flippedShot);

        File.WriteAllBytes(filePath, bytes);
    }

}
