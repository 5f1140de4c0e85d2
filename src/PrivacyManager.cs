/*
 * Shows the privacy prompt at startup until the player consents. Consenting creates Privacy.txt in
 * the persistent data path, and later launches check only that the file exists, not what it
 * contains.
 */
using UnityEngine;
using System.IO;

public class PrivacyManager : MonoBehaviour
{

    public GameObject privacyUI;

    void Start()
    {
        string fullPath = Application.persistentDataPath + "/" + "Privacy" + ".txt";
        if (!File.Exists(fullPath))
        { privacyUI.SetActive(true); }
    }

    public void Consent()
    {
        WriteString("CONSENT", false);
        privacyUI.SetActive(false);
    }

    public void Exit()
    {
        Application.Quit();
    }

    public static void WriteString(string Text, bool Append)
    {
        string fullPath = Application.persistentDataPath + "/" + "Privacy" + ".txt";
        StreamWriter writer = new StreamWriter(fullPath, Append);    

        writer.WriteLine(Text);
        writer.Close();
    }
}
