/*
 * Adapts the generic online measurement module to a multi-box Obbera350_2010 device. ShowModul
 * stores the program type, rights and config that OpenDevice and Activate read later, so it has to
 * run first. OpenDevice builds either a fake or a real device, and the overrides then query it box
 * by box. Each per-box loop writes a box's CanID to the shared device before its calls; only
 * GetErrorState restores the earlier CanID, and the others leave it at the last box they touched.
 * Header data is gathered per box into value-to-CAN-ID dictionaries and merged into strings.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Resources;
using SydaTia;
using DalmeRex;
using ElnoRex;
using Obbera.Modul.Measurement;
using ElnoRex.Obbera350_2010;
using Obbera.UI.Errors;

namespace Obbera.Modul.Obbera350_2010
{
    public class OnlineMeasurementObbera350_2010 : Obbera.Modul.Measurement.OnlineMeasurement
    {
        private ResourceManager m_rm;
        private ProgramType m_programType;
        private UserRights m_userRights;
        private Config m_config = null;
        /// <summary>
        /// Created by OpenDevice; the options panel and every device-specific override below
        /// dereference it, so they depend on OpenDevice having run.
        /// </summary>
        private ElnoRex.Obbera350_2010.Obbera350_2010 m_device350_2010 = null;
        private OnlineOptionsPanel m_optionsPanel;
        /// <summary>
        /// Stays true once set, so the NOx status text appears at most once per module instance.
        /// </summary>
        private bool NOxMessageWasShown;

        #region constructor/destructor

        public OnlineMeasurementObbera350_2010()
            : base()
        {
            // The base name must match the embedded resource, or every Localize.GetText and
            // GetObject lookup below fails.
            m_rm = new ResourceManager("Obbera.Modul.Obbera350_2010.ModulObbera350_2010", this.GetType().Assembly);
            this.Device = 3502010;
        }

        #endregion

        public override bool ShowModul(ProgramType programType, UserRights userRights, Config config)
        {
            this.m_programType = programType;
            this.m_userRights = userRights;
            this.m_config = config;

            // The module is offered only if the user has at least one of the two rights, the
            // program is Professional and the config flag is set; failing either of the first two
            // checks hides it regardless of config.
            if ((userRights & (UserRights.CanAddPrintPostproc | UserRights.CanAddModifyMeas)) == 0)
                return false;
            if (programType != ProgramType.Professional)
                return false;

            return config.IsObbera350_2010;
        }

        #region plugin things

        public override string GetCategory()
        {
            return Localize.GetText(m_rm, "CategoryObbera350_2010");
        }

        public override String GetName()
        {
            return Localize.GetText(m_rm, "NameOnlineMeasurement");
        }
        #endregion

        #region modul things

        protected override Device OpenDevice()
        {
            // The fake device gets a default connection; the real one uses the configured
            // connection and logging flag.
            if (m_config.IsObbera350_2010_Fake)
                m_device350_2010 = new TestFakeObbera350_2010(default(DalmeRex.Obbera350Connection), true);
            else
                m_device350_2010 = new ElnoRex.Obbera350_2010.Obbera350_2010(m_config.Connection350_2010, m_config.LogCommunication);

            m_device350_2010.OnlineValuesFreshAir = m_config.IsObbera350Rinse;
            return m_device350_2010;
        }

        public override Int32 GetIndex()
        {
            return (Int32)ModulIndex.ModulOnlineMeasurement350_2010;
        }

        public override Bitmap GetBitmap()
        {
            Bitmap b = (Bitmap)this.m_rm.GetObject("OnlineMeasurementBitmap350");
            return b;
        }

        public override int Activate(Panel panel, DalmeRex.Database database)
        {
            // The log is written from a Config built from the passed database, not from m_config;
            // base activation then reuses the program type and rights stored by ShowModul.
            this.LogActivation3502010(new Config(database), Constants350.LOG_FILE_PATH);
            return base.Activate(panel, database, m_programType, m_userRights);
        }

        public override bool Deactivate()
        {
            return base.Deactivate();
        }

        protected override Panel GetOnlineOptionsPanel()
        {
            m_optionsPanel = new OnlineOptionsPanel(m_device350_2010);
            return m_optionsPanel;
        }

        protected override void CloseOptionsPanel()
        {
            // Closes before disposing; nulling the field afterwards makes a second call do
            // nothing.
            if (m_optionsPanel != null)
            {
                m_optionsPanel.ClosePanel();
                m_optionsPanel.Dispose();
            }

            m_optionsPanel = null;
        }

        protected override Boolean IsCheckForPreconditionsPassed()
        {
            // Computed once, so after the user agrees and the boxes are stopped this call still
            // returns false and the check has to be repeated.
            Boolean zeroingIsRunning = this.m_device350_2010.IsPerformingAnyMeasurements();

            if (zeroingIsRunning && Error.showQuestion(m_rm, 28125))
            {
                Cursor.Current = Cursors.WaitCursor;
                // Only boxes whose DeviceType casts to 356 are stopped; CanID must be set before
                // each stop so it reaches that box.
                foreach (Messbox box in this.m_device350_2010.Messboxes.Values)
                {
                    if ((Int32)box.DeviceType == 356)
                    {
                        m_device350_2010.CanID = box.CanID;
                        m_device350_2010.StopMeasurementOrProgram();
                    }
                }
                Cursor.Current = Cursors.Default;
            }

            if (!zeroingIsRunning)
                this.ShowNOxMessage();

            return !zeroingIsRunning;
        }

        private void ShowNOxMessage()
        {
            if (!this.NOxMessageWasShown)
            {
                this.NOxMessageWasShown = true;

                if (m_device350_2010.IsNO2AdditionUsefull() && m_device350_2010.IsNOxInUserView())
                {
                    StatusTextEventArgs stea = new StatusTextEventArgs();
                    // Every "#" in the localized text is replaced with the device's NO2Addition
                    // value.
                    stea.StatusText = Localize.GetText(m_rm, "Error.28137").Replace("#", m_device350_2010.NO2Addition.ToString());
                    this.OnStatusText(this, stea);
                }
            }
        }

        protected override void SetZeroingProgress()
        {
            // Reports a percentage against a fixed total of 100.
            this.OnProgress(this.m_device350_2010.PassedPercentageOfZeroing(), 100, true);
        }

        protected override void OnButtonConfigureInstrumentClicked(Object sender, EventArgs e)
        {
            this.OnLinkModul(ModulIndex.ModulDeviceConfig350_2010);
        }

        protected override Boolean IsStopPossible()
        {
            Boolean isStopPossible = true;

            // Stops at the first box of type 356 that is InMeasurement, so one busy box blocks
            // stopping; CanID stays on that box.
            foreach (Messbox box in this.m_device350_2010.Messboxes.Values)
            {
                if ((Int32)box.DeviceType == 356)
                {
                    m_device350_2010.CanID = box.CanID;

                    if (m_device350_2010.StatusBox == StatusBox.InMeasurement)
                    {
                        isStopPossible = false;
                        break;
                    }
                }
            }
            return isStopPossible;
        }

        protected override ErrorState[] GetErrorState()
        {
            // Saved so the device's CanID can be restored after the loop retargets it for every
            // box.
            Int32 canID = this.m_device350_2010.CanID;
            List<ErrorState> retVal = new List<ErrorState>(0);

            foreach (Messbox messbox in this.m_device350_2010.Messboxes.Values)
            {
                // Boxes of type 805 are skipped; errors of all other boxes are concatenated in
                // dictionary enumeration order.
                if ((Int32)messbox.DeviceType != 805)
                {
                    this.m_device350_2010.CanID = messbox.CanID;
                    ErrorState[] errForActiveBoxes = this.m_device350_2010.GetErrorState();
                    foreach (ErrorState es in errForActiveBoxes)
                    {
                        retVal.Add(es);
                    }
                }
            }

            this.m_device350_2010.CanID = canID;

            return retVal.ToArray();
        }

        protected override Boolean DoesDeviceSupportOnlineLoggerPrograms()
        {
            Boolean isOk = true;

            // The error is shown once, for the first type-356 box lacking a fresh air valve, and
            // the loop ends there.
            foreach (Messbox box in this.m_device350_2010.Messboxes.Values)
            {
                if ((Int32)box.DeviceType == 356)
                {
                    m_device350_2010.CanID = box.CanID;

                    if (!m_device350_2010.HasFreshAirValve)
                    {
                        isOk = false;
                        Error.showError(m_rm, 28151);
                        break;
                    }
                }
            }

            return isOk;
        }

        protected override void AddDeviceSpecificHeaderData(ref Dictionary<String,String> protHeaders)
        {
            try
            {
                // Each dictionary maps a value to the comma-joined CAN IDs of the boxes that have
                // it, so Count is the number of distinct values.
                Dictionary<string, string> fuelNumbers = new Dictionary<string, string>();
                Dictionary<string, string> ncoValues = new Dictionary<string, string>();
                Dictionary<string, string> o2RefValues = new Dictionary<string, string>();


                foreach (Messbox box in this.m_device350_2010.Messboxes.Values)
                {
                    if ((Int32)box.DeviceType == 356)
                    {
                        m_device350_2010.CanID = box.CanID;
                        FuelData350_2010 currFuel = m_device350_2010.GetCurrentFuelInfo();

                        AddParametersOfBox(ref  fuelNumbers, box.CanID, currFuel.Name);
                        // "F1" with invariant formatting gives one decimal and a dot separator,
                        // e.g. 12.36 becomes "12.4", so equal values group under one key.
                        AddParametersOfBox(ref ncoValues, box.CanID, currFuel.CO2Max.ToString("F1", System.Globalization.NumberFormatInfo.InvariantInfo));
                        AddParametersOfBox(ref o2RefValues, box.CanID, currFuel.O2Bezug.ToString("F1", System.Globalization.NumberFormatInfo.InvariantInfo));
                    }
                }


                // The fuel line is written whenever any type-356 box exists, listing every
                // distinct fuel when boxes differ.
                if (fuelNumbers.Count > 0)
                    protHeaders.Add("Fuel", this.GetCombinedParameterValues(fuelNumbers, false));

                // CO2max and O2Ref are written only if all boxes agree on one value; with several
                // values the header key is left out.
                if (ncoValues.Count == 1)
                    protHeaders.Add("CO2max", this.GetCombinedParameterValues(ncoValues, true));

                if (o2RefValues.Count == 1)
                    protHeaders.Add("O2Ref", this.GetCombinedParameterValues(o2RefValues, true));
            }
            catch (DeviceException)
            {
                // mute
            }
        }

        /// <summary>
        /// Returns all different parameter Values, assigned to the first active CAN-ID, that have this value
        /// All different values will be seperated by a comma: e.g.: 1 <- 1, 2 <- 2, 3
        /// Only the first parameter value per CAN-ID will be used
        /// </summary>
        /// <param name="uniqueValuesPerBoxes">Each key contains a unique parameter value, assigned to the first active CAN-ID, that has this value</param>
        private string GetCombinedParameterValues(Dictionary<String, String> uniqueValuesPerBoxes, Boolean isParsedToFloat)
        {
            // With more than one key and isParsedToFloat true, neither branch runs and the empty
            // string is returned.
            string result = string.Empty;

            // Only add the value once
            if (uniqueValuesPerBoxes.Count == 1)
            {
                foreach (string strKey in uniqueValuesPerBoxes.Keys)
                {
                    result = strKey;
                }
            }
            else if (!isParsedToFloat)
            {
                // Add only the different values
                foreach (string strKey in uniqueValuesPerBoxes.Keys)
                {
                    // E.g. {"Oil": "1, 3", "Gas": "2"} yields "Oil (1, 3), Gas (2), " before
                    // trimming, in the dictionary's key order.
                    result = result + strKey + " (" + uniqueValuesPerBoxes[strKey] + "), ";
                }

                // Drops the trailing ", "; the only caller that passes false guarantees at least
                // one key.
                result = result.Substring(0, result.Length - 2);
            }

            return result;
        }

        /// <summary>
        /// writes all unique values to the dictionary and writes all combinations of
        /// CanID and uniqueValue to the dictionary uniqueValuesPerBoxes.
        /// If the uniqueValue already exists, nothing more is to do
        /// </summary>
        private void AddParametersOfBox(ref Dictionary<String, String> uniqueValuesPerBoxes, int iCanId, string strValueOfThisBox)
        {
            // E.g. boxes 1 and 3 with "Oil" and box 2 with "Gas" give {"Oil": "1, 3", "Gas": "2"};
            // an ID is appended each time its value repeats.
            if (uniqueValuesPerBoxes.ContainsKey(strValueOfThisBox))
                uniqueValuesPerBoxes[strValueOfThisBox] = uniqueValuesPerBoxes[strValueOfThisBox] + ", " + iCanId;
            else
                uniqueValuesPerBoxes.Add(strValueOfThisBox, iCanId.ToString());
        }


        #endregion 
    }
}
