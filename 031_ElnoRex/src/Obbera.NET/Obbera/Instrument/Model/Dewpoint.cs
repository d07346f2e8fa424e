/*
 * Computes a dew point by turning a temperature into a pressure through linear interpolation in a
 * fixed table, scaling that pressure by a percentage humidity, and turning the result back into a
 * temperature by interpolating the same table in reverse. Calculate chains the two private
 * lookups, which are inverses of each other within the table's range.
 */
namespace ElnoRex
{
    /// <summary>
    /// Summary description for Taupunkt.
    /// </summary>
    public class Dewpoint
    {
        const int TEMPPSATTABLESIZE = 150;
        const int TEMPPSATTABLESTART = -100;
        const int TEMPPSATTABLESTEP = 2;
        /// <summary>
        /// Entry n belongs to temperature TEMPPSATTABLESTART + n * TEMPPSATTABLESTEP, so index 50
        /// is 0 and index 60 is 20. The values rise strictly with n, and the reverse search depends
        /// on that.
        /// </summary>
        static float[] TempPSat = new float[]
		{
			0.000028648f,	0.000043104f,	0.000064149f,	0.000094472f,	0.00013773f,	0.00019886f,
			0.00028445f,	0.00040324f,	0.00056672f,	0.00078988f,	0.00109209f,	0.0014983f,
			0.00204031f,	0.00275844f,	0.00370349f,	0.00493901f,	0.00654412f,	0.00861663f,
			0.01127689f,	0.01467213f,	0.01898153f,	0.02442206f,	0.03125519f,	0.03979452f,
			0.05041445f,	0.06356003f,	0.07975801f,	0.09962929f,	0.12390282f,	0.15343107f,
			0.18920729f,	0.23238444f,	0.28429633f,	0.34648046f,	0.4207036f,		0.50898904f,
			0.613647f,		0.737307f,		0.8829535f,		1.0539638f,		1.2541492f,		1.4877994f,
			1.7597299f,		2.075332f,		2.4406273f,		2.8623254f,		3.3478842f,		3.9055743f,
			4.544548f,		5.274912f,		6.1078f,		7.0583572f,		8.137059f,		9.358422f,
			10.738278f,		12.293858f,		14.043878f,		16.008635f,		18.2101f,		20.672012f,
			23.41998f,		26.48158f,		29.88647f,		33.66648f,		37.855736f,		42.490757f,
			47.61057f,		53.256832f,		59.473934f,		66.30913f,		73.81263f,		82.03774f,
			91.040985f,		100.8822f,		111.62469f,		123.3353f,		136.08458f,		149.94688f,
			165.0005f,		181.32774f,		199.0151f,		218.15335f,		238.83768f,		261.16772f,
			285.24786f,		311.18707f,		339.0993f,		369.1034f,		401.32327f,		435.888f,
			472.93198f,		512.5949f,		555.022f,		600.36395f,		648.7772f,		700.424f,
			755.4722f,		814.0957f,		876.4744f,		942.79425f,		1013.2472f,		1088.0315f,
			1167.3518f,		1251.419f,		1340.45f,		1434.6686f,		1534.305f,		1639.596f,
			1750.7844f,		1868.1205f,		1991.8604f,		2122.2673f,		2259.6113f,		2404.1687f,
			2556.2227f,		2716.0632f,		2883.9873f,		3060.2983f,		3245.3064f,		3439.3286f,
			3642.6887f,		3855.717f,		4078.7507f,		4312.134f,		4556.217f,		4811.3564f,
			5077.917f,		5356.2686f,		5646.788f,		5949.8594f,		6265.871f,		6595.2207f,
			6938.3096f,		7295.5474f,		7667.349f,		8054.1357f,		8456.335f,		8874.379f,
			9308.709f,		9759.769f,		10228.01f,		10713.889f,		11217.868f,		11740.416f,
			12282.006f,		12843.117f,		13424.232f,		14025.842f,		14648.439f,		15292.526f,
			15958.6045f
		};
        static float PSatFromTemp(float Temp)
        {
            int n;
            float fResult;
            float fTmp1;
            float fTmp2;
            float fTmp3;

            // Truncation toward zero picks the lower row. For example, 21 gives (21 + 100) / 2 =
            // 60.5, so n = 60, the row for 20. A value just below the start, such as -101, also
            // truncates to 0 and is extrapolated.
            n = (int)((Temp - TEMPPSATTABLESTART) / TEMPPSATTABLESTEP);
            if ((n < 0) || (n >= TEMPPSATTABLESIZE))
            {
                // A temperature of 200 or above, or one below about -102, yields 0 instead of a
                // pressure.
                return 0;
            }

            fTmp1 = Temp - ((n * TEMPPSATTABLESTEP) + TEMPPSATTABLESTART);
            fTmp2 = TEMPPSATTABLESTEP;
            fTmp3 = TempPSat[n + 1] - TempPSat[n];

            // Interpolates in a straight line between rows n and n+1. For 21, fTmp1 is 1, so the
            // result is TempPSat[60] plus half the gap to TempPSat[61].
            fResult = TempPSat[n] + (fTmp3 / fTmp2) * fTmp1;

            return fResult;
        }

        static float TempFromPSat(float PSat)
        {
            int n = 0;
            float fTmp1 = 0;
            float fTmp2 = 0;
            float fTmp3 = 0;
            float fResult = 0;

            // Suchen
            for (n = 0; n < TEMPPSATTABLESIZE && TempPSat[n + 1] <= PSat; n++);
            // The scan stops at the first row whose successor exceeds PSat. A pressure at or above
            // the last entry runs n up to TEMPPSATTABLESIZE and returns 0. A pressure below
            // TempPSat[0] stays at n = 0 and is extrapolated below the start.
            if (n >= TEMPPSATTABLESIZE)
            {
                return 0;
            }

            fTmp1 = PSat - TempPSat[n];
            fTmp2 = TEMPPSATTABLESTEP;
            fTmp3 = TempPSat[n + 1] - TempPSat[n];
            fResult = n * TEMPPSATTABLESTEP + TEMPPSATTABLESTART;
            // Reverses the interpolation in PSatFromTemp: the row's base temperature plus the
            // step, scaled by how far PSat lies into that row's pressure gap.
            fResult += fTmp2 / fTmp3 * fTmp1;

            return fResult;
        }

        /// <summary>
        /// Taupunkt berechnen
        /// </summary>
        public static float Calculate(float fTemperature, float fHumidity)
        {
            float fPSat				= PSatFromTemp(fTemperature);
            // Humidity is a percentage, so 100 gives back about the input temperature and 50
            // halves the pressure first. A 0 pressure from an out-of-range temperature maps to a
            // value below -100.
            return TempFromPSat(fPSat * fHumidity / 100);
        }
    }
}
