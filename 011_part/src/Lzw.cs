/*
 * Compresses and decompresses byte arrays with LZW, using variable-width codes of 9 to 12 bits
 * packed most-significant-bit first, code 256 as the clear code and 257 as the end code. Compress
 * zeroes an output buffer and runs CompressLZW, which feeds a clear code, every input byte and an
 * end code through EncodeLZW, which writes bits through WriteLZWCode. Decompress runs
 * DecompressLZW twice: first with no buffer to count the output size in m_uDecompressedSize, then
 * into an array of exactly that size. During compression the Progress event fires every 100000
 * input bytes.
 */
using System;
namespace BriviVo
{
   class LZW
   {
	   /// <summary>
	   /// The methods below use literal values instead of these names: 1 &lt;&lt; 12 is
	   /// NO_LZW_CODE, meaning "no code", and 12 is PREFIXTABLE, the number of child slots per
	   /// code.
	   /// </summary>
	   private const int CLEAR = 256;
	   private const int EOI = 257;
	   private const int NO_LZW_CODE = 4096;
	   private const int PREFIXTABLE = 12;

	   public event EventHandler Progress;

	   /// <summary>
	   /// Output writes happen only below this cap, so a cap of 0 turns decoding into a pure size
	   /// count.
	   /// </summary>
	   private uint m_uMaxDecompressedSize;
	   /// <summary>
	   /// Counts every decoded byte, including bytes past the cap, so after the counting pass it
	   /// holds the exact output length.
	   /// </summary>
	   private uint m_uDecompressedSize;
	   private int m_iProgress;

	   public LZW()
		   : base()
	   {
		   m_uDecompressedSize = 0;
		   m_uMaxDecompressedSize = 0;
		   m_iProgress = 0;
	   }		   // Construction

	   public byte[] Compress(byte[] lpSource)
	   {
		   uint dwLen;
		   // The buffer allows for worst-case growth. It must start at zero because WriteLZWCode
		   // ORs the first byte of each code into the byte already there.
		   byte[] lpDest = new byte[lpSource.Length * 2 + 20];
		   for (dwLen = 0; dwLen < lpDest.Length; dwLen++)
			   lpDest[dwLen] = 0;
		   dwLen = CompressLZW(lpSource, lpDest, lpSource.Length);
		   if (dwLen == 0)
		   {
			   throw new Exception("LZW compression error");
		   }
		   byte[] result = new byte[dwLen];
		   for (uint i = 0; i < dwLen; i++)
			   result[i] = lpDest[i];
		   return result;
	   }		   // Compress

	   public byte[] Decompress(byte[] lpSource)
	   {
		   uint dwSizeSource = (uint)lpSource.Length;
		   // The first pass has a null buffer and a cap of 0, so it never writes and only measures
		   // the output. The second pass fills the exact-size array.
		   if (DecompressLZW(lpSource, null, dwSizeSource, 0) == 0)
		   {
			   byte[] lpDest = new byte[m_uDecompressedSize];
			   if (DecompressLZW(lpSource, lpDest, dwSizeSource, m_uDecompressedSize) == 0)
			   {
				   return lpDest;
			   }
		   }
		   throw new Exception("LZW decompression error");
	   }		   // Decompress

	   /// <summary>
	   /// Reads codes MSB-first from a bit window. Each byte is shifted to bit 24 - i, where i
	   /// counts the buffered bits. A code is taken from the top bits of the low 32. For example,
	   /// bytes 0x80 then 0x00 give a first 9-bit code of 256. Bits shifted above bit 31 are masked
	   /// off later. Returns 0 on success or at the end code, and 1 for an invalid code.
	   /// </summary>
	   int DecompressLZW(byte[] lpSource, byte[] lpDest, ulong dwSizeSource, uint dwSizeDestMax)
	   {
		   uint i;
		   ulong x, j;
		   uint uCode;

		   LD LD = new LD();
		   uint[] uPrefix = new uint[4096];
		   byte[] cSuffix = new byte[4096];
		   byte[] cStack = new byte[4096];

		   int iResult = 0;

		   this.m_uMaxDecompressedSize = dwSizeDestMax;
		   this.m_uDecompressedSize = 0;

		   for (i = 0; i < 256 * 16; i++)
		   {
			   uPrefix[i] = 0;
			   cSuffix[i] = 0;
			   cStack[i] = 0;
		   }

		   LD.lpDest = lpDest;
		   LD.uDataSize = 8;
		   LD.uAvail = 256 + 2;
		   // An old code of 4096 marks "no previous code", so the next code is emitted directly.
		   LD.uOldCode = (1 << 12);
		   LD.uCodeSize = LD.uDataSize + 1;
		   LD.uCodeMask = ((uint)1 << (byte)(LD.uCodeSize)) - 1;

		   for (uCode = 0; uCode < 256; uCode++)
		   {
			   // Root entries 0..255 have no prefix and decode to their own byte value.
			   uPrefix[uCode] = 1 << 12;
			   cSuffix[uCode] = (byte)uCode;
		   }

		   LD.uStackPointer = 0;
		   x = 0;
		   i = 0;

		   for (j = 0; j < dwSizeSource; j++)
		   {
			   ulong lpInput = lpSource[j];
			   lpInput = lpInput << (24 - (byte)i);
			   x += lpInput;
			   i += 8;
			   while (i >= LD.uCodeSize)
			   {
				   uCode = (uint)((x & (uint.MaxValue - LD.uCodeMask)) >> (32 - (byte)(LD.uCodeSize)));
				   x <<= (byte)(LD.uCodeSize);
				   i -= LD.uCodeSize;
				   // Decoding stops at the end code, so any input after it is ignored.
				   if (uCode == 257)  // EOI
					   return (iResult);

				   iResult = DecodeLZW(uCode, ref LD, uPrefix, cSuffix, cStack);
				   if (iResult != 0)
					   return (iResult);
			   }
		   }
		   return (iResult);
	   }

