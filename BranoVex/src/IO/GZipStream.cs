using System.IO;

namespace BranoVex.IO.Compression
{
    internal enum CompressionMode
    {
        Decompress = 0,
        Compress = 1
    }

    /// <summary>
    /// Gzip stream of the SDK; the work is done by the runtime's own gzip stream.
    /// </summary>
    internal class GZipStream : System.IO.Compression.GZipStream
    {
        internal GZipStream(Stream stream, CompressionMode mode, bool leaveOpen)
            : base(stream, (System.IO.Compression.CompressionMode)mode, leaveOpen)
        {
        }
    }
}
