/*
 * Gathers independent helpers: placing a postal code before or after a city by current culture,
 * rounding a data range to tidy axis bounds, painting Code 39 barcodes from a pattern table, small
 * array and bit conversions, and a blocking request/response exchange over a Windows pipe. The
 * helpers share no state. Autoscale finishes all its work in its constructor, and its results are
 * then read through Min and Max. CAN350 owns one file handle: Open must succeed before Transact is
 * called, and Dispose closes the handle and resets it to -1.
 */
namespace SydaTia
{
    using System;
    using System.Globalization;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;

    public class Address
    {
        /// <summary>
        /// Chooses the address order from the current culture's numeric LCID: each listed LCID
        /// returns false (city first), and every other LCID, including any not listed, returns true
        /// (ZIP first).
        /// </summary>
        public static bool IsZIPBeforeCity()
        {
            int lCID = CultureInfo.CurrentCulture.LCID;
            switch (lCID)
            {
                case 0x404:
                case 0x409:
                case 0x40d:
                case 0x411:
                case 0x412:
                case 0x41e:
                case 0x421:
                case 0x436:
                case 0x439:
                case 0x446:
                case 0x447:
                case 0x449:
                case 0x44a:
                case 0x44b:
                case 0x44e:
                case 0x44f:
                case 0x457:
                case 0x804:
                case 0x809:
                case 0xc09:
                case 0xc0c:
                case 0x1004:
                case 0x1009:
                case 0x1401:
                case 0x1c09:
                case 0x2c01:
                case 0x3409:
                    return false;

                default:
                    return true;
            }
        }

        /// <summary>
        /// Joins the two parts with one space in the culture's order, e.g. "12345" and "Town" give
        /// "12345 Town" when ZIP comes first. Trim removes the separator when either part is empty,
        /// so "" and "Town" give "Town"; it also strips outer whitespace from the inputs.
        /// </summary>
        public static string CompleteCity(string strZIP, string strCity)
        {
            if (IsZIPBeforeCity())
            {
                return (strZIP + " " + strCity).Trim();
            }
            return (strCity + " " + strZIP).Trim();
        }
    }
}

namespace SydaTia
{
    using System;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Computes tidy axis bounds for a data range, doing all the work in the constructor. Min and
    /// Max always lie exactly one span apart.
    /// </summary>
    public class Autoscale
    {
        private double m_dMin;
        private double m_dMax;

