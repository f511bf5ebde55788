namespace TleTools
{
    /// <summary>
    /// NameNoradData
    /// One entry from a list file: the name to write out and the five-digit NORAD number as text.
    /// </summary>
    public struct NameNoradData
    {
        public string satName;
        public string noradNumber;
        
    }

    /// <summary>
    /// TleData
    /// </summary>
    public struct TleData
    {
        public string satName;
        public string line1;
        public string line2;
        
    }

    /// <summary>
    /// WebSourcesData
    /// </summary>
    public struct WebSourcesData
    {
        /// <summary>
        /// Filled by ReturnWebDataSourceList from WebDataSources.txt; localFileName is a full path
        /// under SatData\WebLists.
        /// </summary>
        public string webUrl;
        public string localFileName;
        /// <summary>
        /// The text from the third field; "checked" in any letter case enables the source.
        /// </summary>
        public string check;
    }

    /// <summary>
    /// EncodingType
    /// </summary>
    public enum EncodingType { ASCII, Unicode, UTF7, UTF8 };
}
