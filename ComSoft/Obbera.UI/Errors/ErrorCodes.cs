// Error numbers shared by several modules; their texts are "Error." + number in the caller's resources.
namespace Obbera.UI.Errors
{
    /// <summary>
    /// Numbers passed to Error.show* as number; for example, CustomerIDExists reads the text
    /// "Error.1001".
    /// </summary>
    public static class ErrorNum
    {
        public const int CustomerIDExists = 1001;
        public const int SystemIDExists = 1002;
    }

    /// <summary>
    /// OK (0) and POCKET_LINK_MODUL (1) lie outside the 10xx range of the other codes; only
    /// ERROR_POCKET_NO_EMPLOYEES has a number of the form used for "Error." keys.
    /// </summary>
    public enum ReplyCode
    {
        OK = 0,
        POCKET_LINK_MODUL = 1,
        ERROR_POCKET_NO_EMPLOYEES = 1010,
    }

    /// <summary>
    /// Covers 1020 to 1026; the numbers don't overlap those of ErrorNum, ReplyCode or Types, so
    /// each cast to int selects its own text.
    /// </summary>
    public enum ProgramError
    {
        UNKNOWN_ERROR = 1020,
        PROGRAM_ERROR = 1021,
        DELETE_MEASUREMENT_FAILED = 1022,
        ASK_DELETE_TASK = 1023,
        ASK_DELETE_MEASUREMENT = 1024,
        ASK_DELETE_MEASUREMENT_ALL = 1025,
        ASK_EDIT_FORMULAR = 1026,
    }

    /// <summary>
    /// Covers 1030 to 1041.
    /// </summary>
    public enum Types
    {
        Save = 1030,
        Print = 1031,
        NoPrinterInstalled = 1032,
        NoAdminRightsOnDatabase = 1033,
        TemplateRead = 1034,
        TemplateWrite = 1035,
        TemplateMissing = 1036,
        TemplateNameMissing = 1037,
        DescriptionMissing = 1038,
        FieldIDMissing = 1039,
        FieldIDInvalid = 1040,
        FieldIDInvalidNoLetter = 1041,
    }
}
