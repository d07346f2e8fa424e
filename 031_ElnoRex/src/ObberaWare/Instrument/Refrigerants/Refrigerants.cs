/*
 * Turns an encrypted zip of refrigerant definitions into byte lists and reads refrigerant names
 * back from them. ReadRefrigerantFile parses the first zip entry's text tokens into bytes, routes
 * them into the COMMON, Ref_1 or Ref_2 block, and stores each block in machine config as a string
 * of space-separated hex bytes. GetAllKnownRefrigerants later reads the Ref1 and Ref2 values and
 * decodes one name per fixed-size record, so the file must be imported before any names appear.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.Globalization;
using System.Text;
using System.IO;

using ICSharpCode.SharpZipLib.Zip;

namespace ElnoRex
{
	public class Refrigerants
	{
		private DalmeRex.Database m_database;

		public Refrigerants(DalmeRex.Database database)
		{
			m_database = database;
		}

		/// <summary>
		/// Ref1 names come first, then Ref2 names, each in record order; an empty config value
		/// contributes no names.
		/// </summary>
		public string[] GetAllKnownRefrigerants()
		{
			DalmeRex.Config cfg = new DalmeRex.Config(m_database);

			ArrayList refrigerants = new ArrayList();

			BuildRefrigerantsList(refrigerants, cfg.getValueLongMachine("Refrigerants.Ref1", string.Empty));
			BuildRefrigerantsList(refrigerants, cfg.getValueLongMachine("Refrigerants.Ref2", string.Empty));

			string[] strRefrigerants = new string[refrigerants.Count];
			for (int i = 0; i < refrigerants.Count; i++)
			{
				strRefrigerants[i] = (string)refrigerants[i];
			}
			return strRefrigerants;
		}

		/// <summary>
		/// Records are 129 bytes long, and only whole records count: 300 parsed bytes give 300 /
		/// 129 = 2 records, and the last 42 bytes are ignored. Each record holds two 10-byte name
		/// fields, at offsets 0 and 10.
		/// </summary>
		private void BuildRefrigerantsList(ArrayList refrigerants, string strBytes)
		{
			const int cblockLength = 129;

			strBytes = strBytes.Trim();
			if (strBytes.Length == 0) return;

			string[] strBytesList = strBytes.Split(' ');
			byte[] bytes = new byte[strBytesList.Length];
			for (int j = 0; j < strBytesList.Length; j++)
			{
				bytes[j] = byte.Parse(strBytesList[j], NumberStyles.HexNumber);
			}

			for (int k = 0; k < strBytesList.Length / cblockLength; k++)
			{
				int length1 = 10;
				int length2 = 10;
				// Scanning down from 9 to 0 leaves each length at the first zero byte in its
				// field, or at 10 if the field has none. For example, the field "R134a" followed
				// by a 0 gives length1 = 5.
				for (int j = 9; j >= 0; j--)
				{
					if (bytes[cblockLength * k + j] == 0)
					{
						length1 = j;
					}
					if (bytes[cblockLength * k + j + 10] == 0)
					{
						length2 = j;
					}
				}

				byte[] bytesRefrigerant1 = new byte[length1];
				byte[] bytesRefrigerant2 = new byte[length2];
				for (int i = 0; i < length1; i++)
				{
					bytesRefrigerant1[i] = bytes[cblockLength * k + i];
				}
				for (int i = 0; i < length2; i++)
				{
					bytesRefrigerant2[i] = bytes[cblockLength * k + i + 10];
				}
				Encoding enconding = Encoding.ASCII;

				string strRefrigerant1 = enconding.GetString(bytesRefrigerant1);
				string strRefrigerant2 = enconding.GetString(bytesRefrigerant2);

				string strFullRefrigerant = strRefrigerant1;
				// The second name is used only when it differs from the first and does not end in
				// "T"; otherwise the first name is kept.
				if (strRefrigerant1 != strRefrigerant2 && !strRefrigerant2.EndsWith("T"))
				{
					strFullRefrigerant = strRefrigerant2;
				}
				refrigerants.Add(strFullRefrigerant);
			}
		}

		/// <summary>
		/// Only the first zip entry is read. The method returns false if that entry is not
		/// encrypted, or after showing the message of any exception; otherwise it returns true.
		/// </summary>
		public bool ReadRefrigerantFile(string strFile)
		{
			try
			{
				ZipInputStream s = new ZipInputStream(File.OpenRead(strFile));
				s.Password = "<zip-password>";

				ZipEntry theEntry = s.GetNextEntry();
				if (!theEntry.IsCrypted)
				{
					s.Close();
					return false;
				}

				if (theEntry != null)
				{
					// The buffer is sized from the entry's declared Size, and 2048-byte chunks are
					// copied into it at a running offset until Read returns 0.
					int size = (int)theEntry.Size;
					byte[] bytes = new byte[size];
					int iReadAmount = 2048;
					byte[] dataReadData = new byte[iReadAmount];

					int iOffset = 0;
					while (true)
					{
						iReadAmount = s.Read(dataReadData, 0, dataReadData.Length );
						if ( 0 >= iReadAmount ) break;
						for (int i = 0; i < iReadAmount; i++)
						{
							bytes[iOffset + i] = dataReadData[i];
						}
						iOffset += iReadAmount;
					}

					// CR (13) and LF (10) become ';' (59), so line breaks separate tokens just as
					// semicolons and commas do.
					for (int i = 0; i < bytes.Length; i++)
					{
						if (bytes[i] == 10 || bytes[i] == 13)
						{
							bytes[i] = 59;
						}
					}
					Encoding enconding = Encoding.ASCII;
					string strDataRaw = enconding.GetString(bytes);
					string[] strEntryRaw = strDataRaw.Split(';', ',');

					ArrayList arrayListCommon = new ArrayList();
					ArrayList arrayListBlock1 = new ArrayList();
					ArrayList arrayListBlock2 = new ArrayList();

					// Before any "/Block" header, iBlock is -1, so bytes from those tokens are
					// discarded by AddArrayList.
					int iBlock = -1;
					for (int i = 0; i < strEntryRaw.Length; i++)
					{
						strEntryRaw[i] = strEntryRaw[i].Trim();

						if (strEntryRaw[i].Length == 0) continue;
						if (strEntryRaw[i] == "/Block COMMON")
						{
							iBlock = 0;
							continue;
						}
						if (strEntryRaw[i] == "/Block Ref_1")
						{
							iBlock = 1;
							continue;
						}
						if (strEntryRaw[i] == "/Block Ref_2")
						{
							iBlock = 2;
							continue;
						}

						// A "$" token adds each following character as one byte, keeping only the
						// low 8 bits of the char.
						if (strEntryRaw[i].StartsWith("$"))
						{
							for (int j = 1; j < strEntryRaw[i].Length; j++)
							{
								byte byChar = (byte)strEntryRaw[i][j];
								AddArrayList(byChar, iBlock, arrayListCommon, arrayListBlock1, arrayListBlock2);
							}
							continue;
						}

						if (strEntryRaw[i].StartsWith("0x"))
						{
							try
							{
								byte byChar = byte.Parse(strEntryRaw[i].Substring(2), NumberStyles.HexNumber);
								AddArrayList(byChar, iBlock, arrayListCommon, arrayListBlock1, arrayListBlock2);
							}
							catch
							{
								MessageBox.Show("Conversion error 1: " + strEntryRaw[i].Substring(2));
							}
							continue;
						}

						// A "0c" token is parsed as a float with the invariant culture and adds
						// the four bytes from BitConverter, in the machine's byte order.
						if (strEntryRaw[i].StartsWith("0c"))
						{
							try
							{
								float fVal = float.Parse(strEntryRaw[i].Substring(2), System.Globalization.NumberFormatInfo.InvariantInfo);
								byte[] byPutArray = BitConverter.GetBytes(fVal);
								for (int j = 0; j < byPutArray.Length; j++)
								{
									AddArrayList(byPutArray[j], iBlock, arrayListCommon, arrayListBlock1, arrayListBlock2);
								}
							}
							catch
							{
								MessageBox.Show("Conversion error 2: " + strEntryRaw[i].Substring(2));
							}
							continue;
						}

						// An unrecognized token only shows a message; parsing goes on with the
						// next token.
						MessageBox.Show("Cannot parse " + strEntryRaw[i]);
					}

					// Each block is written as two-digit uppercase hex bytes separated by single
					// spaces, the format that BuildRefrigerantsList splits and parses.
					DalmeRex.Config cfg = new DalmeRex.Config(m_database);
					string strBytes = String.Empty;
					for (int i = 0; i < arrayListCommon.Count; i++)
					{
						byte iChar = (byte)arrayListCommon[i];
						strBytes = strBytes + iChar.ToString("X02") + " ";
					}
					cfg.setValueLongMachine("Refrigerants.Common", strBytes.Trim());

					strBytes = String.Empty;
					for (int i = 0; i < arrayListBlock1.Count; i++)
					{
						byte iChar = (byte)arrayListBlock1[i];
						strBytes = strBytes + iChar.ToString("X02") + " ";
					}
					cfg.setValueLongMachine("Refrigerants.Ref1", strBytes.Trim());

					strBytes = String.Empty;
					for (int i = 0; i < arrayListBlock2.Count; i++)
					{
						byte iChar = (byte)arrayListBlock2[i];
						strBytes = strBytes + iChar.ToString("X02") + " ";
					}
					cfg.setValueLongMachine("Refrigerants.Ref2", strBytes.Trim());
				}

				s.Close();
			}
			catch (Exception e)
			{
				MessageBox.Show(e.Message);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Any iBlock other than 0, 1 or 2 matches no case, so the byte is dropped.
		/// </summary>
		private void AddArrayList(byte byChar, int iBlock, ArrayList arrayCommon, ArrayList arrayBlock1, ArrayList arrayBlock2)
		{
			switch (iBlock)
			{
			case 0: arrayCommon.Add(byChar); break;
			case 1: arrayBlock1.Add(byChar); break;
			case 2: arrayBlock2.Add(byChar); break;
			}
			return;
		}
	}
}
