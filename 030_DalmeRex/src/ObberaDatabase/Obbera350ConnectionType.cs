namespace DalmeRex
{
	// the ways an obbera 350 family instrument can be connected
	public enum Obbera350ConnectionType
	{
		/// <summary>
		/// Values run from 0 in declaration order, so a member added in between shifts every later
		/// value.
		/// </summary>
		USB,
		RS232,
		Bluetooth,
		IRDA,
		PCMCIA,
		CAN,
		CANUSB,
		CAN_CALT350,
		CAN_WIN3000,
		CAN_AK350,
		USBCANcaseXL,
		PCMCIACANcaseXL,
		USBVN1610,
		PCMCIAVN1610,
		CANVN1610,
		CAN2GVN1640,
		CANCaseXLSlow,
		CANCaseXLFast,
		CASEXL_350_USB,
		CASEXL_350_COM,
		CASEXL_350_LAN,
		CASEXL_350_BLUETOOTH,
		ConversionBox,
		File,
		Csv,
		Image,
		Fake350,
		FakeCAN,
		FakeCAN7,
		FakeSingleCAN,
		FakeSingleCAN7,
		/// <summary>
		/// From here on these are aliases, each equal to the member it names.
		/// </summary>
		USBAdapter = USB,		// the obbera USB adapter cable (FTDI) the 350 driver opens for USB
		BLUETOOTH = Bluetooth,
		ct_bluetooth = Bluetooth,
		IR = IRDA,
		CANCaseXL = USBCANcaseXL,
		Xl_can_case_wifi = CASEXL_350_LAN,
		Xl_can_case_bluetooth = CASEXL_350_BLUETOOTH
	}
}
