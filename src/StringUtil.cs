using System.Text;

public static class StringUtil
{
    static StringBuilder builder = new StringBuilder();

    /// <summary>
    /// Formats on one shared builder, cleared first, and returns the text.
    /// </summary>
    public static string AppendFormat(string format, params object[] args)
    {
        builder.Length = 0;
        builder.AppendFormat(format, args);
        return builder.ToString();
    }
}
