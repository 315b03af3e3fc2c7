namespace Remote_Plugin
{
    /// <summary>
    /// Flags zum Hold etc.
    /// </summary>
    public class AnzeigeStatus
    {
        public bool HoldSaveAbbruch;
        public bool InfoAnzeigen;
        public bool Hold;
        /// <summary>
        /// Starts as true: a measurement is considered running until hold is first set.
        /// </summary>
        public bool MessungLäuft = true;


   }
}
