namespace Plugin.TalroVik.Abstractions
{
    /// <summary>
    /// MPOS SLCS Command Builder Helper class
    /// Provide the helper methods to create SLCS commands used for MPOS printers.
    /// </summary>
    class MPosSlcsCmdBuilderHelper
    {
    }
}
