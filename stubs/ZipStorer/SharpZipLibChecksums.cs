// Stands in for SharpZipLib 0.86's ICSharpCode.SharpZipLib.Checksums namespace (renamed Checksum in the served 1.x package): delegates to the package.
namespace ICSharpCode.SharpZipLib.Checksums
{
    public class Crc32
    {
        readonly ICSharpCode.SharpZipLib.Checksum.Crc32 crc = new ICSharpCode.SharpZipLib.Checksum.Crc32();
        public long Value => crc.Value;
        public void Reset() => crc.Reset();
        public void Update(int value) => crc.Update(value);
        public void Update(byte[] buffer) => crc.Update(buffer);
        public void Update(byte[] buffer, int offset, int count) => crc.Update(new System.ArraySegment<byte>(buffer, offset, count));
    }
}
