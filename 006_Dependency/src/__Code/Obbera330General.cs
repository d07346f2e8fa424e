/*
 * Supplies a base device type: Obbera330General derives from Device, implements IObbera330 and
 * gives device operations virtual members that derived classes can override. Most members call
 * ThrowError with DeviceError.NotImplementet and then return a placeholder such as 0, null, NaN,
 * an empty string, DateTime.MinValue or a default struct. A few work as they stand: Connect,
 * ClearBluetoothConnectionCache and SetUseParticleMeasurement do nothing, IsNO2AdditionUsefull
 * returns true and UsesGlobalO2RefValue returns false. The Password getter returns an empty
 * string, and GetSensorName forwards to Unit.GetIdentName.
 */
using System;
using System.IO.Ports;
using ElnoRex;

namespace ElnoRex.Obbera330General
{
    /// <summary>
    /// Default and BT are aliases of USB (0) and Bluetooth (2), so Default == USB is true and
    /// converting 0 to text may give either name.
    /// </summary>
    public enum Obbera330Connection
    {
        USB = 0,
        IrDA = 1,
        Bluetooth = 2,
        Serial = 3,
        Default = USB, BT = Bluetooth
    }

    /// <summary>
    /// Uses the same numbers as Obbera330Connection but has no member for 1, so casting between the
    /// two enums keeps USB, Bluetooth and Serial and turns IrDA into an unnamed value.
    /// </summary>
    public enum Obbera320Connection
    {
        USB = 0,
        Bluetooth = 2,
        Serial = 3,
        Default = USB, BT = Bluetooth
    }

    /// <summary>
    /// Has only three distinct values: obbera330_2004 (0), obbera330_2010 (1) and T335 (2).
    /// T330_335_340 and T330 equal 0 and Fluegas equals 2, so a switch can hold only one label from
    /// each group.
    /// </summary>
    public enum Obbera330Family {obbera330_2004, obbera330_2010, T335, T330_335_340 = obbera330_2004, T330 = obbera330_2004, Fluegas = T335}

    public partial class Obbera330General : Device, IObbera330
    {
        /// <summary>
        /// Public field with no initialiser, so a new instance starts at 0, which is obbera330_2004
        /// and also T330.
        /// </summary>
        public Obbera330Family Obbera330Family;

        public Obbera330General()
        {
        }

        #region "Public"

        /// <summary>
        /// Overrides Device.Connect with an empty body, so calling it on this base type does
        /// nothing.
        /// </summary>
        public override void Connect()
        {
        }

        /// <summary>
        /// Getter and setter both go through ThrowError; the return 0 is reached only if ThrowError
        /// returns. The same pattern, with NaN, null, String.Empty or DateTime.MinValue, recurs in
        /// the members below.
        /// </summary>
        public virtual Int32 Connection
        {
            get
            {
                ThrowError(DeviceError.NotImplementet);
                return 0;
            }
            set { ThrowError(DeviceError.NotImplementet); }
        }

        public virtual Int32 SerialPort
        {
            get
            {
                ThrowError(DeviceError.NotImplementet);
                return 0;
            }
            set { ThrowError(DeviceError.NotImplementet); }
        }

        public virtual String OrderNumber
        {
            get
            {
                ThrowError(DeviceError.NotImplementet);
                return String.Empty;
            }
        }

        public virtual String FirmwareVersion
        {
            get
            {
                ThrowError(DeviceError.NotImplementet);
                return String.Empty;
            }
        }

        public virtual DateTime FirmwareDate
        {
            get
            {
                ThrowError(DeviceError.NotImplementet);
                return DateTime.MinValue;
            }
        }

        public virtual bool DateTimeLock
        {
            get
            {
                ThrowError(DeviceError.NotImplementet);
                return false;
            }
            set { ThrowError(DeviceError.NotImplementet); }
        }


        public virtual Int32 GetAccuCapacity()
        {
            ThrowError(DeviceError.NotImplementet);
            return 0;
        }


        public virtual Int32 GetAccuCycles()
        {
            ThrowError(DeviceError.NotImplementet);
            return 0;
        }


        /// <summary>
        /// Empty rather than calling ThrowError, so IObbera330 callers can invoke it on a device
        /// that has no override without triggering an error report.
        /// </summary>
        public virtual void ClearBluetoothConnectionCache()
        {
            // NOT IMPLEMENTED BY DEFAULT
        }


        public virtual bool LCDBeleuchtung
        {
            set { ThrowError(DeviceError.NotImplementet); }
        }


