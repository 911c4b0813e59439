/*
 * Keeps a static table of text rows, 100 by default, that callers fill with tagged XML values
 * through AddData and read back with GetData. The whole table can be written to a local file or
 * posted to a web endpoint, one line per row, and read back the same way, with each row optionally
 * passed through savemeCrypt. Web saves and loads run as coroutines on a MonoBehaviour the caller
 * passes in. A save or load clears IsFileSaved or IsFileLoaded when it starts and sets it when it
 * succeeds, so callers can poll these flags. Further helpers list, search and delete files in the
 * save folder, change the row count, folder, URL, key and extension, and resize textures.
 */
using UnityEngine;
using System;
using System.IO;
using System.Runtime;
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;

public partial class saveme : MonoBehaviour
{
    static string sv_fileExtension = ".txt";
    static string sv_path;
    /// <summary>
    /// The folder is resolved lazily: until SetPath is called, the first read falls back to
    /// Application.dataPath and caches it in sv_path.
    /// </summary>
    static string sv_filePath { get { return sv_path ?? (sv_path = Application.dataPath); } set { sv_path = value; } }
    /// <summary>
    /// One string per row; SaveFile writes exactly one line per element, so the array length sets
    /// the line count of a saved file.
    /// </summary>
    static string[] sv_items = new string[100];
    static string sv_url;

    /// <summary>
    /// Holds the most recent download so WebDataToLocal can read its text and Progress can report
    /// on it while it runs.
    /// </summary>
    static WWW sv_webData;
    static bool sv_webDataReady = false;
    static bool sv_webDataSaved = false;
    static float sv_progress = 0;

    /// <summary>
    /// Kept as arrays because GetData passes them to string.Split(string[], StringSplitOptions);
    /// GetData looks for each value as prefix, tag name, suffix, and the value ends at the next
    /// prefix.
    /// </summary>
    static string[] sv_tagSuffix = { "?=" };
    static string[] sv_tagPrefix = { "@:" };
    /// <summary>
    /// GetData turns this marker back into a newline, so a value can hold line breaks inside a
    /// one-line row.
    /// </summary>
    static string sv_newLineKey = "N%";
    static TextureFormat sv_tex2DFormat;
    static Texture2D sv_texture2D;

    static saveme()
    {
        sv_fileExtension = ".txt";
        sv_items = new string[100];
        sv_tex2DFormat = TextureFormat.RGBA32;
    }

    /// <summary>
    /// Any existing file of the same name is replaced (FileMode.Create). IsFileSaved stays false
    /// when the name is empty.
    /// </summary>
    public static void SaveFile(string filename, bool encrypt)
    {
        sv_webDataSaved = false;

        // The extension is appended before the empty-name check, so an empty name shows up as a
        // filename equal to the extension alone.
        filename += sv_fileExtension;

        string absfile = Path.Combine(sv_filePath, filename);

        if (filename == sv_fileExtension)
        {
            Debug.LogError("SAVEME//error filename can not be empty");
            return;
        }
        else
        {
            FileStream fs = new FileStream(absfile, FileMode.Create, FileAccess.Write);
            using StreamWriter writer = new StreamWriter(fs);

            // Every row is written, including null ones, which become empty lines; Encrypt also
            // returns null for null or empty rows, so those stay empty lines too.
            for (int i = 0; i < sv_items.Length; i++)
            {
                if (encrypt)
                {
                    writer.WriteLine(savemeCrypt.Encrypt(sv_items[i]));
                }
                else
                {
                    writer.WriteLine(sv_items[i]);
                }
            }
            writer.Flush();
            writer.Close();
        }

        sv_webDataSaved = true;
    }

    /// <summary>
    /// Replaces sv_items with a new array sized to the file, so the row count after a load follows
    /// the file and not SetRows.
    /// </summary>
    public static void LoadFile(string filename, bool encrypt)
    {
        sv_webDataReady = false;
        filename += sv_fileExtension;
        string absfile = Path.Combine(sv_filePath, filename);

        if (File.Exists(absfile))
        {
            FileStream fs = new FileStream(absfile, FileMode.Open, FileAccess.Read);
            StreamReader reader = new StreamReader(fs);
            string alltxt = reader.ReadToEnd();
            // A file written by SaveFile ends with a newline, so splitting on '\n' gives one extra
            // empty piece: 100 rows give 101 pieces, and the loop below keeps the first 100.
            string[] sv_lines = alltxt.Split("\n"[0]);

            sv_items = new string[sv_lines.Length - 1];

            for (int i = 0; i < sv_lines.Length - 1; i++)
            {
                if (encrypt)
                {
                    if (sv_lines[i] != "" && sv_lines[i] != null)
                    {
                        //try decrypt file
                        try
                        {
                            sv_items[i] = savemeCrypt.Decrypt(sv_lines[i]);
                        }
                        catch
                        {
                            sv_items[i] = sv_lines[i];
                        }
                    }
                    else
                    {
                        sv_items[i] = sv_lines[i];
                    }
                }
                else
                {
                    sv_items[i] = sv_lines[i];
                }

                if (sv_lines[i] == null)
                {
                    sv_items[i] = "";
                }
            }

            reader.Close();
            sv_webDataReady = true;
        }
        else
        {
            Debug.LogError("SAVEME // File does not exist");
        }
    }

