using System.Collections.Generic;

namespace ElnoRex.Obbera350_2010
{
    /// <summary>The analog inputs of an analog box: their scaling, and the online channels an analog output can show.</summary>
    internal class Analog
    {
        private readonly Settings m_settings;
        private readonly Configuration m_configuration;
        private AnalogChannel[] m_channels = new AnalogChannel[0];

        public Analog(Settings settings, Configuration configuration)
        {
            m_settings = settings;
            m_configuration = configuration;
        }

        public AnalogChannel[] AnalogChannels
        {
            get { return m_channels; }
            // A null array is stored as an empty one, so the getter never returns null.
            set { m_channels = value ?? new AnalogChannel[0]; }
        }

        /// <summary>The current view values of the box, which an analog output can be assigned to.</summary>
        public OnlineChannel[] GetAnalogOutChannels(Messbox box)
        {
            // Changes the CanID of the shared settings. It stays changed after this method
            // returns.
            m_settings.CanID = box.CanID;
            List<OnlineChannel> channels = new List<OnlineChannel>();
            // One output channel per user view, in view order; the Name is the view's ident
            // string.
            foreach (UserView350 view in m_configuration.UserView)
            {
                OnlineChannel channel = new OnlineChannel();
                channel.dwIdent = view.dwIdent;
                channel.Name = view.strViewIdent;
                channel.Unit = view.unit;
                channels.Add(channel);
            }
            return channels.ToArray();
        }
    }
}
