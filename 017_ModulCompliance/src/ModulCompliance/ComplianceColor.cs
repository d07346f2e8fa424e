/*
 * Supplies fixed colors as static read-only properties: one for each phase (ramp-up, test, rinse)
 * and one each for a passing and a failing result. Each getter returns the same named system color
 * every time.
 */
using System.Drawing;

namespace Obbera.Modul.Compliance
{
    public static class ComplianceColor
    {
        public static Color RampUpPhase
        { 
            get
            {
                return Color.Green; 
            }
        }

        public static Color TestPhase
        {
            get
            {
                return Color.Black; 
            }
        }

        public static Color RinsePhase
        { 
            get
            {
                return Color.Blue; 
            }
        }

        public static Color ResultOk
        {
            get
            {
                return Color.LightGreen;
            }
        }

        public static Color ResultNotOk
        {
            get
            {
                return Color.Tomato;
            }
        }
    }
}
