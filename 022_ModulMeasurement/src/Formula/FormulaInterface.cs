using SydaTia;

namespace Obbera.Module.Measurement.Formula
{
    /// <summary>A compiled formula column: computes its value from the measured fields ([column] and VAR0-VAR9).</summary>
    public interface FormulaInterface
    {
        /// <summary>
        /// The generated implementation returns an empty string when a field is missing or the
        /// result is NaN or infinite.
        /// </summary>
        string Evaluate(FieldList fields);
    }
}
