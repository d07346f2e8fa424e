/*
 * Stores the measuring boxes keyed by CAN address and answers whether any stored box is of certain
 * device types. Each type check walks every value and stops at the first match, so an empty
 * collection answers false. Has350ADevice combines the two checks below.
 */
using SydaTia.Log;
using System.Collections.Generic;

namespace ElnoRex.Obbera350_2010
{
    class Messboxes : Dictionary<int, Messbox>
    {
        private Device m_Device;

        public Messboxes(Device device)
            : base()
        {
            this.m_Device = device;
        }

        public bool Has350ADevice
        {
            get
            {
                return Has350A_1Device || Has350A_2Device;
            }
        }
        /// <summary>
        /// True when any stored box reports DEVICETYPE_330I.
        /// </summary>
        public bool Has350A_1Device
        {
            get
            {
                foreach (Messbox m in this.Values)
                {
                    if (m.DeviceType == DeviceType.DEVICETYPE_330I)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
        public bool Has350A_2Device
        {
            get
            {
                foreach (Messbox m in this.Values)
                {
                    if (m.DeviceType == DeviceType.DEVICETYPE_350AS)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
    }
}
