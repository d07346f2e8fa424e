/*
 * Unpacks a 32-bit flag word into an array of 32 booleans once, when the object is built, and
 * exposes each bit through a read-only property, so callers can test flags by name instead of by
 * mask. The array index equals the bit position, counted from the least significant bit. Nothing
 * changes the array after the constructor, so an instance is a fixed snapshot of the word it was
 * built from, and a new word needs a new instance.
 */
using System;
using ElnoRex.Obbera350_2010;

namespace ElnoRex.Obbera350_2010
{
    internal class DirtyBits
    {
        /// <summary>
        /// Holds one entry per bit of the constructor's word, and index i is true when bit i was 1.
        /// It is always 32 long after construction, so every fixed index below is in range.
        /// </summary>
        private bool[] mDirtyBits;

        public DirtyBits(uint uDirty)
        {
            mDirtyBits = new bool[32];
            uint uTest = uDirty;
            // Reads the bits lowest first: the remainder mod 2 is the current low bit, and
            // dividing by 2 shifts the next bit down. For uDirty = 5 (binary 101), the passes give
            // true, false, true and then false for the remaining 29, so Errors and MeasProgStatus
            // report true.
            for (int i = 0; i < 32; i++)
            {
                bool bDirtyBitValue;
                if ((uTest % 2) == 0)
                    bDirtyBitValue = false;
                else
                    bDirtyBitValue = true;
                mDirtyBits[i] = bDirtyBitValue;
                // Writes one console line per bit, so every instance built prints 32 lines.
                Console.WriteLine("Bit #" + i + " is set to" + bDirtyBitValue);
                // After 32 divisions every bit of the uint has been consumed, and uTest ends at
                // zero.
                uTest = uTest / 2;
            }
        }

        /// <summary>
        /// Bit 0, the lowest bit of the word, is true for any odd input.
        /// </summary>
        public bool Errors
        {
            get
            {
                return mDirtyBits[0];
            }
        }

        public bool Warnings
        {
            get
            {
                return mDirtyBits[1];
            }
        }

        public bool MeasProgStatus
        {
            get
            {
                return mDirtyBits[2];
            }
        }

        public bool PumpInfo
        {
            get
            {
                return mDirtyBits[3];
            }
        }

        public bool FlueGasStatus
        {
            get
            {
                return mDirtyBits[4];
            }
        }

        public bool AccuInfo
        {
            get
            {
                return mDirtyBits[5];
            }
        }

        public bool VT
        {
            get
            {
                return mDirtyBits[6];
            }
        }

        public bool PumpFlow
        {
            get
            {
                return mDirtyBits[7];
            }
        }

        public bool GasSensors
        {
            get
            {
                return mDirtyBits[8];
            }
        }

        public bool ViewValues
        {
            get
            {
                return mDirtyBits[9];
            }
        }

        public bool ZeroingDone
        {
            get
            {
                return mDirtyBits[10];
            }
        }

        public bool SelectedFuel
        {
            get
            {
                return mDirtyBits[11];
            }
        }

        public bool SelectedApp
        {
            get
            {
                return mDirtyBits[12];
            }
        }

        public bool SensorRecal
        {
            get
            {
                return mDirtyBits[13];
            }
        }

        public bool BluetoothOnOffFlag
        {
            get
            {
                return mDirtyBits[14];
            }
        }

        public bool ViewList
        {
            get
            {
                return mDirtyBits[15];
            }
        }

        /// <summary>
        /// Bits 16 to 31 are read the same way, and any bit set above 15 in the word shows up only
        /// through these properties.
        /// </summary>
        public bool ZZZfrei16
        {
            get
            {
                return mDirtyBits[16];
            }
        }

        public bool ZZZfrei17
        {
            get
            {
                return mDirtyBits[17];
            }
        }

        public bool ZZZfrei18
        {
            get
            {
                return mDirtyBits[18];
            }
        }

        public bool ZZZfrei19
        {
            get
            {
                return mDirtyBits[19];
            }
        }

        public bool ZZZfrei20
        {
            get
            {
                return mDirtyBits[20];
            }
        }

        public bool ZZZfrei21
        {
            get
            {
                return mDirtyBits[21];
            }
        }

        public bool ZZZfrei22
        {
            get
            {
                return mDirtyBits[22];
            }
        }

        public bool ZZZfrei23
        {
            get
            {
                return mDirtyBits[23];
            }
        }

        public bool ZZZfrei24
        {
            get
            {
                return mDirtyBits[24];
            }
        }

        public bool ZZZfrei25
        {
            get
            {
                return mDirtyBits[25];
            }
        }

        public bool ZZZfrei26
        {
            get
            {
                return mDirtyBits[26];
            }
        }

        public bool ZZZfrei27
        {
            get
            {
                return mDirtyBits[27];
            }
        }

        public bool ZZZfrei28
        {
            get
            {
                return mDirtyBits[28];
            }
        }

        public bool ZZZfrei29
        {
            get
            {
                return mDirtyBits[29];
            }
        }

        public bool ZZZfrei30
        {
            get
            {
                return mDirtyBits[30];
            }
        }

        /// <summary>
        /// Bit 31, the highest bit, is true only when the input is at least 2147483648.
        /// </summary>
        public bool ZZZfrei31
        {
            get
            {
                return mDirtyBits[31];
            }
        }
    }
}
