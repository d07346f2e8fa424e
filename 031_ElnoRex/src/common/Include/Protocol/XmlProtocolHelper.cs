/*
 * Plain mutable record describing one channel: a name and unit, each with a ZIV2013 variant, plus
 * formatting and identification fields.
 */
using System;

namespace ElnoRex
{
    internal class Channel
    {
        public string Name;
        public string NameZIV2013;
        public string Unit;
        public string UnitZIV2013;
        public int Exponent;
        public string Format;
        public string Precision;
        public UInt32 ViewIdentObbera330;
        public string Average;
        public string Tag;
    }
}
