namespace ZenbeFen.DtmAdapter.FdtLayer
{
    abstract partial class FdtXmlDocument
    {
        /// <summary>
        /// Reads the document from the frame's XML text; faults are left in <see cref="ParsingErrors"/>.
        /// </summary>
        public abstract void FromXml(string xmlText);
    }
}
