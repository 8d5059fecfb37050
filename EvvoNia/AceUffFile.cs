namespace EvvoNia
{
    /// <summary>
    /// One compiled object of a UFF: packed into the file table, or written beside it when external.
    /// </summary>
    public class AceUffFile
    {
        public bool IsExternal { get; set; }
        public string Name { get; set; }
        public byte[] Data { get; set; }
    }
}
