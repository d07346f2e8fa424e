/*
 * Extends the base header data with typed adders that turn raw device values into header text
 * under a tag name. Association IDs are looked up by the stored device type, and dates and
 * measured values are formatted. Each adder returns false instead of adding when the value is
 * default, empty or fails to convert.
 */
using System;
using System.Collections.Generic;
using SydaTia;

namespace ElnoRex.Obbera350_2010
{
    internal class XmlProtocolHeaderData350_2010 : XmlProtocolHeaderData
    {
        public XmlProtocolHeaderData350_2010(ref Dictionary<string, string> headerExtras, DeviceType devType)
            : base(ref headerExtras)
        {
            // Kept so that every ID lookup below uses the text of this device type.
            m_deviceType = devType;
            base.InitList(headerExtras);
        }

        public bool TryAddingAssociateText(string strTagName, SByte sbyID)
        {
            string strAssociateText = IdToString.GetAssociate(m_deviceType, sbyID);

            // Text containing the default marker is not added, and false tells the caller the tag
            // was skipped.
            if (strAssociateText.Contains(IdToString.ASSOCIATE_DEFAULT_TEXT))
                return false;

            return base.TryAddingText(strTagName, strAssociateText);
        }

        public bool TryAddingAssociatePrintText(string strTagName, SByte sbyID)
        {
            string strAssociateText = IdToString.GetAssociatePrint(m_deviceType, sbyID);

            if (strAssociateText.Contains(IdToString.ASSOCIATE_DEFAULT_TEXT))
                return false;

            return base.TryAddingText(strTagName, strAssociateText);
        }

        public bool TryAddingTDate(string strTagName, TDATE tDATE)
        {
            try
            {
                // Any exception from the date conversion or formatting is caught below and
                // reported as false.
                return base.TryAddingText(strTagName, DateConverter.ToDateString(Helper2010.DateTimeFromTDate(tDATE)));
            }
            catch
            {
                return false;
            }
        }

        public bool TryAddingTMeasValue(string strTagName, TMEASVALUE tmeas)
        {
            if (Helper2010.IsEmptyMeasValue(tmeas))
                return false;

            return
                base.TryAddingFloat(strTagName, tmeas.Value.fValue, "F" + Math.Abs(tmeas.byExp));
        }

        internal bool TryAddingAssociateTextsBoth(
            string strTagName,
            string strSeparatorWithBlanks,
            sbyte sbyID)
        {
            string strAssociateText = IdToString.GetAssociate(m_deviceType, sbyID);
            string strAssAsc = IdToString.GetAssociatePrint(m_deviceType, sbyID);
            string strAssocciateBoth = strAssociateText + strSeparatorWithBlanks + strAssAsc;
            // When both lookups give a dash, for example "- / -" with separator " / ", a single
            // dash is stored instead.
            if (strAssocciateBoth == "-" + strSeparatorWithBlanks + "-")
                strAssocciateBoth = "-";

            // The base add is attempted only when the combined text holds no default marker.
            return !strAssocciateBoth.Contains(IdToString.ASSOCIATE_DEFAULT_TEXT) && base.TryAddingText(strTagName, strAssocciateBoth);
        }
    }
}
