using UnityEngine;

public class Communication {
    public static bool IsMAPISendMailWAvailable() {
        // there is no MAPI on this platform
        return false;
    }

    public static void eMail(string text, string attachment) {
        // a mailto link cannot carry a file: name the file in the text
        if (attachment != null) {
            text += "\n" + Application.persistentDataPath + "/" + attachment;
        }
        Application.OpenURL("mailto:?body=" + System.Uri.EscapeDataString(text));
    }
}
