// Stand-in for EMonAnalysis.exe, the vendor's energy-monitor analysis program (not in the tree). 022's TabPageBasisAnalysis starts it
// as `EMonAnalysis.exe 'in.xml' 'EMonResult.xml'` with the measurement exported by ElnoRex.ImportExportXML and reads every element
// of the result as a form field. The stand-in does no analysis: it writes the number of value rows, the mean of each channel and,
// where a channel's unit is a flow (…/h), its mean as MittlererVolumenStrom; everything else stays unset.
using System;
using System.Globalization;
using System.IO;
using System.Xml;

static class EMonAnalysis
{
    static int Main(string[] args)
    {
        if (args.Length < 2)
            return 1;
        // Windows passes the single quotes on, Mono's shell-like split takes them off
        string strIn = args[0].Trim('\''), strOut = args[1].Trim('\'');
        XmlDocument data = new XmlDocument { XmlResolver = null };
        data.Load(strIn);
        XmlDocument protocol = new XmlDocument { XmlResolver = null };
        protocol.LoadXml(data.SelectSingleNode("/MeasureData/Protocol").InnerText);
        XmlNode root = protocol.DocumentElement;
        int channels = int.Parse(root.SelectSingleNode("Channels").InnerText);
        double[] sum = new double[channels];
        int[] count = new int[channels];
        int rows = 0;
        foreach (XmlNode row in root.ChildNodes)
        {
            if (row.Name.Length < 2 || row.Name[0] != 'M' || !char.IsDigit(row.Name[1]))
                continue;
            rows++;
            for (int i = 0; i < channels; i++)
            {
                double value;
                XmlNode cell = row.SelectSingleNode("Ch" + (i + 1));
                if (cell != null && double.TryParse(cell.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                {
                    sum[i] += value;
                    count[i]++;
                }
            }
        }
        using (XmlTextWriter writer = new XmlTextWriter(strOut, System.Text.Encoding.UTF8))
        {
            writer.Formatting = Formatting.Indented;
            writer.WriteStartDocument();
            writer.WriteStartElement("EMonResult");
            writer.WriteElementString("AnzahlMesswerte", rows.ToString(CultureInfo.InvariantCulture));
            for (int i = 0; i < channels; i++)
            {
                if (count[i] == 0)
                    continue;
                string strMean = (sum[i] / count[i]).ToString("F2", CultureInfo.InvariantCulture);
                writer.WriteElementString("MittelwertKanal" + (i + 1), strMean);
                XmlNode unit = root.SelectSingleNode("ChannelInfo" + (i + 1) + "/Unit");
                if (unit != null && unit.InnerText.EndsWith("/h"))
                    writer.WriteElementString("MittlererVolumenStrom", strMean);
            }
            writer.WriteEndElement();
            writer.WriteEndDocument();
        }
        return 0;
    }
}