	   /// <summary>
	   /// Handles one code. A clear code resets the width and the table. The first code after a
	   /// clear emits its byte. Any other code walks the prefix chain, pushing suffixes onto a
	   /// stack, adds the entry old code + first char, and then pops the stack to emit the bytes in
	   /// order.
	   /// </summary>
	   int DecodeLZW(uint uCode, ref LD pLD,
		   uint[] uPrefix, byte[] cSuffix, byte[] cStack)
	   {
		   //  ouput the receive code's string
		   if (uCode == 256) //  clear code
		   {
			   pLD.uCodeSize = pLD.uDataSize + 1;
			   pLD.uCodeMask = ((uint)1 << (byte)(pLD.uCodeSize)) - 1;
			   pLD.uAvail = 256 + 2;
			   pLD.uOldCode = (1 << 12);
			   return (0);
		   }

		   // A code can be at most uAvail, the one entry not yet defined. Anything higher returns
		   // error 1.
		   if (uCode > pLD.uAvail)
		   {
			   return (1);
		   }

		   if (pLD.uOldCode == (1 << 12))
		   {
			   pLD.cFirstChar = (byte)cSuffix[uCode];
			   if (m_uDecompressedSize < m_uMaxDecompressedSize)
				   pLD.lpDest[m_uDecompressedSize] = pLD.cFirstChar;
			   m_uDecompressedSize++;
			   pLD.uOldCode = uCode;
			   return (0);
		   }
		   uint  uCodeSav = uCode;
		   // When the code is the entry still being defined, its string is the old code's string
		   // plus that string's first byte. The first byte is pushed here and the old code is
		   // decoded instead.
		   if (uCode == pLD.uAvail)
		   {
			   cStack[pLD.uStackPointer] = pLD.cFirstChar;
			   pLD.uStackPointer++;
			   uCode = pLD.uOldCode;
		   }
		   // The chain ends at a root byte code, 0..255.
		   while (uCode > 256)
		   {
			   cStack[pLD.uStackPointer] = cSuffix[uCode];
			   pLD.uStackPointer++;
			   uCode = uPrefix[uCode];
		   }

		   pLD.cFirstChar = cSuffix[uCode];
		   cStack[pLD.uStackPointer] = pLD.cFirstChar;
		   pLD.uStackPointer++;
		   uPrefix[pLD.uAvail] = pLD.uOldCode;
		   cSuffix[pLD.uAvail] = pLD.cFirstChar;

		   if (pLD.uAvail < 4096)
			   pLD.uAvail++;

		   // The decoder adds each entry one code later than the encoder. It therefore widens when
		   // uAvail reaches the mask, for example 511 with 9 bits, while the encoder widens at
		   // 512.
		   if (pLD.uAvail == pLD.uCodeMask)
		   {
			   pLD.uCodeSize++;
			   pLD.uCodeMask = ((uint)1 << (byte)(pLD.uCodeSize)) - 1;
		   }

		   // The received code is kept, not the one substituted above, so the next entry extends
		   // the correct string.
		   pLD.uOldCode = uCodeSav;

		   do
		   {
			   pLD.uStackPointer--;
			   // Bytes past the cap are only counted, which is what makes the first pass of
			   // Decompress safe with a null buffer.
			   if (m_uDecompressedSize < m_uMaxDecompressedSize)
				   pLD.lpDest[m_uDecompressedSize] = cStack[pLD.uStackPointer];
			   m_uDecompressedSize++;
		   } while (pLD.uStackPointer != 0);
		   return (0);
	   }

