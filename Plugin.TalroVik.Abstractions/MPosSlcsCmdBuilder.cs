namespace Plugin.TalroVik.Abstractions
{
    /// <summary>
    /// MposSlcsCmdBuilder class
    /// Provide the methods to create Smart Line commands used for SLCS systems.
    /// </summary>	
    public class MPosSlcsCmdBuilder
    {
    }
}