        public virtual DateTime LastServiceDate
        {
            get
            {
                ThrowError(DeviceError.NotImplementet);
                return DateTime.MinValue;
            }
        }


        public virtual String qAVersion
        {
            get
            {
                ThrowError(DeviceError.NotImplementet);
                return String.Empty;
            }
        }


        public virtual DateTime qADate
        {
            get
            {
                ThrowError(DeviceError.NotImplementet);
                return DateTime.MinValue;
            }
        }


        public virtual float OperatingHours
        {
            get
            {
                ThrowError(DeviceError.NotImplementet);
                return 0;
            }
        }


        public virtual UserView[] UserView
        {
            get
            {
                ThrowError(DeviceError.NotImplementet);
                return null;
            }
            set { ThrowError(DeviceError.NotImplementet); }
        }


        public virtual float NO2Add
        {
            get
            {
                ThrowError(DeviceError.NotImplementet);
                return float.NaN;
            }
            set { ThrowError(DeviceError.NotImplementet); }
        }


        public virtual bool IsNO2AdditionUsefull()
        {
            return true;
        }


        public virtual float O2Reference
        {
            get
            {
                ThrowError(DeviceError.NotImplementet);
                return float.NaN;
            }
            set { ThrowError(DeviceError.NotImplementet); }
        }

        public virtual IdentInfo[] GetIdentInfo()
        {
            ThrowError(DeviceError.NotImplementet);
            return null;
        }


        public virtual uint[] GetRelatedIdents(uint iIdent)
        {
            ThrowError(DeviceError.NotImplementet);
            return null;
        }

        public virtual String GetUnitName330(int uUnit)
        {
            ThrowError(DeviceError.NotImplementet);
            return String.Empty;
        }


        public virtual Einheit[] GetViewUnits(ViewIdent viewIdent)
        {
            ThrowError(DeviceError.NotImplementet);
            return null;
        }


        public virtual ActualMeasurementValue[] GetActualMeasurement()
        {
            ThrowError(DeviceError.NotImplementet);
            return null;
        }


        public virtual FuelData GetActualFuelData()
        {
            ThrowError(DeviceError.NotImplementet);
            return new FuelData();
        }


        public virtual SensorData[] GetSensorData()
        {
            ThrowError(DeviceError.NotImplementet);
            return null;
        }


        public virtual void SetSensorCutOff(int iCell, CellTypes cellType, int iOutIdent, float fNewValue)
        {
            ThrowError(DeviceError.NotImplementet);
        }


        public virtual FuelData[] FuelList
        {
            get
            {
                ThrowError(DeviceError.NotImplementet);
                return null;
            }
            set { ThrowError(DeviceError.NotImplementet); }
        }


        public virtual SensorCalData[] GetCalibrationData()
        {
            ThrowError(DeviceError.NotImplementet);
            return null;
        }


        public virtual void DeleteMemory()
        {
            ThrowError(DeviceError.NotImplementet);
        }


        /// <summary>
        /// Reading gives an empty string while writing goes to ThrowError, so the two sides behave
        /// differently in this base.
        /// </summary>
        public virtual String Password
        {
            get { return ""; }
            set { ThrowError(DeviceError.NotImplementet); }
        }

        public virtual bool UsesGlobalO2RefValue
        {
            get { return false; }
        }

        public virtual CountryVersion CountryVersion
        {
            get
            {
                ThrowError(DeviceError.NotImplementet);
                return CountryVersion.Unknown;
            }
        }

        /// <summary>
        /// Passes strCellType unchanged to Unit.GetIdentName and returns its result.
        /// </summary>
        public virtual String GetSensorName(String strCellType)
        {
            return Unit.GetIdentName(strCellType);
        }

        #endregion


        #region Particulates

        /// <summary>
        /// The getter's fallback, default(ParticulatesCoefficients), has all numbers at 0 and
        /// TemperatureUnit null; AreValid returns true for it, because 0 lies inside every range.
        /// </summary>
        public virtual ParticulatesCoefficients ParticleCoefficients
        {
            get
            {
                ThrowError(DeviceError.NotImplementet);
                return new ParticulatesCoefficients();
            }
            set { ThrowError(DeviceError.NotImplementet); }
        }


        /// <summary>
        /// Empty body: the flag has no effect unless a derived class overrides this method.
        /// </summary>
        public virtual void SetUseParticleMeasurement(bool bIsParticleUsed)
        {
        }

        #endregion
    }
}