        /// <summary>
        /// Trace with dMin 3, dMax 47, dPrecision 0.01: range 44, exponent 1, normalized 44, so
        /// step 5 and span 50. Centering gives a lower bound of 0 and an upper bound of 50, which
        /// already contain the data. The shift search then stops at once because the lower bound is
        /// zero.
        /// </summary>
        public Autoscale(double dMin, double dMax, double dPrecision)
        {
            double dExponent;
            double dRange;
            double dSpan;
            // The loop body runs at most twice: the second pass always breaks, so widening happens
            // only once.
            bool bFirstPass = true;
            while (true)
            {
                dRange = dMax - dMin;
                // Falls back to the precision when the range is empty or reversed, so Log10 below
                // gets a positive argument.
                if (dRange <= 0.0)
                {
                    dRange = dPrecision;
                }
                // Subtracting 0.5001 before rounding gives roughly the floor of log10. This keeps
                // range / 10^exponent in about [1, 10), so dNormalized falls in about [10, 100).
                dExponent = Math.Round(Math.Log10(dRange) - 0.5001);
                double dNormalized = (10.0 * dRange) / Math.Pow(10.0, dExponent);
                double dStep = 0.0;
                if (dNormalized <= 20.0)
                {
                    dStep = 2.0;
                }
                else if (dNormalized <= 50.0)
                {
                    dStep = 5.0;
                }
                else
                {
                    dStep = 10.0;
                }
                // The span is 2, 5 or 10 times 10^exponent, the smallest of these that is at least
                // the range. A floor of 100 precision units stops very small ranges from producing
                // tiny spans.
                dSpan = dStep * Math.Pow(10.0, dExponent);
                if (dSpan < (100.0 * dPrecision))
                {
                    dSpan = 100.0 * dPrecision;
                }
                this.m_dMin = (dMin + (dRange / 2.0)) - (dSpan / 2.0);
                // Snaps the centered lower bound to a multiple of a tenth of the span. The int
                // cast truncates toward zero, so negative values move up rather than down.
                this.m_dMin = (0.1 * dSpan) * ((int) ((10.0 * this.m_dMin) / dSpan));
                this.m_dMax = this.m_dMin + dSpan;
                // Leaves the loop when the bounds already cover both data ends, or after the one
                // retry.
                if (!bFirstPass || (!(dMin < this.m_dMin) && !(dMax > this.m_dMax)))
                {
                    break;
                }
                bFirstPass = false;
                // Widens only the side that did not fit, by a tenth of the span, so the retry can
                // choose a larger step.
                if (dMin < this.m_dMin)
                {
                    dMin -= 0.1 * dSpan;
                }
                if (dMax > this.m_dMax)
                {
                    dMax += 0.1 * dSpan;
                }
            }
            int iBestScore = -1;
            int iBestShift = 0;
            // Tries shifting the window by i tenths of the span, from -9 to +9. A candidate counts
            // only if it strictly contains the data on both sides. A lower bound of exactly zero
            // wins at once. Otherwise a lower bound that is a whole multiple of the span scores 2,
            // an odd half multiple scores 1, and anything else scores 0. The first candidate with
            // the highest score is kept, and the shift stays 0 if no candidate fits.
            for (int i = -9; i < 10; i++)
            {
                double dLower = this.m_dMin - ((i * dSpan) / 10.0);
                double dUpper = this.m_dMax - ((i * dSpan) / 10.0);
                int iScore = 0;
                if ((dMin <= dLower) || (dMax >= dUpper))
                {
                    continue;
                }
                if (dLower == 0.0)
                {
                    iBestShift = i;
                    break;
                }
                if (dLower < 0.0)
                {
                    dLower = -dLower;
                }
                // Counts how many tenths of the span lie between zero and the lower bound. Because
                // Round already yields a whole number, adding 0.5 before the cast changes nothing.
                int iTicks = (int) (Math.Round((10.0 * dLower) / dSpan) + 0.5);
                if ((iTicks % 10) == 0)
                {
                    iScore = 2;
                }
                if ((iTicks % 10) == 5)
                {
                    iScore = 1;
                }
                if (iScore > iBestScore)
                {
                    iBestScore = iScore;
                    iBestShift = i;
                }
            }
            this.m_dMin -= (iBestShift * dSpan) / 10.0;
            this.m_dMax -= (iBestShift * dSpan) / 10.0;
        }

        public double Max
        {
            get
            {
                return this.m_dMax;
            }
        }

        public double Min
        {
            get
            {
                return this.m_dMin;
            }
        }
    }
}

namespace SydaTia
{
    using System;
    using System.Drawing;
    using System.Drawing.Text;
    using System.Runtime.CompilerServices;

