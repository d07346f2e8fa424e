using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using Infragistics.Documents.Reports.Graphics;
using Infragistics.Documents.Reports.Report;
using Infragistics.Documents.Reports.Report.Section;

namespace BrateVan
{
	/// <summary> provides functions to save an image into a pdf file</summary> 
	public class PDFImageWriter
	{

		static public void SaveBitmapAsPDF(Bitmap source, string fileName)
		{
			// The bitmap is passed to the report through a GIF file with a fixed name in the temp
			// folder.
			string tempFile = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "Valdalor.gif");
			source.Save(tempFile, ImageFormat.Gif);
			
			// Create Infragistics report at page size A4
			Infragistics.Documents.Reports.Report.Report report = new Infragistics.Documents.Reports.Report.Report();
			ISection section = report.AddSection();
			section.PageSize = PageSizes.A4;
			section.PageMargins.All = 0;

			// Add the section page
			ISectionPage page = section.AddPage();

			// Add image
			IImage image = page.AddImage(new Infragistics.Documents.Reports.Graphics.Image(tempFile), 10f, 10f);
			// The image is the A4 width minus 50, matching its 25 margin on each side; KeepRatio
			// scales the height to match.
			image.Width = new FixedWidth(Infragistics.Documents.Reports.Report.PageSizes.A4.Width - 50);
			image.Margins.All = 25;
			image.KeepRatio = true;

			// Save PDF
			report.Publish(fileName, FileFormat.PDF);
			File.Delete(tempFile);
		}
	}

}
