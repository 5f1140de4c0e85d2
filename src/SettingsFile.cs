/*
 * Stores settings as one value per line in Settings.txt under the persistent data path, opening
 * the file again for each write.
 */
using UnityEngine;
using System.IO;

public class SettingsFile : MonoBehaviour
{

    public TextAsset Settings;


    /// <summary>
    /// Append false truncates the file, so callers rewrite it line by line, starting with a false
    /// write.
    /// </summary>
    public static void WriteString(string Text, bool Append)
    {
        string fullPath = Application.persistentDataPath + "/" + "Settings" + ".txt";
        StreamWriter writer = new StreamWriter(fullPath, Append);

        
        writer.WriteLine(Text);
        writer.Close();
    }

    public static string ReadString()
    {
        string fullPath = Application.persistentDataPath + "/" + "Settings" + ".txt";
        // A missing file is created with both sensitivities at 75 and magnification level 3.
        if (!File.Exists(fullPath))
        {

            WriteString("75", false);
            WriteString("75", true);
            WriteString("3", true);
        }

        StreamReader reader = new StreamReader(fullPath);
        string file = reader.ReadToEnd();
        reader.Close();
        return file;
    }
}