    public class Barcode
    {
        /// <summary>
        /// Draws text as a Code 39 barcode inside rectF, optionally with the characters printed
        /// under it and a header above it. It returns false, drawing nothing, when the bars would
        /// be wider than the rectangle. Example: "AB" becomes "*AB*", and at 300 dpi the module is
        /// 4 pixels, so the barcode is 4 × 16 × 4 = 256 pixels wide.
        /// </summary>
        public static bool PrintBarcode39(Graphics g, RectangleF rectF, string strText, string strHeader, bool bCenter, float fSize)
        {
            FieldList codes39 = GetCodes39();
            // Wraps the uppercased text in the asterisk start/stop character, which has its own
            // entry in the table.
            string text = "*" + strText.ToUpper() + "*";
            Font font = new Font("Arial", fSize, FontStyle.Regular, GraphicsUnit.Point);
            // One narrow element is one point (1/72 inch) in device pixels, truncated. Below 72
            // dpi this truncates to zero.
            int iModule = (int) (g.DpiX / 72f);
            int iOffsetX = 0;
            int iOffsetY = 0;
            int iX = (int) rectF.X;
            int iY = (int) rectF.Y;
            // Bars are a third of an inch tall, cut down to the rectangle height.
            int iBarHeight = (int) (g.DpiY / 3f);
            if (iBarHeight > rectF.Height)
            {
                iBarHeight = (int) rectF.Height;
            }
            // Sets aside 16 modules per character, including the start and stop characters.
            int iWidth = (text.Length * 0x10) * iModule;
            if (iWidth > rectF.Width)
            {
                return false;
            }
            if (bCenter)
            {
                iOffsetX = (((int) rectF.Width) - iWidth) / 2;
                iOffsetY = (((int) rectF.Height) - iBarHeight) / 2;
            }
            iX += iOffsetX;
            iY += iOffsetY;
            for (int i = 0; i < text.Length; i++)
            {
                // Characters missing from the table are drawn with the pattern stored under a
                // space.
                string strPattern = string.Empty;
                if (codes39.IsAvailable(text.Substring(i, 1)))
                {
                    strPattern = codes39.GetField(text.Substring(i, 1));
                }
                else
                {
                    strPattern = codes39.GetField(" ");
                }
                // Each 10-character pattern holds five bar/space pairs. An even index marks its
                // bar wide and an odd index marks the following space wide. "1" means three
                // modules; anything else means one.
                for (int j = 0; j < 5; j++)
                {
                    int iBarWidth = iModule;
                    if (strPattern.Substring(2 * j, 1).Equals("1"))
                    {
                        iBarWidth = 3 * iModule;
                    }
                    g.FillRectangle(Brushes.Black, iX, iY, iBarWidth, iBarHeight);
                    iX += iBarWidth;
                    if (strPattern.Substring((2 * j) + 1, 1).Equals("1"))
                    {
                        iX += 3 * iModule;
                    }
                    else
                    {
                        iX += iModule;
                    }
                }
            }
            StringFormat format = new StringFormat();
            format.Alignment = StringAlignment.Center;
            // Labels are drawn only if the rectangle is taller than the bars.
            int iTextHeight = (int) (rectF.Height - iBarHeight);
            if (iTextHeight > 0)
            {
                // Skips the first and last characters, the added asterisks, and centers each
                // remaining character in its own 16-module cell under the bars.
                for (int k = 1; k < (text.Length - 1); k++)
                {
                    RectangleF layoutRectangle = new RectangleF(rectF.X + ((16 * k) * iModule) + iOffsetX, (rectF.Y + iBarHeight) + iOffsetY, (float) (0x10 * iModule), (float) iBarHeight);
                    g.DrawString(text.Substring(k, 1), font, Brushes.Black, layoutRectangle, format);
                }
            }
            // The header needs both centering and non-empty text. It is a sixth of an inch tall
            // and sits just above the centered bars, so it can extend above rectF when the
            // vertical offset is small.
            if (bCenter && (strHeader.Length > 0))
            {
                int iHeaderHeight = (int) (g.DpiY / 6f);
                RectangleF rect = new RectangleF(rectF.X, (rectF.Y + iOffsetY) - iHeaderHeight, rectF.Width, (float) iHeaderHeight);
                g.DrawString(strHeader, font, Brushes.Black, rect, format);
            }
            return true;
        }

