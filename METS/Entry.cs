namespace METS
{
    /// <summary>
    /// One attribute for AddElementToDocument: its name (Key) and its value (Value).
    /// </summary>
    public class Entry
    {
        private string strKey;
        private string strValue;

        public string Key { get => strKey; set => strKey = value; }
        public string Value { get => strValue; set => strValue = value; }
    }
}
