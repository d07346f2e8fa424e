/*
 * Limits, timeouts, passwords, sizes and a log file path for the 350 2010 device code are held as
 * members of one struct and read without an instance. All but the enum and one const are static
 * fields rather than constants, so they could be reassigned at run time, and any change would be
 * seen by every reader.
 */
namespace ElnoRex.Obbera350_2010
{
    public struct Constants350
    {
        /// <summary>Box types of a 350 2010 system beside the analyser boxes.</summary>
        public enum MessboxType { At355 = 355, At356 = 356, At358 = 358 }

        /// <summary>
        /// Only this value is const, so it can be used in switch cases and is copied into calling
        /// code when that code is built.
        /// </summary>
        public const int RES_SMALL_RECEIVE_BUFFER = -205;

        /// <summary>
        /// Equals (uint)-1, with all 32 bits set.
        /// </summary>
        public static uint INVALID_DEVICEID = uint.MaxValue; // (uint)-1
        public static int MAX_CAN_ID = 99;
        public static int MAX_NAME_LENGTH = 29;
        public static uint MAX_VIEWIDENTS = 256;
        public static string PWD_MASTER = "<MASTER_PASSWORD>";
        public static string PWD_EMPTY = "0000";
        public static int MAX_PWD_LENGTH = 7;

        public static uint MAX_NUM_BOXES = 32;
        //
        public static int MAX_PRINT_TEXT_LENGTH = 24;
        //
        public static int MAX_SMOKE_PUMP_NUM_LENGTH = 10;
        //
        public static int SIZE_OF_ADDITIONAL_DATA        = 8;
        //
        public static int MAX_NUM_LOG_ENTRIES            = 70;
        public static int NUMBER_OF_SENSOR_SLOTS          =  6;
        public static int NUMBER_OF_ANALOG_CHANNELS       =  6;
        //
        public static uint TIMEOUT_DEFAULT = 3000;
        //
        public static int MAX_CANID_POLLING_ATTEMPTS = 8;
        // 
        public static int SET_SLAVE_MODE_EACH_SECONDS = 20;

        //
        public static byte IDENT_OF_BLANK_LINE = 0;
        //
        public static int MAX_LENGTH_OF_FUEL_NAMES = 20;
        //
        public static uint MAX_SIZE_OF_EXTRA_DATA = 4096;
        //
        public static int RETRIES_AFTER_REBOOT = 20;
        public static int PROTOCOL_SLICE_SIZE = 20;
        public static int INACTIVE_MEASPROG_ID = -1;

        public static float DEFAULT_NO2_ADDITION = 5.0f;

        /// <summary>
        /// Set once when the struct's statics are initialised; if the temp variable is unset, the
        /// null concatenates as empty, giving "\\obbera350Log.txt".
        /// </summary>
        public static string LOG_FILE_PATH = System.Environment.GetEnvironmentVariable("temp") + "\\obbera350Log.txt";

        public static float MIN_PARTICLE_PROBE_TEMPERATURE = 55f;

    }
}