	   /// <summary>
	   /// Returns the number of bytes written to lpDest.
	   /// </summary>
	   uint CompressLZW(byte[] lpSource, byte[] lpDest,
		   long dwSize)
	   {
		   uint i;
		   ulong j;

		   LC LC = new LC();
		   uint[] uPrefix = new uint[4096];
		   byte[] cSuffix = new byte[4096];

		   LC.lpDest = lpDest;
		   LC.uDest = 0;
		   // Holds 12 slots per code, each listing a child code that extends it by one byte, so
		   // lookups usually avoid a full table scan.
		   LC.lpPrefixTable = new uint[4096 * 12];

		   // Initialize all arrays
		   for (i = 0; i < 256 * 16; i++)
		   {
			   uPrefix[i] = 0;
			   cSuffix[i] = 0;
		   }

		   for (i = 0; i < 4096 * 12; i++)
			   LC.lpPrefixTable[i] = 0;

		   LC.uDataSize = 8;
		   LC.uAvail = 256 + 2;

		   for (i = 0; i < LC.uAvail; i++)
		   {
			   uPrefix[i] = (1 << 12);
			   cSuffix[i] = (byte)i;
		   }

		   for (i = 0; i < 4096 * 12; i++)
			   LC.lpPrefixTable[i] = (1 << 12);

		   m_iProgress = 0;
		   // A clear code is written first. Its WriteLZWCode(4096, 0) call resets the bit offset.
		   EncodeLZW(256, ref LC, uPrefix, cSuffix);

		   for (j = 0; j < (ulong)dwSize; j++)
		   {
			   if (j % 100000 == 0)
			   {
				   // The value is a percentage. For example, j = 200000 of 1000000 bytes gives 20.
				   m_iProgress = (int)(100 * j / (ulong)dwSize);
				   OnProgress();
			   }
			   EncodeLZW(lpSource[j], ref LC, uPrefix, cSuffix);
		   }
		   EncodeLZW(257, ref LC, uPrefix, cSuffix);

		   return (LC.uDest);
	   }

	   /// <summary>
	   /// Extends the current string by one byte. When the extended string is already in the table
	   /// it becomes the current string. Otherwise the current string's code is written, a new
	   /// entry is added, and the byte starts a new string.
	   /// </summary>
	   private void EncodeLZW(uint uCode, ref LC pLC, uint[] uPrefix, byte[] cSuffix)
	   {
		   uint dwPrefix = 0;
		   if (uCode == 256)
		   {
			   pLC.uCurrentPrefix = (1 << 12);
			   pLC.uCodeSize = pLC.uDataSize + 1;
			   WriteLZWCode(1 << 12, 0, ref pLC);
			   WriteLZWCode(uCode, pLC.uCodeSize, ref pLC);
		   }
		   else
			   if (uCode == 257)
			   {
				   if (pLC.uCurrentPrefix != (1 << 12))
					   WriteLZWCode(pLC.uCurrentPrefix, pLC.uCodeSize, ref pLC);
				   WriteLZWCode(uCode, pLC.uCodeSize, ref pLC);
			   }
			   else
			   {
				   pLC.cCurrentSuffix = (byte)uCode;
				   bool bNewCode = false;
				   bool bSave = true;
				   if (pLC.uCurrentPrefix != 1 << 12)
				   {
					   // Scans the prefix's child slots. An empty slot means there is no match,
					   // and bSave becomes false. A matching suffix sets bNewCode.
					   for (uint i = 0; i < 12 && bSave != false; i++)
					   {
						   dwPrefix = pLC.lpPrefixTable[pLC.uCurrentPrefix * 12 + i];
						   if (dwPrefix != (1 << 12))
						   {
							   if (cSuffix[dwPrefix] == pLC.cCurrentSuffix)
							   {
								   bNewCode = true;
								   i = 12;
							   }
						   }
						   else
							   bSave = false;
					   }
					   if (!bSave)
						   dwPrefix = (1 << 12);
				   }

				   // check for new code
				   if ((pLC.uCurrentPrefix == (1 << 12)) || (!bNewCode && (bSave != false)))
				   {
					   dwPrefix = (1 << 12);
					   if (pLC.uCurrentPrefix == (1 << 12))
					   {
						   for (uint i = 0; ((dwPrefix == (1 << 12)) && (i < pLC.uAvail)); i++)
						   {
							   if (uPrefix[i] == pLC.uCurrentPrefix &&
								  cSuffix[i] == pLC.cCurrentSuffix)
							   {
								   dwPrefix = i;
							   }
						   }
					   }
					   else
					   {
						   for (uint i = 258; ((dwPrefix == (1 << 12)) && (i < pLC.uAvail)); i++)
						   {
							   if (uPrefix[i] == pLC.uCurrentPrefix &&
								  cSuffix[i] == pLC.cCurrentSuffix)
							   {
								   dwPrefix = i;
							   }
						   }
					   }
				   }

				   if (dwPrefix != (1 << 12))
				   {
					   pLC.uCurrentPrefix = dwPrefix;
				   }
				   else
				   {
					   // At 4094 entries the pending code is written, the tables are rebuilt, and
					   // a clear code goes out at the current 12-bit width before the width drops
					   // back to 9.
					   if (pLC.uAvail == 4090 + 4) // clear code
					   {
						   WriteLZWCode(pLC.uCurrentPrefix, pLC.uCodeSize, ref pLC);
						   // Reinit LC
						   pLC.uAvail = 256 + 2;
						   for (uint i = 0; i < pLC.uAvail; i++)
						   {
							   uPrefix[i] = (1 << 12);
							   cSuffix[i] = (byte)i;
						   }
						   for (uint i = 0; i < 4096 * 12; i++)
							   pLC.lpPrefixTable[i] = (1 << 12);

						   WriteLZWCode(256, pLC.uCodeSize, ref pLC);
						   pLC.uCodeSize = pLC.uDataSize + 1;
						   pLC.uCurrentPrefix = uCode;
						   return;
					   }

					   uPrefix[pLC.uAvail] = pLC.uCurrentPrefix;
					   cSuffix[pLC.uAvail] = pLC.cCurrentSuffix;

					   // The new code is recorded in the first free slot. With all 12 slots taken
					   // it is found only by the linear scan.
					   for (uint i = 0; i < 12; i++)
					   {
						   if (pLC.lpPrefixTable[pLC.uCurrentPrefix * 12 + i] == 1 << 12)
						   {
							   pLC.lpPrefixTable[pLC.uCurrentPrefix * 12 + i] = pLC.uAvail;
							   i = 12;
						   }
					   }
					   WriteLZWCode(pLC.uCurrentPrefix, pLC.uCodeSize, ref pLC);

					   pLC.uAvail++;
					   // For example, uAvail 512 has bit 0x200 set and gives a width of 10.
					   pLC.uCodeSize = GetCodeLength(pLC.uAvail);

					   // The root code of a byte equals its value, so the byte itself is the new
					   // current string.
					   pLC.uCurrentPrefix = pLC.cCurrentSuffix;
				   }
			   }
	   }

