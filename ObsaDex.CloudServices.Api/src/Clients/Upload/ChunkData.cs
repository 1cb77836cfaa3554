using System.IO;

namespace ObsaDex.CloudServices.Api.Clients.Upload
{
    /// <summary>
    /// The bytes of one chunk of a file, read from the file at the chunk's index.
    /// </summary>
    internal class ChunkData
    {
        private readonly byte[] _bytes;

        public ChunkData(string fileId, long index, byte[] bytes)
        {
            FileId = fileId;
            Index = index;
            _bytes = bytes;
        }

        public string FileId { get; private set; }

        public long Index { get; private set; }

        public int Size
        {
            get { return _bytes.Length; }
        }

        public MemoryStream GetChunkStream()
        {
            return new MemoryStream(_bytes, false);
        }
    }
}