    /// <summary>
    /// Returns at once; the upload runs on instance's coroutine scheduler, and IsFileSaved turns
    /// true only after the server answers without error.
    /// </summary>
    public static void SaveFileToWeb(string filename, string password, bool encrypt, MonoBehaviour instance)
    {
        sv_webDataSaved = false;

        instance.StartCoroutine(SaveForWeb(filename, password, encrypt));
    }
    static IEnumerator SaveForWeb(string filename, string password, bool encrypt)
    {
        WWWForm form = new WWWForm();
        form.AddField("privateKey", password);
        form.AddField("action", "save");
        form.AddField("filename", filename + sv_fileExtension);

        // Rows are joined with "\n" in table order, null rows becoming empty lines, so line k on
        // the server matches row k here.
        string alldata = "";
        foreach (string s in sv_items)
        {
            if (s != null)
            {
                if (encrypt)
                {
                    alldata = alldata + savemeCrypt.Encrypt(s) + "\n";                  
                }
                else
                {                 
                    alldata = alldata + s + "\n";
                }
            }
            else
            {
                alldata = alldata + "\n";
            }
        }
        form.AddField("data", alldata);

        // The form posts to saveme.php under the configured URL; SetUrl must be called first, or
        // the URL starts with "/saveme.php".
        string posturl = sv_url + "/saveme.php";

        WWW w = new WWW(posturl, form);
        yield return w;

        if (w.error != null)
        {
            Debug.LogError("SAVEME//upload error:  [URL=" + posturl + "] " + w.error);
        }
        else
        {
            Debug.Log("SAVEME//file: " + filename + " succesfully saved to: " + sv_url);
            sv_webDataSaved = true;
        }
    }

    /// <summary>
    /// Returns at once; IsFileLoaded becomes true only after the download succeeds and
    /// WebDataToLocal has copied the lines into the rows.
    /// </summary>
    public static void LoadFileFromWeb(string filename, bool encrypt, MonoBehaviour instance)
    {
        sv_webDataReady = false;

        instance.StartCoroutine(DownloadFile(filename, encrypt));

    }
    static IEnumerator DownloadFile(string filename, bool encrypt)
    {
        // The current time, with spaces removed so it can sit in a query string, is appended as
        // "?t=" to make each request URL differ, so a cached copy is not served.
        string rndnr = DateTime.Now.ToString() + DateTime.Now.Second.ToString();
        rndnr = rndnr.Replace(" ", "");

        string url = sv_url + "/" + filename + sv_fileExtension + "?t=" + rndnr;

        sv_webData = new WWW(url);
        // This records the progress at the moment the request starts; while the request exists,
        // the Progress getter reads the live value from sv_webData.
        sv_progress = sv_webData.progress;
        yield return sv_webData;

        if (sv_webData.error != null)
        {
            Debug.LogError("SAVEME//download error: [URL=" + url + "]" + sv_webData.error);
        }
        else
        {
            WebDataToLocal(encrypt);
        }
    }

    public static bool IsFileLoaded
    {
        get { return sv_webDataReady; }
        set { sv_webDataReady = value; }
    }

    public static bool IsFileSaved
    {
        get { return sv_webDataSaved; }
        set { sv_webDataSaved = value; }
    }

    /// <summary>
    /// Copies downloaded lines into the existing table without resizing it. With 100 rows and 3
    /// lines received, rows 0 to 2 are overwritten and rows 3 to 99 keep their old values; any
    /// lines beyond the row count are dropped. Decrypt is not guarded here, so a line that fails to
    /// decrypt stops the coroutine and IsFileLoaded stays false.
    /// </summary>
    static void WebDataToLocal(bool encrypt)
    {
        string wtext = sv_webData.text;
        string[] sv_lines = wtext.Split("\n"[0]);

        int k = 0;

        foreach (string line in sv_lines)
        {
            if (k >= sv_items.Length)
            {
                break;
            }

            if (line != null)
            {
                if (encrypt)
                {
                    sv_items[k] = savemeCrypt.Decrypt(line);
                }
                else
                {
                    sv_items[k] = line;
                }
            }

            k += 1;
        }
        Debug.Log("SAVEME//file successfully loaded");
        sv_webDataReady = true;
    }

