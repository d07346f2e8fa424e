#!/bin/sh
# Stand-in for the Windows printer: CUPS with the cups-pdf queue "PDF" as the default printer, so that Mono's
# System.Drawing.Printing finds it; a print job ends as a PDF file in ~/PDF. Needs the Debian packages cups and
# printer-driver-cups-pdf; run as root.
lpstat -r | grep -q "is running" || { mkdir -p /run/cups; /usr/sbin/cupsd; }
# Default resolution 72 dpi: libgdiplus scales lines to its PostScript page but places text in page units read as
# points, so the program's pixel-unit printing (x DpiX/254) puts text where its lines are only when a pixel is a point.
sed -e 's/^\*DefaultResolution: .*/*DefaultResolution: 72dpi/' -e '/^\*Resolution 150dpi/i *Resolution 72dpi/72 DPI: "<</HWResolution[72 72]>>setpagedevice"' \
    /usr/share/ppd/cups-pdf/CUPS-PDF_opt.ppd > /tmp/PDF-72dpi.ppd
lpadmin -p PDF -E -v cups-pdf:/ -P /tmp/PDF-72dpi.ppd 2>/dev/null
lpadmin -d PDF
