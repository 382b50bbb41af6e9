namespace ZenbeFen.iDtm.JsonTypes
{
    /// <summary>
    /// User interface plug-in entry; version fields stay as text, such as 1.16.100.
    /// </summary>
    public class JsonUipInfo
    {
        public string systemLabelName;
        public string guid;     // may be null
        public string style;    // e.g. Native/CoreFx
        public string version;  // e.g. 1.16.100
        public string fdiTechVersion; // e.g. 1.2
        public string cpuArchitecture;
    }
}
