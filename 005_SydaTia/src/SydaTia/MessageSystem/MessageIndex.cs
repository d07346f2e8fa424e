namespace SydaTia.MessageSystem
{
    /// <summary>Measure types of the compliance checks and numbers of their messages.</summary>
    public enum MessageIndex
    {
        SpanChanging = 3041,
        RepeatabilityChanging = 3045,
        QuestionRepeatabilityStop = 31001,
        /// <summary>
        /// This has the same number as QuestionRepeatabilityStop, so the two cannot be told apart
        /// by value.
        /// </summary>
        QuestionCalibrationNotSaved = QuestionRepeatabilityStop,
        QuestionCalibrationSaveChanges = 31002,
    }
}
