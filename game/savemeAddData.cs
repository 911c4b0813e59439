/// <summary>
/// saveme: writing one tagged value into a row.
/// </summary>
public partial class saveme
{
    /// <summary>
    /// Stores data as "@:" + tag + "?=" + data in the row, newlines as "N%", the way GetData reads it back.
    /// A row holds several tags; writing a tag again replaces its old value.
    /// </summary>
    static void SavemeAddData(string data, string tag, int row)
    {
        string open = sv_tagPrefix[0] + tag + sv_tagSuffix[0];
        string line = sv_items[row] ?? "";
        int at = line.IndexOf(open);
        if (at >= 0)
        {
            int end = line.IndexOf(sv_tagPrefix[0], at + open.Length);
            line = line.Remove(at, (end < 0 ? line.Length : end) - at);
        }
        sv_items[row] = line + open + data.Replace("\n", sv_newLineKey);
    }
}
