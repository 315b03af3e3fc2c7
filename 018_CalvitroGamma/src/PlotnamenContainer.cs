/*
 * Serializable holder for one flag saying whether plot names are shortened.
 */
namespace Calvitro.Gamma
{
    [System.Serializable()]
    public class PlotnamenContainer
    {
        public bool PlotnamenKürzen;

        public PlotnamenContainer(bool kürzen)
        {
            PlotnamenKürzen = kürzen;
        }
    }
}
