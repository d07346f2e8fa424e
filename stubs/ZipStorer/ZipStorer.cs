// Stands in for ZipStorer: writes a real zip archive through System.IO.Compression.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

/// <summary>Zip archive being written; texts are stored as UTF-16 big-endian with byte order mark (the importer expects that).</summary>
public class ZipStorer : IDisposable
{
    readonly ZipArchive archive;

    public ZipStorer(string path) : this(File.Create(path)) { }
    public ZipStorer(Stream stream) { archive = new ZipArchive(stream, ZipArchiveMode.Create, false); }

    public void AddFile(string content, string nameInZip)
    {
        var enc = Encoding.BigEndianUnicode;
        var pre = enc.GetPreamble();
        var body = enc.GetBytes(content ?? string.Empty);
        var all = new byte[pre.Length + body.Length];
        pre.CopyTo(all, 0);
        body.CopyTo(all, pre.Length);
        AddFile(all, nameInZip);
    }

    public void AddFile(byte[] content, string nameInZip)
    {
        var entry = archive.CreateEntry(nameInZip.Replace('\\', '/').TrimStart('/'));
        using (var s = entry.Open()) s.Write(content, 0, content.Length);
    }

    public void Close() => archive.Dispose();
    public void Dispose() => archive.Dispose();
}
