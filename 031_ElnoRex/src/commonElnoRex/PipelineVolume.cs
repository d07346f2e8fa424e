namespace ElnoRex
{
    /// <summary>Pipeline volume class of a gas pipe test as the protocol's PipelineVolume element holds it.</summary>
    public static class PipelineVolume
    {
        /// <summary>
        /// Values are not in volume order: Vol50 is 5, Vol25 is 25.
        /// </summary>
        public const int Vol100 = 0, Vol200 = 1, Vol300 = 2, Vol400 = 3, Vol500 = 4, Vol50 = 5, VolAbove500 = 6, Vol25 = 25;
    }
}
