namespace MultiLanguage
{
    /// <summary>
    /// One text of a language table.
    /// </summary>
    public class TextData
    {
        public int ID;
        public string Content;
    }
}