        /// <summary>
        /// Builds a new lookup from single characters to 10-character wide/narrow patterns on every
        /// call. PrintBarcode39 reads it by character.
        /// </summary>
        public static FieldList GetCodes39()
        {
            FieldList list = new FieldList();
            list.AddField("1", "1001000010");
            list.AddField("2", "0011000010");
            list.AddField("3", "1011000000");
            list.AddField("4", "0001100010");
            list.AddField("5", "1001100000");
            list.AddField("6", "0011100000");
            list.AddField("7", "0001001010");
            list.AddField("8", "1001001000");
            list.AddField("9", "0011001000");
            list.AddField("0", "0001101000");
            list.AddField("*", "0100101000");
            list.AddField("A", "1000010010");
            list.AddField("B", "0010010010");
            list.AddField("C", "1010010000");
            list.AddField("D", "0000110010");
            list.AddField("E", "1000110000");
            list.AddField("F", "0010110000");
            list.AddField("G", "0000011010");
            list.AddField("H", "1000011000");
            list.AddField("I", "0010011000");
            list.AddField("J", "0000111000");
            list.AddField("K", "1000000110");
            list.AddField("L", "0010000110");
            list.AddField("M", "1010000100");
            list.AddField("N", "0000100110");
            list.AddField("O", "1000100100");
            list.AddField("P", "0010100100");
            list.AddField("Q", "0000001110");
            list.AddField("R", "1000001100");
            list.AddField("S", "0010001100");
            list.AddField("T", "0000101100");
            list.AddField("U", "1100000010");
            list.AddField("V", "0110000010");
            list.AddField("W", "1110000000");
            list.AddField("X", "0100100010");
            list.AddField("Y", "1100100000");
            list.AddField("Z", "0110100000");
            list.AddField("-", "0100001010");
            list.AddField(".", "1100001000");
            list.AddField(" ", "0110001000");
            list.AddField("+", "0100010100");
            list.AddField("%", "0001010100");
            list.AddField("$", "0101010000");
            list.AddField("/", "0101000100");
            return list;
        }
    }
}

namespace SydaTia
{
    using System;
    using System.Data.Odbc;
    using System.Reflection;
    using System.Runtime.CompilerServices;

    public static class BasicTypeExtensions
    {
        /// <summary>
        /// Returns a new array iOffset slots longer with the elements moved right, e.g. [a, b] with
        /// offset 2 gives [default, default, a, b].
        /// </summary>
        public static T[] CopyFromOffsetToLarger<T>(this T[] arrayOld, int iOffset)
        {
            T[] localArray = new T[arrayOld.Length + iOffset];
            for (int i = 0; i < arrayOld.Length; i++)
            {
                localArray[i + iOffset] = arrayOld[i];
            }

            return localArray;
        }

        /// <summary>
        /// Returns a new array without the first iOffset elements, e.g. [a, b, c] with offset 1
        /// gives [b, c].
        /// </summary>
        public static T[] CopyFromOffsetToSmaller<T>(this T[] arrayOld, int iOffset)
        {
            T[] localArray = new T[arrayOld.Length - iOffset];
            for (int i = 0; i < localArray.Length; i++)
            {
                localArray[i] = arrayOld[iOffset + i];
            }

            return localArray;
        }

        /// <summary>
        /// True when any bit of the mask is set, so a mask with several bits does not require all
        /// of them.
        /// </summary>
        public static bool IsFlagSet(this uint uFlagCollection, uint byFlag)
        {
            return ((uFlagCollection & byFlag) != 0);
        }

        /// <summary>
        /// Maps a signed byte to its unsigned bit pattern in 0..255, e.g. -1 gives 0x80 + 0x80 - 1
        /// = 255 and -128 gives 128.
        /// </summary>
        public static uint TwosCompliment(this sbyte sByIn)
        {
            if (sByIn >= 0)
            {
                return (uint) sByIn;
            }

            return (uint) (0x80 + (0x80 + sByIn));
        }
    }
}

