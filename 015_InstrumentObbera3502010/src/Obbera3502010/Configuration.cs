/*
 * Reads and writes instrument settings through DriverObbera350_2010, using the device id from the
 * shared Settings. Every driver result here goes through Helper2010.HandleError with the device.
 * Clock, password, language, NO2 addition and user views are read from or sent to the driver.
 * Country is read back through Settings but written to the driver. The smoke number object lives
 * only in this instance. Accu info, service date, operating hours and sub device type are fixed or
 * derived values, not driver reads.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace ElnoRex.Obbera350_2010
{
    /// <summary>The instrument's settings through the driver: clock, password, country, language, NO2 addition, user views.</summary>
    internal class Configuration
    {
        /// <summary>
        /// Only bCapacity is carried; AccuInfo always reports 100.
        /// </summary>
        internal struct TACCUINFO
        {
            public int bCapacity;
        }

        private readonly Settings m_settings;
        /// <summary>
        /// Kept only in memory; Reset replaces it with a new, default-constructed instance.
        /// </summary>
        private RusszOelWTT350 m_smokeNumberHTC;

        public Configuration(Settings settings)
        {
            m_settings = settings;
        }

        private void Check(int iResult, string strFunction)
        {
            Helper2010.HandleError(iResult, strFunction, m_settings.Device);
        }

        public DateTime DateTime
        {
            get
            {
                FILETIME tTime = new FILETIME();
                Check(DriverObbera350_2010.OBBERA350SPI_GetDateTime(m_settings.DeviceID, ref tTime), "GetDateTime");
                return Helper2010.DateTimeFromFileTime(tTime);
            }
            // Helper2010 converts the DateTime to a FILETIME before the driver call.
            set { Check(DriverObbera350_2010.OBBERA350SPI_SetDateTime(m_settings.DeviceID, Helper2010.FileTimeFromDateTime(value)), "SetDateTime"); }
        }

        public string Password
        {
            get
            {
                // One extra character of room for the terminator after a password of maximum
                // length.
                StringBuilder sbPassword = new StringBuilder(Constants350.MAX_PWD_LENGTH + 1);
                Check(DriverObbera350_2010.OBBERA350SPI_GetPassword(m_settings.DeviceID, sbPassword), "GetPassword");
                return sbPassword.ToString();
            }
            set { Check(DriverObbera350_2010.OBBERA350SPI_SetPassword(m_settings.DeviceID, value), "SetPassword"); }
        }

        public Country350_2010 Country
        {
            // The getter goes through m_settings.GetCurrentCountry, while the setter calls the
            // driver directly.
            get { return m_settings.GetCurrentCountry(); }
            set { Check(DriverObbera350_2010.OBBERA350SPI_SetCountry(m_settings.DeviceID, value.ID), "SetCountry"); }
        }

        public Language350_2010 Language
        {
            get
            {
                ushort wLanguage = 0;
                Check(DriverObbera350_2010.OBBERA350SPI_GetLanguage(m_settings.DeviceID, ref wLanguage), "GetLanguage");
                return new Language350_2010(m_settings.DeviceType, wLanguage);
            }
            set { Check(DriverObbera350_2010.OBBERA350SPI_SetLanguage(m_settings.DeviceID, value.ID), "SetLanguage"); }
        }

        public Country350_2010[] GetPossibleCountries()
        {
            List<Country350_2010> countries = new List<Country350_2010>();
            // One entry per E_COUNTRY value, passed on as its ushort number.
            foreach (E_COUNTRY country in Enum.GetValues(typeof(E_COUNTRY)))
                countries.Add(new Country350_2010(m_settings.DeviceType, (ushort)country));
            return countries.ToArray();
        }

        public Language350_2010[] GetPossibleLanguages(Country350_2010 country)
        {
            // The country argument is not used; the result is always languages 1 and 2.
            return new Language350_2010[] { new Language350_2010(m_settings.DeviceType, 1), new Language350_2010(m_settings.DeviceType, 2) };
        }

        public float NO2Addition
        {
            get
            {
                TMEASVALUE tValue;
                Check(DriverObbera350_2010.OBBERA350SPI_GetNO2Addition(m_settings.DeviceID, out tValue), "GetNO2Addition");
                // Returns the float view of the UFLOATINT value, without the unit or exponent.
                return tValue.Value.fValue;
            }
            set
            {
                Check(DriverObbera350_2010.OBBERA350SPI_SetNO2Addition(m_settings.DeviceID, DriverObbera350_2010.Value(value, 4, 1)), "SetNO2Addition");
            }
        }

        public RusszOelWTT350 SmokeNumberHTC
        {
            get { return m_smokeNumberHTC; }
            set { m_smokeNumberHTC = value; }
        }

        /// <summary>The views the instrument shows: one per current view value, named by its ident and unit.</summary>
        public UserView350[] UserView
        {
            get
            {
                List<UserView350> views = new List<UserView350>();
                // Builds one view for each current value from Settings, with ident and unit turned
                // into strings through IdToString.
                foreach (TVIEWVALUE tValue in m_settings.GetCurrentValues())
                {
                    UserView350 view = new UserView350();
                    view.dwIdent = tValue.tChannelInfo.dwIdent;
                    view.strViewIdent = IdToString.GetIdent(m_settings.DeviceType, tValue.tChannelInfo.dwIdent);
                    view.unit = (Einheit)tValue.tMeasValue.wUnit;
                    view.strUnit = IdToString.GetUnit(m_settings.DeviceType, tValue.tMeasValue.wUnit);
                    views.Add(view);
                }
                return views.ToArray();
            }
            set
            {
                // Allocates one unmanaged buffer for all views. Only ident and unit are filled in,
                // so the remaining fields of each TVIEWVALUE are sent as zero.
                int iSize = Marshal.SizeOf(typeof(TVIEWVALUE));
                IntPtr pViews = Marshal.AllocHGlobal(value.Length * iSize);
                for (int i = 0; i < value.Length; i++)
                {
                    TVIEWVALUE tView = new TVIEWVALUE();
                    tView.tChannelInfo.dwIdent = value[i].dwIdent;
                    tView.tMeasValue.wUnit = (ushort)value[i].unit;
                    // fDeleteOld is false because the freshly allocated memory holds no earlier
                    // structure to release.
                    Marshal.StructureToPtr(tView, new IntPtr(pViews.ToInt64() + i * iSize), false);
                }
                Helper2010.HandleError(DriverObbera350_2010.OBBERA350SPI_SetUserViews(m_settings.DeviceID, pViews, (ushort)value.Length), "SetUserViews", m_settings.Device, pViews);
                // The buffer is freed only after the driver call has used it.
                Marshal.FreeHGlobal(pViews);
            }
        }

        /// <summary>The channels of the box to choose for a display line (the driver's FILTER_MEAS values), whatever the display shows now.</summary>
        public IdentInfo350_2010[] GetIdentInfo()
        {
            ushort wNumber = 0;
            Check(DriverObbera350_2010.OBBERA350SPI_GetNumberOfCurrentViewValues(m_settings.DeviceID, E_FILTER.FILTER_MEAS, ref wNumber), "GetNumberOfCurrentViewValues");
            int iSize = Marshal.SizeOf(typeof(TVIEWVALUE));
            // Math.Max keeps the allocation at least one element long even when the count is 0.
            IntPtr pValues = Marshal.AllocHGlobal(Math.Max(1, (int)wNumber) * iSize);
            TVIEWVALUELIST viewInfo = new TVIEWVALUELIST();
            // wNumber is passed as the buffer capacity, and the count actually filled in comes
            // back in viewInfo.wNumValues.
            Helper2010.HandleError(DriverObbera350_2010.OBBERA350SPI_GetCurrentViewValues(m_settings.DeviceID, E_FILTER.FILTER_MEAS, ref viewInfo, pValues, wNumber), "GetCurrentViewValues", m_settings.Device, pValues);
            List<IdentInfo350_2010> infos = new List<IdentInfo350_2010>();
            for (int i = 0; i < viewInfo.wNumValues; i++)
            {
                TVIEWVALUE tValue = (TVIEWVALUE)Marshal.PtrToStructure(new IntPtr(pValues.ToInt64() + i * iSize), typeof(TVIEWVALUE));
                IdentInfo350_2010 info = new IdentInfo350_2010();
                info.dwIdent = tValue.tChannelInfo.dwIdent;
                info.strViewIdent = IdToString.GetIdent(m_settings.DeviceType, tValue.tChannelInfo.dwIdent);
                // Each ident is offered with just its current unit.
                info.units = new Einheit[] { (Einheit)tValue.tMeasValue.wUnit };
                infos.Add(info);
            }
            Marshal.FreeHGlobal(pValues);
            return infos.ToArray();
        }

        public uint[] GetRelatedIdents(uint iIdent)
        {
            // Reports only the ident itself as related.
            return new uint[] { iIdent };
        }

        public int SubDeviceType
        {
            // Always 0.
            get { return 0; }
        }

        public TACCUINFO AccuInfo
        {
            get { return new TACCUINFO { bCapacity = 100 }; }
        }

        public DateTime LastServiceDate
        {
            // Reports the firmware date from Settings.
            get { return m_settings.FirmwareDate; }
        }

        public float OperatingHours
        {
            // Always 0.
            get { return 0f; }
        }

        public void Reset()
        {
            m_smokeNumberHTC = new RusszOelWTT350();
        }
    }
}