    /// <summary>
    /// Serializes data to XML with XmlSerializer and hands the text, tag and row to SavemeAddData.
    /// A Texture2D is first encoded as PNG and serialized as a byte array, which is how GetData
    /// reads it back.
    /// </summary>
    public static void AddData<T>(T data, string tag, int row = 0)
    {
        StringWriter stringWriter = new StringWriter();
        if (data.GetType() == typeof(Texture2D))
        {
            // On the first texture seen, its format is recorded in sv_tex2DFormat, and GetData
            // uses that format when it rebuilds textures.
            if (sv_texture2D == null)
            {
                sv_texture2D = data as Texture2D;
                sv_tex2DFormat = sv_texture2D.format;

                sv_texture2D = new Texture2D(1, 1, sv_tex2DFormat, false);
            }

            sv_texture2D = data as Texture2D;
            byte[] bytes = sv_texture2D.EncodeToPNG();
            XmlSerializer xml = new XmlSerializer(typeof(byte[]));
            xml.Serialize(stringWriter, bytes);
        }
        else
        {
            XmlSerializer xml = new XmlSerializer(typeof(T));
            xml.Serialize(stringWriter, data);
        }

        string saveData = stringWriter.ToString();
        SavemeAddData(saveData, tag, row);
    }

    /// <summary>
    /// Row must lie in 0 to GetRows() minus 1, or indexing throws. A missing tag is logged, and a
    /// missing tag or a null row returns default(T).
    /// </summary>
    public static T GetData<T>(string tag, int row)
    {
        XmlSerializer xml;
        if (typeof(T) == typeof(Texture2D))
        {
           xml = new XmlSerializer(typeof(byte[]));
        }
        else
        {
             xml = new XmlSerializer(typeof(T));
        }
        
        string sv_getString = "";
        string inputTag = tag;

        string opentag = sv_tagPrefix[0];
        string closingtag = sv_tagSuffix[0];

        tag = opentag + tag + closingtag;

        if (sv_items[row] != null)
        {
            if (sv_items[row].Contains(tag))
            {
                int sv_getIndex;
                string raw;

                // Worked example for tag "hp" on the row "@:hp?=A@:name?=B": the substring starts
                // at "@:hp?=", removing that tag leaves "A@:name?=B", and splitting on "@:" gives
                // "A". Only the first occurrence of the tag in the row is read.
                sv_getIndex = sv_items[row].IndexOf(tag);
                raw = sv_items[row].Substring(sv_getIndex);
                raw = raw.Replace(tag, "");

                string[] strArray;
                strArray = raw.Split(sv_tagPrefix, System.StringSplitOptions.None);

                sv_getString = strArray[0];
                sv_getString = sv_getString.Replace(sv_newLineKey, "\n");
            }
            else
            {
                Debug.LogError("SAVEME//tag does not exist: " + inputTag);
                sv_getString = null;
            }
        }
        else
        {
            sv_getString = null;
        }

        if (sv_getString == null)
        {
            return default(T);
        }

        else if (typeof(T) == typeof(Texture2D))
        {
            StringReader stringReader = new StringReader(sv_getString);
            byte[] bytes = (byte[])xml.Deserialize(stringReader);

            if (sv_texture2D == null)
            {
                // A format of zero falls back to ARGB32; LoadImage then resizes the 1x1 texture to
                // the stored PNG's size.
                if (sv_tex2DFormat == 0)
                {
                    sv_tex2DFormat = TextureFormat.ARGB32;
                }

                sv_texture2D = new Texture2D(1, 1, sv_tex2DFormat, false);
            }
            Texture2D loaded = new Texture2D(1, 1, sv_tex2DFormat, false);
            loaded.LoadImage(bytes);
            return (T)(object)loaded;
        }

        else
        {
            StringReader stringReader = new StringReader(sv_getString);
            return (T)xml.Deserialize(stringReader);
        }
    }

    /// <summary>
    /// Sets the row to an empty string, not null; in SaveFile both come out as an empty line.
    /// </summary>
    public static void ClearRow(int row)
    {
        sv_items[row] = "";
    }

    /// <summary>
    /// Keeps the current row count but resets every row to null.
    /// </summary>
    public static void ClearAll()
    {
        int len = sv_items.Length;
        sv_items = new string[len];
    }