	   private uint GetCodeLength(uint uCode)
	   {
		   if ((uCode & 0x800) != 0)
			   return (12);
		   if ((uCode & 0x400) != 0)
			   return (11);
		   if ((uCode & 0x200) != 0)
			   return (10);
		   return (9);
	   }

	   /// <summary>
	   /// Packs a code after the uOffset bits already used in lpDest[uDest]. For example, at offset
	   /// 0 the 9-bit code 256 ORs 0x80 into the byte, writes 0x00 to the next byte, and leaves an
	   /// offset of 1. With offset 7 and 12 bits, three bytes are touched and the offset ends at 3.
	   /// </summary>
	   private void WriteLZWCode(uint uCode, uint uLength, ref LC pLC)
	   {
		   if (uCode == (1 << 12) && uLength == 0)
		   {
			   pLC.uOffset = 0;
			   return;
		   }
		   uint code = uCode << (byte)(32 - (pLC.uOffset + uLength));
		   pLC.lpDest[pLC.uDest] |= (byte)(code >> 24);
		   pLC.uDest = pLC.uDest + 1;
		   uint length = pLC.uOffset + uLength - 8;
		   pLC.lpDest[pLC.uDest] = (byte)((code & 0xff0000) >> 16);
		   if (length >= 8)
		   {
			   pLC.uDest = pLC.uDest + 1;
			   length -= 8;
			   if (length != 0)
				   pLC.lpDest[pLC.uDest] = (byte)((code & 0xff00) >> 8);
		   }
		   pLC.uOffset = length;
		   // After the end code a partly filled last byte is counted by advancing uDest.
		   if (uCode == 257 && pLC.uOffset != 0)
			   pLC.uDest++;
	   }

	   private void OnProgress()
	   {
		   if (this.Progress != null)
		   {
			   this.Progress(this, EventArgs.Empty);
		   }
	   }

	   public int GetProgress()
	   {
		   return m_iProgress;
	   }

	   /// <summary>
	   /// Passed by ref because it is a struct, so that state updates persist between calls.
	   /// </summary>
	   private struct LC
	   {
		   public uint[] lpPrefixTable;
		   public uint uDataSize;
		   public uint uCodeSize;
		   public uint uAvail;
		   public byte[] lpDest;
		   public uint uDest;
		   public uint uCurrentPrefix;
		   public byte cCurrentSuffix;
		   public uint uOffset;
	   }

	   private struct LD
	   {
		   public uint uDataSize;
		   public uint uCodeSize;
		   public uint uCodeMask;
		   public uint uAvail;
		   public uint uOldCode;
		   public byte cFirstChar;
		   public byte[] lpDest;
		   public uint uStackPointer;
	   }
   }
}