namespace SydaTia.Communication
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Exchanges length-prefixed messages over a named pipe through raw kernel32 calls, storing the
    /// handle as an int where -1 means not open.
    /// </summary>
    public class CAN350 : IDisposable, ITransactor
    {
        internal const uint FILE_FLAG_OVERLAPPED = 0x40000000;
        private const uint GENERIC_READ = 0x80000000;
        private const uint GENERIC_WRITE = 0x40000000;
        internal const uint MAXDWORD = uint.MaxValue;
        /// <summary>
        /// Set after the first Dispose so that later calls do not close the handle again.
        /// </summary>
        private bool disposed;
        private int m_hFile;
        private int m_iInitialTimeout;
        private int m_iReceiveTimeout;

        [DllImport("kernel32.dll", SetLastError=true, CharSet=CharSet.Auto)]
        internal static extern bool CloseHandle(int handle);
        [DllImport("kernel32.dll", SetLastError=true, CharSet=CharSet.Auto)]
        internal static extern int CreateFile(string filename, uint access, uint sharemode, uint security_attributes, uint creation, uint flags, uint template);
        [DllImport("kernel32.dll")]
        internal static extern bool GetCommState(int handle, ref DCB lpDCB);
        [DllImport("kernel32.dll", SetLastError=true)]
        internal static extern int GetLastError();
        [DllImport("kernel32.dll", SetLastError=true, CharSet=CharSet.Auto)]
        internal static extern void OutputDebugString(string strOut);
        [DllImport("kernel32.dll", SetLastError=true)]
        internal static extern bool ReadFile(int handle, [Out] byte[] lpBuffer, uint nNumberOfBytesToRead, out uint nNumberOfBytesRead, nint lpOverlapped);
        
        public CAN350()
        {
            this.m_hFile = -1;
            this.m_iInitialTimeout = 500;
            this.m_iReceiveTimeout = 50;
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        
        public int InitialTimeout
        {
            get
            {
                return this.m_iInitialTimeout;
            }
            set
            {
                this.m_iInitialTimeout = value;
            }
        }

        public int ReceiveTimeout
        {
            get
            {
                return this.m_iReceiveTimeout;
            }
            set
            {
                this.m_iReceiveTimeout = value;
            }
        }

        /// <summary>
        /// Safe to call repeatedly: the handle is closed only while it is non-negative, and it is
        /// always reset to -1.
        /// </summary>
        private void Close()
        {
            if (this.m_hFile >= 0)
            {
                CloseHandle(this.m_hFile);
            }
            this.m_hFile = -1;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                this.Close();
            }
            this.disposed = true;
        }

        /// <summary>
        /// Opens the pipe for reading and writing with no sharing. Creation mode 3 is the Win32
        /// OPEN_EXISTING value, so the pipe server must already exist. Zero flags request blocking,
        /// non-overlapped I/O. An invalid handle arrives as -1, which makes the check fail.
        /// </summary>
        public bool Open()
        {
            uint uFlags = 0;
            string filename = @"\\.\pipe\TESTOCAN350";
            this.m_hFile = CreateFile(filename, GENERIC_READ | GENERIC_WRITE, 0, 0, 3, uFlags, 0);
            return (this.m_hFile >= 0);
        }

        [DllImport("kernel32.dll")]
        internal static extern bool SetCommMask(int handle, uint dwEvtMask);
        [DllImport("kernel32.dll")]
        internal static extern bool SetCommState(int handle, [In] ref DCB lpDCB);
        [DllImport("kernel32.dll", SetLastError=true)]
        internal static extern bool SetCommTimeouts(int handle, [In] ref CommTimeouts timeouts);
        /// <summary>
        /// Writes the request, then blocks on reads. Returns null on a short header, a declared
        /// length under 4, or a failed or empty read; otherwise returns the whole message, header
        /// included.
        /// </summary>
        public byte[] Transact(byte[] bytesToSend)
        {
            uint uBytesWritten;
            uint uBytesToSend = (uint) bytesToSend.Length;
            WriteFile(this.m_hFile, bytesToSend, uBytesToSend, out uBytesWritten, IntPtr.Zero);
            uint nNumberOfBytesRead = 0;
            byte[] header = new byte[4];
            ReadFile(this.m_hFile, header, 4, out nNumberOfBytesRead, IntPtr.Zero);
            if (nNumberOfBytesRead != 4)
            {
                return null;
            }
            // Bytes 1 to 3 give the total message length, header included, low byte first; byte 0
            // plays no part. Example: a header of [x, 0x0A, 0, 0] declares 10 bytes, so 6 more are
            // read.
            uint uLength = header[1] + (0x100u * header[2]) + (0x10000u * header[3]);
            if (uLength == 4)
            {
                return header;
            }
            if (uLength < 4)
            {
                return null;
            }
            byte[] chunk = new byte[uLength - 4];
            byte[] response = new byte[uLength];
            for (int i = 0; i < 4; i++)
            {
                response[i] = header[i];
            }
            uint uRemaining = uLength - 4;
            int index = 4;
            // Pipe reads can return fewer bytes than asked for, so the loop keeps appending at
            // index until the declared length has arrived.
            while (uRemaining > 0)
            {
                if (!ReadFile(this.m_hFile, chunk, uRemaining, out nNumberOfBytesRead, IntPtr.Zero) || (nNumberOfBytesRead == 0))
                {
                    return null;
                }
                for (int j = 0; j < nNumberOfBytesRead; j++)
                {
                    response[j + index] = chunk[j];
                }
                index += (int) nNumberOfBytesRead;
                uRemaining -= nNumberOfBytesRead;
            }
            return response;
        }

        [DllImport("kernel32.dll", SetLastError=true)]
        internal static extern bool WaitCommEvent(int handle, nint lpEvtMask, nint lpOverlapped);
        [DllImport("kernel32.dll", SetLastError=true)]
        internal static extern bool WriteFile(int handle, byte[] lpBuffer, uint nNumberOfBytesToWrite, out uint lpNumberOfBytesWritten, nint lpOverlapped);

        /// <summary>
        /// Mirrors the Win32 COMMTIMEOUTS layout field for field, in milliseconds.
        /// </summary>
        internal struct CommTimeouts
        {
            public uint ReadIntervalTimeout;
            public uint ReadTotalTimeoutMultiplier;
            public uint ReadTotalTimeoutConstant;
            public uint WriteTotalTimeoutMultiplier;
            public uint WriteTotalTimeoutConstant;
        }

        /// <summary>
        /// Mirrors the Win32 DCB layout, with its bitfields packed into PackedValues.
        /// </summary>
        internal struct DCB
        {
            internal int DCBlength;
            internal int BaudRate;
            internal int PackedValues;
            internal short wReserved;
            internal short XonLim;
            internal short XoffLim;
            internal byte ByteSize;
            internal byte Parity;
            internal byte StopBits;
            internal byte XonChar;
            internal byte XoffChar;
            internal byte ErrorChar;
            internal byte EofChar;
            internal byte EvtChar;
            internal short wReserved1;
            /// <summary>
            /// Sets the 28-byte struct size and starts the flag word at 0x8001, then ORs each
            /// option into its Win32 DCB bit position. The dtr and rts values are masked to two
            /// bits each, so they cannot spill into neighbouring flags.
            /// </summary>
            internal void init(bool parity, bool outCTS, bool outDSR, int dtr, bool inDSR, bool txc, bool xOut, bool xIn, int rts)
            {
                this.DCBlength = 0x1c;
                this.PackedValues = 0x8001;
                if (parity)
                {
                    this.PackedValues |= 2;
                }
                if (outCTS)
                {
                    this.PackedValues |= 4;
                }
                if (outDSR)
                {
                    this.PackedValues |= 8;
                }
                this.PackedValues |= (dtr & 3) << 4;
                if (inDSR)
                {
                    this.PackedValues |= 0x40;
                }
                if (txc)
                {
                    this.PackedValues |= 0x80;
                }
                if (xOut)
                {
                    this.PackedValues |= 0x100;
                }
                if (xIn)
                {
                    this.PackedValues |= 0x200;
                }
                this.PackedValues |= (rts & 3) << 12;
            }
        }

        /// <summary>
        /// Mirrors the Win32 OVERLAPPED layout, with pointer-sized fields for the status words and
        /// event handle.
        /// </summary>
        internal struct OVERLAPPED
        {
            internal nuint Internal;
            internal nuint InternalHigh;
            internal uint Offset;
            internal uint OffsetHigh;
            internal nint hEvent;
        }
    }
}

namespace SydaTia.Communication
{
    using System;

    /// <summary>
    /// Holds a device's product ID and serial number as plain public fields.
    /// </summary>
    public class FTDIDevice
    {
        public int ProductID;
        public string SerialNumber;
    }
}
