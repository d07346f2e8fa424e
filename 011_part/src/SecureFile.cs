/*
 * Stores a string in a file by encoding it as UTF-16, compressing it with LZW and encrypting it
 * with DES under a key made from the first 8 ASCII bytes of the given key (zero-padded) and a
 * fixed IV. Read reverses those steps. CopyCompress and CopyDecompress copy whole files through
 * LZW without encryption. CopyCompress relays the compressor's Progress event through its own
 * event, using m_lzw to fetch the percentage.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;

namespace BriviVo
{
	public class SecureFile
	{
		public event EventHandler Progress;

		public SecureFile()
		{
			this.m_iProgress = 0;
		}

		/// <summary>
		/// Returns false on any exception instead of throwing.
		/// </summary>
		public static bool Write(string strFileName, string strData, string strKey)
		{
			ASCIIEncoding encASCII = new ASCIIEncoding();
			byte[] keyBytes = encASCII.GetBytes(strKey);

			byte[] key = new byte[8];
			for (int i = 0; i < 8; i++)
				key[i] = 0;

			int iMax = keyBytes.Length;
			// Keys longer than 8 bytes are truncated, and shorter ones keep zero padding.
			if (iMax > 8)
				iMax = 8;
			for (int i = 0; i < iMax; i++)
				key[i] = keyBytes[i];

			// Read must use the same IV to decrypt.
			byte[] IV = new byte[8] { 0x43, 0x9D, 0x41, 0x01, 0x85, 0x59, 0x3C, 0x63 };

			UnicodeEncoding encUnicode = new UnicodeEncoding();

			try
			{

				LZW cLZW = new LZW();
				byte[] lpSource = encUnicode.GetBytes(strData);
				byte[] compressed = cLZW.Compress(lpSource);

				FileStream fs = new FileStream(strFileName, FileMode.OpenOrCreate, FileAccess.Write);
				// OpenOrCreate keeps existing content, so the file is truncated to avoid leaving
				// old trailing bytes after shorter new data.
				fs.SetLength(0); // 0 length of file
				DES des = new DESCryptoServiceProvider();
				CryptoStream cs = new CryptoStream(fs, des.CreateEncryptor(key, IV), CryptoStreamMode.Write);
				cs.Write(compressed, 0, compressed.Length);
				// Closing the CryptoStream flushes the final padded block before the file is
				// closed.
				cs.Close();
				fs.Close();
			}
			catch
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Exceptions propagate from here, unlike in Write.
		/// </summary>
		public static string Read(string strFileName, string strKey)
		{
			ASCIIEncoding encASCII = new ASCIIEncoding();
			byte[] keyBytes = encASCII.GetBytes(strKey);

			byte[] key = new byte[8];
			for (int i = 0; i < 8; i++)
				key[i] = 0;

			int iMax = keyBytes.Length;
			if (iMax > 8)
				iMax = 8;
			for (int i = 0; i < iMax; i++)
				key[i] = keyBytes[i];

			byte[] IV = new byte[8] { 0x43, 0x9D, 0x41, 0x01, 0x85, 0x59, 0x3C, 0x63 };

			FileStream fs = new FileStream(strFileName, FileMode.Open, FileAccess.Read);
			DES des = new DESCryptoServiceProvider();
			CryptoStream cs = new CryptoStream(fs, des.CreateDecryptor(key, IV), CryptoStreamMode.Read);
			// The encrypted file is never shorter than the plaintext, so this buffer holds all
			// decrypted data. Reading loops until the stream ends.
			long lLen = fs.Length + 100;
			byte[] lpCrypted = new byte[lLen];
			int iLen = 0;
			int iChunk;
			while (iLen < lLen && (iChunk = cs.Read(lpCrypted, iLen, (int)lLen - iLen)) > 0)
				iLen += iChunk;
			cs.Close();
			fs.Close();
			byte[] lpCrypted1 = new byte[iLen];
			for (int i = 0; i < iLen; i++)
				lpCrypted1[i] = lpCrypted[i];

			UnicodeEncoding encUnicode = new UnicodeEncoding();
			LZW cLZW = new LZW();
			return encUnicode.GetString(cLZW.Decompress(lpCrypted1));
		}

		public int GetProgress()
		{
			return m_iProgress;
		}

		public bool CopyCompress(string strSource, string strDest)
		{
			try
			{
				FileStream fs = new FileStream(strSource, FileMode.Open);
				long lLen = fs.Length;
				byte[] lpData = new byte[lLen];
				// A single Read is used, and a short read returns false.
				int iRead = fs.Read(lpData, 0, (int)lLen);
				fs.Close();
				if (iRead != lLen)
					return false;
				// Kept in a field so OnProgress can read the compressor's percentage.
				m_lzw = new LZW();
				m_lzw.Progress += new EventHandler(this.OnProgress);
				byte[] lpCompress = m_lzw.Compress(lpData);
				FileStream fs1 = new FileStream(strDest, FileMode.Create);
				fs1.Write(lpCompress, 0, lpCompress.Length);
				fs1.Close();
			}
			catch
			{
				return false;
			}
			return true;
		}	   // CopyCompress

		private void OnProgress(object sender, EventArgs e) // Obsługa zdarzenia LZW - Progress
		{
			m_iProgress = m_lzw.GetProgress();
			
			if (this.Progress != null)
			{
				this.Progress(this, EventArgs.Empty);
			}
		}	   // OnProgress

		public static bool CopyDecompress(string strSource, string strDest)
		{
			try
			{
				FileStream fs = new FileStream(strSource, FileMode.Open, FileAccess.Read);
				int iLen = (int)fs.Length;
				byte[] lpData = new byte[iLen];

				int iRead = fs.Read(lpData, 0, iLen);
				fs.Close();
				if (iRead != iLen)
					return false;

				// Dekompresja
				LZW objLZW = new LZW();
				byte[] lpUncompr = objLZW.Decompress(lpData);

				// Zapis
				FileStream fs1 = new FileStream(strDest, FileMode.Create);
				fs1.Write(lpUncompr, 0, lpUncompr.Length);
				fs1.Close();
			}
			catch
			{
				return false;
			}
			return true;
		}	   // CopyDecompress

		/// <summary>
		/// Updated only by OnProgress during CopyCompress.
		/// </summary>
		private int m_iProgress;   // Postęp operacji kopiowania pliku
		private LZW m_lzw;		   // Obiekt LZW

	}
}
