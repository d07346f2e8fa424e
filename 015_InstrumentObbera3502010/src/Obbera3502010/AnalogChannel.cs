namespace ElnoRex.Obbera350_2010
{
    /// <summary>One analog input channel of an analog box: its scale and the ident/unit it is shown as.</summary>
    public class AnalogChannel
    {
        public int CanID;
        public int Channel;
        public int ChannelIndex;
        public uint Ident;
        public string Name;
        public string Unit;
        public float ActualValue;
        public float InMin;
        public float InMax;
        public float OutMin;
        public float OutMax;
    }
}
