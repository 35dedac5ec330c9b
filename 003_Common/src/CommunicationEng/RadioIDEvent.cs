using System;

namespace Common.CommunicationEng
{
    /// <summary>
    /// What CommunicationEngine.UIChangeableDataReceived reports: a radio ID (0 the master) whose
    /// data changed, or a negative code: -1 events, -99 radios changed, -100 map refresh,
    /// -101 inter-message interval, -144 automation, -1540 repeated radios.
    /// </summary>
    public class RadioIDEvent : EventArgs
    {
        public int RadioID { get; private set; }

        public RadioIDEvent(int radioID)
        {
            RadioID = radioID;
        }
    }

    /// <summary>A screen update for a RadioIDEvent code, run through the window's Dispatcher.</summary>
    public delegate void UpdateScreenCallback(int radioID);
}
