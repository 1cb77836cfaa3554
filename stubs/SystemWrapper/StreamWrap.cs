// Stand-in for the SystemWrapper package (not served): the stream wrapper members that the
// storage client calls.
using System.IO;

namespace SystemWrapper.IO
{
    public interface IStreamWrap
    {
        int Read(byte[] buffer, int offset, int count);
    }

    /// <summary>
    /// Wraps a stream so that reads go through IStreamWrap.
    /// </summary>
    public class MemoryStreamWrap : IStreamWrap
    {
        private readonly Stream _stream;

        public MemoryStreamWrap(MemoryStream stream)
        {
            _stream = stream;
        }

        public int Read(byte[] buffer, int offset, int count)
        {
            return _stream.Read(buffer, offset, count);
        }
    }
}
