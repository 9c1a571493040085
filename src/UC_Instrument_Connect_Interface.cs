using System.Windows.Threading;

namespace ML
{
    /// <summary>
    /// Stand-in for the program's instrument-connect WPF control: only the dispatcher and the
    /// Si5436Mode property that FenlatoFrameVariables uses. It derives from DispatcherObject
    /// (WindowsBase) rather than UserControl, so FenlatoFrameVariables still loads under Mono.
    /// </summary>
    public class UC_Instrument_Connect_Interface : DispatcherObject
    {
        public Si5436Mode Si5436Mode { get; set; }
    };
}
