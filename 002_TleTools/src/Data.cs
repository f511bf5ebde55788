namespace TleTools
{
    // ENCODING TYPES
    public enum EncodingType
    {
        ASCII,
        Unicode,
        UTF7,
        UTF8
    }

    // STRUCTURES
    public struct TleData
    {
        public string satName;
        public string line1;
        public string line2;
    }

    /// <summary>
    /// One entry from a list file: the name to write out and the five-digit NORAD number as text.
    /// </summary>
    public struct NameNoradData
    {
        public string satName;
        public string noradNumber;
    }
}
