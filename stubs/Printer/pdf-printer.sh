#!/bin/sh
# Stand-in for the Windows printer: CUPS with the cups-pdf queue "PDF" as the default printer, so that Mono's
# System.Drawing.Printing finds it; a print job ends as a PDF file in ~/PDF. Needs the Debian packages cups and
# printer-driver-cups-pdf; run as root.
lpstat -r | grep -q "is running" || { mkdir -p /run/cups; /usr/sbin/cupsd; }
lpstat -p PDF >/dev/null 2>&1 || lpadmin -p PDF -E -v cups-pdf:/ -m lsb/usr/cups-pdf/CUPS-PDF_opt.ppd 2>/dev/null
lpadmin -d PDF
