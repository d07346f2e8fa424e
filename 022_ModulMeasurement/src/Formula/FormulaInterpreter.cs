/*
 * Evaluates an arithmetic formula by recursive descent over text and a position kept in fields, so
 * an instance parses one formula at a time. Evaluate resets both, ParseSum handles + and -,
 * ParseProduct handles * and /, and ParseFactor handles signs, parentheses, [column] and VARn
 * look-ups in Variables, and numbers. Every step moves the shared m_pos forward. Missing values
 * and syntax errors raise FormatException, which Evaluate turns into false.
 */
using System;
using System.Globalization;
using SydaTia;

namespace Obbera.Module.Measurement.Formula
{
    /// <summary>
    /// Evaluates a formula: numbers, [column] and VAR0-VAR9 (read from Variables), + - * /, unary minus and parentheses.
    /// </summary>
    public class FormulaInterpreter
    {
        private FieldList m_variables = new FieldList();
        private string m_text;
        private int m_pos;

        public FieldList Variables
        {
            get { return m_variables; }
            set { m_variables = value; }
        }

        /// <summary>A measured value as a number; a leading '*' (marked value) is ignored, an empty or '-' value is missing.</summary>
        public static double ToValue(string value)
        {
            // Example: "*12.5" becomes "12.5"; under a culture with a decimal comma the first
            // parse fails and the invariant parse gives 12.5. An empty or "-" value fails both
            // parses and throws.
            value = (value ?? string.Empty).Trim().TrimStart('*');
            double result;
            if (double.TryParse(value, NumberStyles.Float, CultureInfo.CurrentCulture, out result) ||
                double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
                return result;
            throw new FormatException("No value: '" + value + "'");
        }

        public bool Evaluate(string formula, ref float result)
        {
            m_text = formula;
            m_pos = 0;
            try
            {
                double value = ParseSum();
                SkipBlanks();
                // Trailing text such as "2 3" gives false, as does division by zero, which yields
                // NaN or infinity.
                if (m_pos < m_text.Length || double.IsNaN(value) || double.IsInfinity(value))
                    return false;
                result = (float)value;
                return true;
            }
            catch (FormatException)
            {
                // result keeps its previous value whenever false is returned.
                return false;
            }
        }

        private double ParseSum()
        {
            double value = ParseProduct();
            while (Next('+') || Next('-'))
                value = m_text[m_pos - 1] == '+' ? value + ParseProduct() : value - ParseProduct();
            return value;
        }

        private double ParseProduct()
        {
            double value = ParseFactor();
            while (Next('*') || Next('/'))
                value = m_text[m_pos - 1] == '*' ? value * ParseFactor() : value / ParseFactor();
            return value;
        }

        private double ParseFactor()
        {
            // Signs recurse, so "--3" gives 3; products bind tighter than sums, so "2+3*4" gives
            // 14.
            if (Next('-'))
                return -ParseFactor();
            if (Next('+'))
                return ParseFactor();
            if (Next('('))
            {
                double value = ParseSum();
                if (!Next(')'))
                    throw new FormatException("')' missing");
                return value;
            }
            if (Next('['))
            {
                int end = m_text.IndexOf(']', m_pos);
                if (end < 0)
                    throw new FormatException("']' missing");
                string column = m_text.Substring(m_pos, end - m_pos);
                m_pos = end + 1;
                return ToValue(m_variables.GetField(column));
            }
            // One digit after VAR, any case: "var3" reads the field VAR3, while "VAR12" reads VAR1
            // and leaves "2" as trailing text, so Evaluate fails.
            if (string.Compare(m_text, m_pos, "VAR", 0, 3, StringComparison.OrdinalIgnoreCase) == 0 &&
                m_pos + 3 < m_text.Length && char.IsDigit(m_text[m_pos + 3]))
            {
                string name = "VAR" + m_text[m_pos + 3];
                m_pos += 4;
                return ToValue(m_variables.GetField(name));
            }
            int start = m_pos;
            while (m_pos < m_text.Length && (char.IsDigit(m_text[m_pos]) || m_text[m_pos] == '.' || m_text[m_pos] == ','))
                m_pos++;
            if (start == m_pos)
                throw new FormatException("Value expected at " + start);
            // Digits, '.' and ',' are collected and commas become points, so "1,5" is 1.5; "1.2.3"
            // makes double.Parse throw a FormatException.
            return double.Parse(m_text.Substring(start, m_pos - start).Replace(',', '.'), CultureInfo.InvariantCulture);
        }

        private bool Next(char c)
        {
            // The Next calls made at the start of ParseFactor skip blanks, so the VAR and number
            // checks there also begin on a non-blank character.
            SkipBlanks();
            if (m_pos < m_text.Length && m_text[m_pos] == c)
            {
                m_pos++;
                return true;
            }
            return false;
        }

        private void SkipBlanks()
        {
            while (m_pos < m_text.Length && char.IsWhiteSpace(m_text[m_pos]))
                m_pos++;
        }
    }
}
