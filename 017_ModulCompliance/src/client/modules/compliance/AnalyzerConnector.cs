/*
 * Wraps a gas analyzer: either a real device reached through the driver object, or a time-based
 * simulation when constructed with useSimulator. The latest O2, CO, NO, NO2, cell temperature and
 * flow readings are exposed as properties. Callers connect with TryConnect, call Start to begin
 * online mode, then poll UpdateActualValues. That method first resets every reading to NaN, then
 * fills in what the source delivers and sets the matching availability flags. SetPhase switches
 * the fresh-air valve for measuring or rinsing, Stop ends online mode, and failed communication
 * raises the Connected event.
 */
using System;
using DalmeRex;
using ElnoRex;
using ElnoRex.Obbera350_2010;

namespace Obbera.Modul.Compliance
{
	using Obbera350_2010 = ElnoRex.Obbera350_2010.Obbera350_2010;
    class AnalyzerConnector
    {
        /// <summary>
        /// Raised after the connect attempts in TryConnect, and also when AliveCheck finds the
        /// communication closed or UpdateActualValues fails, so handlers cannot assume a connection
        /// succeeded.
        /// </summary>
        public event EventHandler Connected;

        /// <summary>
        /// Time of the last Start, from which the simulator derives its curves. It stays
        /// DateTime.MinValue until Start, which makes the elapsed time huge and puts the simulator
        /// in its settled late phase.
        /// </summary>
        private DateTime _dateTimeStart;
        /// <summary>
        /// Time of the last successful connect or alive check; AliveCheck contacts the device only
        /// once this is more than 20 seconds old.
        /// </summary>
        private DateTime _dateTimeLastIsAlive;
        /// <summary>
        /// Source of the noise added to simulated readings, seeded from the current clock's seconds
        /// and minutes.
        /// </summary>
        Random _random;

        /// <summary>
        /// Null in simulator mode; the device calls are guarded by this null check, which is how
        /// the code tells the two modes apart.
        /// </summary>
        private Obbera350_2010 _obbera350;
        /// <summary>
        /// Filled by Start; entry i names which reading the i-th string returned by
        /// ReadOnlineValues holds.
        /// </summary>
        private int[] _ids;

        /// <summary>
        /// Once true, the device is not asked about online readiness again until Start clears this.
        /// </summary>
        private bool _isOnlineReady;
        /// <summary>
        /// Completed readings since Start; cell temperature and flow count as available for the
        /// first 10 of them even without data.
        /// </summary>
        private int _readingCount;
        private string _errorState;
                      
        public float O2 { get; private set; }
        public float CO { get; private set; }
        public float NO { get; private set; }
        public float NO2 { get; private set; }
        public float CellTemp { get; private set; }
        public float Flow { get; private set; }
        
        /// <summary>
        /// Marks flow and cell temperature available before any data exist. For a real device it
        /// only builds the connection settings and the driver; connecting is left to TryConnect.
        /// </summary>
        public AnalyzerConnector(bool useSimulator)
        {
            _ids = null;
            _isOnlineReady = false;
            _readingCount = 0;
            _errorState = String.Empty;

            _dateTimeLastIsAlive = System.DateTime.Now;
            IsFlowAvailable = true;
            IsCellTempAvailable = true;
            IsSimulated = useSimulator;
            InvalidateValues();
            
            _random = new Random( DateTime.Now.Second + DateTime.Now.Minute );
            _dateTimeStart = System.DateTime.MinValue;
            
            if (IsSimulated)
            {
                _obbera350 = null;
            }
            else
            {
                Obbera350Connection connection = new Obbera350Connection();
                connection.Address = 1;
                connection.Type =  Obbera350ConnectionType.ConversionBox;
                connection.Port = 1;
                _obbera350 = new Obbera350_2010(connection, true);
                _obbera350.OnlineValuesFreshAir = true;
            }
        }
        
        /// <summary>
        /// Calls IsAlive on every read, so each access costs a device round trip; any exception
        /// counts as not connected, and simulator mode always reports true.
        /// </summary>
        public bool IsConnected
        {
            get 
            {
                if ( _obbera350 != null )
                {
                    try
                    {
                        _obbera350.IsAlive();
                        return true;
                    }
                    catch
                    {
                        return false;
                    }
                }
                else
                {
                    return true;
                }

                
            }
        }

