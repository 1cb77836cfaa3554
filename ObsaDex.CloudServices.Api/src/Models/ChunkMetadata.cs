namespace ObsaDex.CloudServices.Api.Models
{
    /// <summary>
    /// One chunk of a file, by its index and size. Two chunks with the same index and size are
    /// equal.
    /// </summary>
    public class ChunkMetadata
    {
        public long Index { get; set; }
        public int SizeInBytes { get; set; }

        public override bool Equals(object obj)
        {
            var other = obj as ChunkMetadata;
            return other != null && Index == other.Index && SizeInBytes == other.SizeInBytes;
        }

        public override int GetHashCode()
        {
            return (Index.GetHashCode() * 397) ^ SizeInBytes;
        }
    }
}
