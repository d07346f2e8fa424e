/*
 * Builds one measurement row on a parent control: a disabled box showing an expected value, an
 * editable one-decimal box for the actual value, and a unit label after each box. Every edit of
 * the actual value recomputes its deviation from the expected value and colours the actual box
 * with ComplianceColor.ResultOk or ResultNotOk, and IsValueInRange later reads that colour back.
 * Callers set HasExpectedValueAvailable and Expected, then set TopLeft to lay out the row. They
 * may also call Align against another row so the actual-value columns line up.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ElnoRex;
using Obbera.UI.Controls;
using NValidate;
using Obbera.UI.Errors;
using NValidate.Framework;

namespace Obbera.Modul.Compliance
{
    internal class ExpectedAndActualValue
    {
        private TTextBox m_textExpectedValue;
        private TTextBox m_textActualValue;
        private TLabel m_labelUnitExpected;
        private TLabel m_labelUnitActual;
        /// <summary>
        /// When false, TopLeft hides the expected box and its label and moves the actual pair into
        /// their place, and HasValidValues no longer requires an expected value.
        /// </summary>
        private bool m_bExpectedVisible;
        /// <summary>
        /// Tolerance, read as a percentage of the expected value unless m_RelDevIsAbsolute is set,
        /// in which case it is in the value's own unit. A value of float.MinValue switches the
        /// check off.
        /// </summary>
        private FloatAttribute m_RelDevAttribute;
        private bool m_RelDevIsAbsolute;

        public ExpectedAndActualValue(string strName, Einheit unit, Control baseControl, FloatAttribute relDevAttribute, bool relDevIsAbsolute=false)
        {
            this.m_RelDevAttribute = relDevAttribute;
            this.m_RelDevIsAbsolute = relDevIsAbsolute;

            m_bExpectedVisible = true;

            // Both boxes share this width, so when TopLeft moves the actual box into the expected
            // box's spot, the actual label still lands 5 px to its right.
            int iTextBoxWidth = 40;

            m_textExpectedValue = new TTextBox();
            m_textExpectedValue.Width = iTextBoxWidth;
            m_textExpectedValue.Enabled = false;

            m_textActualValue = new TTextBox();
            m_textActualValue.Width = iTextBoxWidth;
            m_textActualValue.Masked = TTextBox.Mask.OneDecimalPlace;
            m_textActualValue.TextChanged += m_textActualValue_TextChanged;

            m_labelUnitExpected = new TLabel();            
            m_labelUnitExpected.Text = Unit.GetUnitName(unit);

            m_labelUnitActual = new TLabel();            
            m_labelUnitActual.Text = Unit.GetUnitName(unit);

            baseControl.Controls.Add(m_textExpectedValue);
            baseControl.Controls.Add(m_textActualValue);
            baseControl.Controls.Add(m_labelUnitExpected);
            baseControl.Controls.Add(m_labelUnitActual);
        }

        void m_textActualValue_TextChanged(object sender, EventArgs e)
        {
            if (false == sender is TTextBox)
            {
                throw new ArgumentException("m_textActualValue_TextChanged: sender is not a TTextBox!");
            }
            Color newTextColor;
            TTextBox tempTextBox = sender as TTextBox;
            // If either box is empty, the colour is reset instead of judged, and IsValueInRange
            // counts a reset colour as in range.
            if (string.IsNullOrEmpty(tempTextBox.Text) || string.IsNullOrEmpty(m_textExpectedValue.Text))
            {
                tempTextBox.ResetBackColor();
                return;
            }
            bool bResultInvalid = false;
            float fValue = float.MinValue;
            float fExpectedValue = float.MinValue;
            // If the expected text does not parse, TryParse leaves 0 in fExpectedValue.
            float.TryParse(m_textExpectedValue.Text, out fExpectedValue);
            if (!float.TryParse(tempTextBox.Text, out fValue))
            {
                // Actual text that does not parse is marked as out of range.
                bResultInvalid = true;
            }
            else
            {
                // compute deviation
                float fDeviation = Math.Abs(fExpectedValue - fValue);

                if (!m_RelDevIsAbsolute)
                {
                    fDeviation = (float)(100.0 * fDeviation / fExpectedValue);
                }

                // check toleranz
                if (fDeviation > m_RelDevAttribute.Value && m_RelDevAttribute.Value > float.MinValue)
                {
                    bResultInvalid = true;
                }                
            }
            if (bResultInvalid)
            {
                newTextColor = ComplianceColor.ResultNotOk;
            }
            else
            {
                newTextColor = ComplianceColor.ResultOk;
            }
            tempTextBox.BackColor = newTextColor;
        }

        public Point TopLeft
        {
            // Must be set after HasExpectedValueAvailable, since it reads m_bExpectedVisible. The
            // actual box sits 10 px right of the expected unit label, and each unit label sits 5
            // px right of its box and 2 px lower.
            set
            {
                int iLeft = value.X;
                int iTop = value.Y;

                m_textExpectedValue.Left = iLeft;
                m_textExpectedValue.Top = iTop;

                m_labelUnitExpected.Top = iTop + 2;
                m_labelUnitExpected.Left = m_textExpectedValue.Right + 5;

                if (m_bExpectedVisible)
                {
                    m_textActualValue.Top = iTop;
                    m_textActualValue.Left = m_labelUnitExpected.Right + 10;

                    m_labelUnitActual.Top = iTop + 2;
                    m_labelUnitActual.Left = m_textActualValue.Right + 5;
                }
                else
                {
                    // The expected pair has already been positioned above, so its locations can be
                    // handed over to the actual pair.
                    m_textExpectedValue.Visible = false;
                    m_labelUnitExpected.Visible = false;

                    m_textActualValue.Location = m_textExpectedValue.Location;
                    m_labelUnitActual.Location = m_labelUnitExpected.Location;
                }
            }
        }

        public Point BottomRight
        {
            get
            {
                return new Point(m_labelUnitActual.Right, m_textActualValue.Bottom);
            }
        }

        /// <summary>
        /// Only ever moves this row's actual box and label to the right, copying the other row's
        /// left positions. A row that is already further right is left unchanged.
        /// </summary>
        public void Align(ExpectedAndActualValue toCompare)
        {
            if (m_textActualValue.Left < toCompare.m_textActualValue.Left)
            {
                m_textActualValue.Left = toCompare.m_textActualValue.Left;
                m_labelUnitActual.Left = toCompare.m_labelUnitActual.Left;
            }
        }

        public Point TopSecondColumn
        {
            get
            {
                return new Point(m_textActualValue.Left, m_textActualValue.Top);
            }
        }

        public float Expected
        {
            get
            {
                float fExpected;
                // Empty or unparsable text yields NaN instead of 0, so a missing value is
                // distinguishable from zero.
                if (!float.TryParse(m_textExpectedValue.Text, out fExpected))
                {
                    fExpected = float.NaN;
                }
                return fExpected;
            }
            set
            {
                // Formatted in the current culture, which the getter's TryParse also uses.
                this.m_textExpectedValue.Text = value.ToString();
            } 
        }

        public float Actual
        {
            get
            {
                float fActual;
                if (!float.TryParse(m_textActualValue.Text, out fActual))
                {
                    fActual = float.NaN;
                }
                return fActual;
            }
        }

        public bool HasValidValues
        {
            get
            {
                bool bIsValid = true;
                if (this.m_bExpectedVisible)
                {
                    // Requires text in the actual box and, when the expected box is shown, in the
                    // expected box too; it does not check whether either text parses.
                    bIsValid = this.WasFilledOut && this.m_textExpectedValue.Text.Length > 0;
                }
                else
                {
                    bIsValid = this.WasFilledOut;
                }
                return bIsValid;
            }
        }

        public bool IsValueInRange
        {
            get
            {
                // Derived from the colour set in m_textActualValue_TextChanged, so it is true
                // before the first judged edit and again after the colour is reset for an empty
                // box.
                return this.m_textActualValue.BackColor != ComplianceColor.ResultNotOk;
            }
        }

        public bool WasFilledOut
        {
            get
            {
                return this.m_textActualValue.Text.Length > 0;
            }
        }

        public bool HasExpectedValueAvailable
        {
            set
            {
                m_bExpectedVisible = value;
            }
        }
    }
}