        public bool IsSimulated
        {
            get;
            private set;
        }

        /// <summary>
        /// A device that is already connected only gets an AliveCheck, and Connected is not raised.
        /// Otherwise up to three connect attempts are made, and Connected is raised afterwards
        /// whether or not one succeeded. In simulator mode Connected is raised straight away.
        /// </summary>
        public void TryConnect()
        {
            if (!IsSimulated)
            {
                if ( _obbera350.Connected )
                {
                    AliveCheck();
                    return;
                }
                else
                {
                    TryConnectThreeTimes();
                }
            }
            
            if ( Connected != null )
            {
                Connected(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Breaks on the first successful Connect; each failure is followed by a one-second sleep,
        /// and after three failures the method returns silently.
        /// </summary>
        private void TryConnectThreeTimes()
        {
            for (int i = 0; i < 3; i++)
            {
                try
                {
                    _obbera350.Connect();
                    _dateTimeLastIsAlive = System.DateTime.Now;
                }
                catch
                {
                    System.Threading.Thread.Sleep(1000);
                    continue;
                }
                break;
            }
        }

        /// <summary>
        /// Does nothing until more than 20 seconds have passed since the last success, and in
        /// simulator mode only refreshes the timestamp. A DeviceException leaves the timestamp
        /// unchanged, so the next call tries again. It raises Connected only for
        /// CommunicationNotOpen; other device errors are swallowed, and non-device exceptions
        /// propagate.
        /// </summary>
        public void AliveCheck()
        {
            if (_dateTimeLastIsAlive.AddSeconds(20) < System.DateTime.Now)
            {
                try
                {
                    if ( _obbera350 != null )
                    {
                        _obbera350.IsAlive();
                    }
                    _dateTimeLastIsAlive = System.DateTime.Now;
                }
                catch (DeviceException dex)
                {
                    if (dex.DeviceError == DeviceError.CommunicationNotOpen)
                    {
                        if ( ( Connected != null ) )
                        {
                            Connected(this, EventArgs.Empty);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first space-separated token of the trimmed serial number, e.g. " 123 AB "
        /// gives "123"; the simulator returns a fixed value.
        /// </summary>
        public string SerialNumber
        {
            get
            {
                if ( _obbera350 != null )
                {
                    string serNo = _obbera350.SerialNumber.Trim();
                    if ( serNo.Contains(" ") )
                    {
                        string[] splittedSerNo = serNo.Split(' ');
                        return splittedSerNo[0];
                    }
                    else
                    {
                        return serNo;
                    }
                }
                else
                {
                    return "47118081";
                }
            }
        }

        /// <summary>
        /// Returns one fixed name for the real device and another for the simulator.
        /// </summary>
        public string DeviceName
        {
            get
            {
                if ( _obbera350 != null )
                {
                    return "obbera 350";
                }
                else
                {
                    return "obbera 399";
                }
            }
        }

        public void Disconnect()
        {
            if ( _obbera350 != null )
            {
                _obbera350.Disconnect();
            }
        }
 
        /// <summary>
        /// Records the start time and resets the reading count in both modes. On a device it throws
        /// if a measurement is already running, then starts online mode and reads the id list that
        /// orders later values. It also clears the ready flag so UpdateActualValues waits for
        /// IsOnlineReady again.
        /// </summary>
        public void Start()
        {
            _dateTimeStart = DateTime.Now;

            if (_obbera350 != null)
            {
                if (_obbera350.IsPerformingAnyMeasurements())
                {
                    throw new Exception("Starting obbera 350 online measurement is not posssible (IsPerformingAnyMeasurements)");
                }
                _obbera350.StartOnline();
                _ids = _obbera350.ReadOnlineNormIDs();
                _obbera350.GetSensorNegativeValues = true;
                _isOnlineReady = false;
            }

            _readingCount = 0;
        }

        /// <summary>
        /// Exceptions from stopping online mode are swallowed, so Stop may be called when the
        /// device is gone or online mode never started.
        /// </summary>
        public void Stop()
        {
            if (_obbera350 != null)
            {
                try
                {
                    _obbera350.StopOnline();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Measuring routes the fresh-air valve to the gas, Rinsing away from it; other phases, and
        /// simulator mode, leave the valve untouched.
        /// </summary>
        public void SetPhase(MeasurePhase phase)
        {
            if (_obbera350 != null)
            {
                switch (phase)
                {
                    case MeasurePhase.Measuring:
                        _obbera350.IsFreshAirValveSwitchedToGas = true;
                        break;

                    case MeasurePhase.Rinsing:
                        _obbera350.IsFreshAirValveSwitchedToGas = false;
                        break;

                    default:
                        return;
                } 
            }
        }

        /// <returns>true, when no error occurred</returns>
        public bool UpdateActualValues()
        {
            // Any value the source does not deliver in this call stays NaN instead of keeping an
            // old number.
            InvalidateValues();

            if (_obbera350 == null)
            {
                // Before 7 minutes O2 falls from 21 toward 5 while the gases rise from 0, e.g. at
                // 0 minutes O2 = 5 + 16 = 21 and CO = 0 before noise. After 7 minutes the curves
                // reverse: O2 climbs toward 20.9 and the gases decay, so at exactly 7 minutes O2 =
                // 20.9 - 15.9 = 5.0. Random.Next(-100, 100) yields -100 to 99, so CO noise stays
                // within about ±1.
                TimeSpan ts = DateTime.Now - _dateTimeStart;

                double startTCalValues = 7.0;
                if (ts.TotalMinutes >= startTCalValues)
                {
                    O2 = (float)(20.9 - 15.9 * Math.Exp(-(ts.TotalMinutes - startTCalValues)) + 0.001 * _random.Next(-100, 100));
                    CO = (float)(0.0 + (87.0 * Math.Exp(-(ts.TotalMinutes - startTCalValues)) + 0.01 * _random.Next(-100, 100)));
                    NO = (float)(0.0 + (145.0 * Math.Exp(-(ts.TotalMinutes - startTCalValues)) + 0.01 * _random.Next(-100, 100)));
                    NO2 = (float)(0.0 + (27 * Math.Exp(-(ts.TotalMinutes - startTCalValues)) + 0.001 * _random.Next(-100, 100)));
                    CellTemp = 87.5f + 0.001f * _random.Next(-100, 100);
                    Flow = 0.95f + 0.0001f * _random.Next(-100, 100);
                }
                else
                {
                    O2 = (float)(5.0 + (16.0 * Math.Exp(-ts.TotalMinutes)) + 0.0015 * _random.Next(-100, 100));
                    CO = (float)(87.0 - 87.0 * Math.Exp(-ts.TotalMinutes) + 0.01 * _random.Next(-100, 100));
                    NO = (float)(145.0 - 145.0 * Math.Exp(-ts.TotalMinutes) + 0.01 * _random.Next(-100, 100));
                    NO2 = (float)(27 - 27 * Math.Exp(-ts.TotalMinutes) + 0.002 * _random.Next(-100, 100));
                    CellTemp = 87.5f + 0.001f * _random.Next(-100, 100);
                    Flow = 0.95f + 0.0001f * _random.Next(-100, 100);
                }
                // Simulated readings always succeed, and the availability flags are not touched in
                // this mode.
                _readingCount++;
                return true;
            }


            // Each pass tries one complete reading. A DeviceBusy error on attempts 0 and 1 retries
            // through continue, and a third busy error in a row is reported. Every other path
            // leaves through break or return.
            for (int attempts = 0; /*no endless loop */; attempts++)
            {
                try
                {
                    // Until the device reports online ready, no errors or values are read; the
                    // call still returns true with all readings NaN and advances the count.
                    if (!_isOnlineReady)
                    {
                        _isOnlineReady = _obbera350.IsOnlineReady();
                    }
                    
                    if (_isOnlineReady)
                    {
                       _errorState = String.Empty;
                       // Error texts are joined with "; ", e.g. errors "A" and "B" give "A; B",
                       // and no errors leave the string empty.
                       ErrorState[] errors = _obbera350.GetErrorState();
                       if (errors.Length > 0)
                       {
                           for (int i = 0; i < errors.Length; i++)
                           {
                               if (_errorState.Length > 0)
                               {
                                   _errorState += "; ";
                               }
                               _errorState += errors[i].Text;
                           }
                       }
                        string[] values = _obbera350.ReadOnlineValues();

                        // Gas flags are set again only for ids present in this reading. Cell
                        // temperature and flow stay available for readings 0 to 9 even if missing,
                        // and afterwards only when delivered.
                        IsO2Available = false;
                        IsCOAvailable = false;
                        IsNOAvailable = false;
                        IsNO2Available = false;
                        IsCellTempAvailable = _readingCount < 10;
                        IsFlowAvailable = _readingCount < 10;

                        // Values are matched to ids by position; with fewer values than ids
                        // nothing is assigned and all readings stay NaN, while extra trailing
                        // values are ignored.
                        if (values.Length >= _ids.Length)
                        {
                            for (int i = 0; i < _ids.Length; i++)
                            {
                                // A "-" entry yields NaN. Otherwise float.TryParse uses the
                                // current culture and sets f to 0 on failure, so an unreadable
                                // value appears as 0 with its flag set.
                                float f = float.NaN;
                                if (!values[i].Equals("-"))
                                {
                                    float.TryParse(values[i], out f);
                                }

                                // Ids not listed below are skipped; each listed id fills one
                                // reading and marks it available.
                                switch (_ids[i])
                                {
                                    case 1202:
                                        CellTemp = f;
                                        IsCellTempAvailable = true;
                                        break;

                                    case 2003:
                                        O2 = f;
                                        IsO2Available = true;
                                        break;

                                    case 2304:
                                        CO = f;
                                        IsCOAvailable = true;
                                        break;

                                    case 2104:
                                        NO = f;
                                        IsNOAvailable = true;
                                        break;

                                    case 2404:
                                        NO2 = f;
                                        IsNO2Available = true;
                                        break;

                                    case 4999:
                                        Flow = f;
                                        IsFlowAvailable = true;
                                        break;
                                }
                            }
                        }
                    }

                }
                catch (DeviceException dex)
                {
                    if (dex.DeviceError == DeviceError.DeviceBusy)
                    {
                        if (attempts < 2)
                        {
                            continue;
                        }
                        else
                        {
                            // Dialog text comes from the compliance module's resources, located
                            // through the Bias type's assembly.
                            System.Resources.ResourceManager rm = new System.Resources.ResourceManager("Obbera.Modul.Compliance.ModulCompliance", typeof(Bias).Assembly);
                            Obbera.UI.Errors.Error.showError(rm, 31025);
                        }
                    }
                    else
                    {
                        System.Windows.Forms.MessageBox.Show("Reading actuial values failed. Reason " + dex);
                    }
                    // Every read failure raises Connected and returns false without advancing the
                    // reading count.
                    if (Connected != null)
                    {
                        Connected(this, EventArgs.Empty);
                    }
                    return false;
                }
                catch (Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show("Reading actuial values failed. Reason " + ex);
                    if (Connected != null)
                    {
                        Connected(this, EventArgs.Empty);
                    }
                    return false;
                }
                break;
            }
            // Reached only after a completed pass, so the count drives the 10-reading window for
            // cell temperature and flow.
            _readingCount++;
            return true;
        }

        /// <summary>
        /// Empty until the first ready device reading and whenever the device reports no errors.
        /// </summary>
        public string ErrorState
        {
            get
            {
                return _errorState;
            }
        }

        public bool IsO2Available { get; set; }
        public bool IsCOAvailable { get; set; }
        public bool IsNOAvailable { get; set; }
        public bool IsNO2Available { get; set; }
        public bool IsFlowAvailable { get; set; }
        public bool IsCellTempAvailable { get; set; }
       
        /// <summary>
        /// NaN marks an absent reading; comparisons with NaN are always false, so consumers have to
        /// test with float.IsNaN.
        /// </summary>
        private void InvalidateValues()
        {
            O2 = float.NaN;
            CO = float.NaN;
            NO = float.NaN;
            NO2 = float.NaN;
            CellTemp = float.NaN;
            Flow = float.NaN;
        }
    }
}