    /// <summary>
    /// Errors are logged, not thrown; File.Delete does not throw when the file is absent.
    /// </summary>
    public static void DeleteFile(string filename)
    {
        try
        {
            String filePath = Path.Combine(sv_filePath, filename + sv_fileExtension);
            File.Delete(filePath);
            Debug.Log("SAVEME//file deleted: " + filename + sv_fileExtension);
        }
        catch (Exception e)
        {
            Debug.LogError("SAVEME//error deleting file: " + filename + sv_fileExtension + " " + e);
        }
    }

    /// <summary>
    /// Lists every file in the save folder whatever its extension; returns null on web player
    /// platforms.
    /// </summary>
    public static ArrayList GetLocalFilePaths()
    {
        if (!CheckWebplayer())
        {

            DirectoryInfo TheFolder = new DirectoryInfo(sv_filePath);
            FileInfo[] filePaths = TheFolder.GetFiles();
            ArrayList list = new ArrayList();

            foreach (FileInfo NextFile in filePaths)
            {
                list.Add(NextFile.ToString());
            }

            return list;
        }
        else
        {
            Debug.LogError("SAVEME//not supported on webplayer");
            return null;
        }
    }

    /// <summary>
    /// Removes every occurrence of the extension from each name, not only a trailing one.
    /// </summary>
    public static ArrayList GetLocalFileNames(string path)
    {
        if (!CheckWebplayer())
        {
            DirectoryInfo TheFolder = new DirectoryInfo(path);
            FileInfo[] filePaths = TheFolder.GetFiles();
            ArrayList list = new ArrayList();
            foreach (FileInfo NextFile in filePaths)
            {
                string filename = Path.GetFileName(NextFile.ToString());
                filename = filename.Replace(sv_fileExtension, "");
                list.Add(filename);
            }
            return list;
        }
        else
        {
            Debug.LogError("SAVEME//not supported on webplayer");
            return null;
        }
    }

    /// <summary>
    /// Counts every file in the folder, whatever its extension; returns 0 on web player platforms.
    /// </summary>
    public static int GetExistingLocalFiles(string path)
    {
        if (!CheckWebplayer())
        {
            DirectoryInfo TheFolder = new DirectoryInfo(path);
            FileInfo[] filePaths = TheFolder.GetFiles();

            int existingFiles = 0;

            for (int i = 0; i < filePaths.Length; i++)
            {
                existingFiles += 1;
            }
            return existingFiles;
        }
        else
        {
            Debug.LogError("SAVEME//not supported on webplayer");
            return 0;
        }
    }

    /// <summary>
    /// Expects a bracketed, comma-separated string: "(1.5, 2.0)" loses its first and last
    /// characters to become "1.5, 2.0", which splits into "1.5" and " 2.0" and gives (1.5, 2).
    /// float.Parse uses the current culture and throws on malformed parts.
    /// </summary>
    static Vector2 ToolString2Vector2(string input)
    {
        if (input == null)
        {
            return new Vector2(0.0f, 0.0f);
        }

        string[] sv_strings;

        string workString = input.Substring(1, input.Length - 2);

        sv_strings = workString.Split(',');

        float x = float.Parse(sv_strings[0]);
        float y = float.Parse(sv_strings[1]);

        return new Vector2(x, y);
    }

    static Vector3 ToolString2Vector3(string input)
    {
        if (input == null)
        {
            return new Vector3(0.0f, 0.0f, 0.0f);
        }

        string[] sv_strings;
        string workString = input.Substring(1, input.Length - 2);
        sv_strings = workString.Split(',');

        float x = float.Parse(sv_strings[0]);
        float y = float.Parse(sv_strings[1]);
        float z = float.Parse(sv_strings[2]);

        return new Vector3(x, y, z);
    }

    static Vector4 ToolString2Vector4(string input)
    {
        if (input == null)
        {
            return new Vector4(0.0f, 0.0f, 0.0f, 0.0f);
        }

        string[] sv_strings;

        string workString = input.Substring(1, input.Length - 2);

        sv_strings = workString.Split(',');

        float x = float.Parse(sv_strings[0]);
        float y = float.Parse(sv_strings[1]);
        float z = float.Parse(sv_strings[2]);
        float w = float.Parse(sv_strings[3]);

        return new Vector4(x, y, z, w);
    }

    /// <summary>
    /// A null input gives (0,0,0,0), not the identity rotation.
    /// </summary>
    static Quaternion ToolString2Quaternion(string input)
    {
        if (input == null)
        {
            return new Quaternion(0.0f, 0.0f, 0.0f, 0.0f);
        }

        string[] sv_strings;
        string workString = input.Substring(1, input.Length - 2);
        sv_strings = workString.Split(',');

        float x = float.Parse(sv_strings[0]);
        float y = float.Parse(sv_strings[1]);
        float z = float.Parse(sv_strings[2]);
        float w = float.Parse(sv_strings[3]);

        return new Quaternion(x, y, z, w);
    }

    /// <summary>
    /// Matching ignores case because both the search text and each file's contents are lowercased.
    /// Every file in the folder is read whole, whatever its extension.
    /// </summary>
    public static ArrayList SearchFor(string searchTxt)
    {
        if (!CheckWebplayer())
        {
            searchTxt = searchTxt.ToLower();

            DirectoryInfo TheFolder = new DirectoryInfo(sv_filePath);
            FileInfo[] filePaths = TheFolder.GetFiles();
            ArrayList list = new ArrayList();

            for (int i = 0; i < filePaths.Length; i++)
            {
                string absfile = Path.Combine(sv_filePath, filePaths[i].ToString());

                FileStream fs = new FileStream(absfile, FileMode.Open, FileAccess.Read);
                StreamReader reader = new StreamReader(fs);
                string alltxt = reader.ReadToEnd();

                if (alltxt.ToLower().Contains(searchTxt))
                {
                    string filename = filePaths[i].ToString();

                    // On Android and iOS the folder prefix is removed from the full path string;
                    // elsewhere Path.GetFileName extracts the name.
                    if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
                    {
                        filename = filename.Replace(sv_filePath, "");
                    }
                    else
                    {
                        filename = Path.GetFileName(filePaths[i].ToString());
                    }

                    filename = filename.Replace(sv_fileExtension, "");
                    list.Add(filename);
                }

                reader.Close();
            }

            return list;
        }
        else
        {
            Debug.LogError("SAVEME//not supported on webplayer");
            return null;
        }
    }

    /// <summary>
    /// Affects every later local save, load, delete, list and search call that uses sv_filePath.
    /// </summary>
    public static void SetPath(string path)
    {
        sv_filePath = path;
    }

    public static string GetPath()
    {
        return sv_filePath;
    }

    /// <summary>
    /// Discards all current row contents and gives size null rows.
    /// </summary>
    public static void SetRows(int size)
    {
        sv_items = new string[size];
    }

    public static int GetRows()
    {
        return sv_items.Length;
    }

    public static void SetUrl(string url)
    {
        sv_url = url;
    }

    public static string GetUrl()
    {
        return sv_url;
    }

    public static void SetKey(string key)
    {
        savemeCrypt.SetKey(key);
    }

    public static void SetFileExtension(string extension)
    {
        sv_fileExtension = extension;
    }

    public static string GetFileExtension()
    {
        return sv_fileExtension;
    }

    /// <summary>
    /// Reads and writes the format GetData uses when it rebuilds textures; AddData overwrites it
    /// with the first texture's format.
    /// </summary>
    public static TextureFormat Texture2DFormat
    {
        get { return sv_tex2DFormat; }
        set { sv_tex2DFormat = value; }
    }

    public static float Progress
    {
        get { return sv_webData != null ? sv_webData.progress : sv_progress; }
        set { sv_progress = value; }
    }

    /// <summary>
    /// Builds a texture of the new size with mipmaps and fills it by bilinear sampling of the
    /// source, which must be readable for GetPixelBilinear. incX reduces to 1/_width. For pixel
    /// index px, x is px % _width and y is px / _width in integer division: with _width 4, px 5
    /// samples at u 0.25 and v 1/_height.
    /// </summary>
    public static Texture2D Texture2DResize(Texture2D _source, int _width, int _height)
    {
        Texture2D result = new Texture2D(_width, _height, _source.format, true);
        Color[] rpixels = result.GetPixels(0);
        float incX = (1.0f / (float)_source.width) * ((float)_source.width / (float)_width);
        float incY = (1.0f / (float)_source.height) * ((float)_source.height / (float)_height);
        for (int px = 0; px < rpixels.Length; px++)
        {
            rpixels[px] = _source.GetPixelBilinear(incX * ((float)px % _width), incY * (Mathf.Floor((float)(px / _width))));
        }
        result.SetPixels(rpixels, 0);
        result.Apply();

        return result;
    }

    /// <summary>
    /// True only on the Windows and OSX web player platforms; the file listing and search methods
    /// log an error and return early there.
    /// </summary>
    static bool CheckWebplayer()
    {
        if (Application.platform == RuntimePlatform.WindowsWebPlayer || Application.platform == RuntimePlatform.OSXWebPlayer)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
}
