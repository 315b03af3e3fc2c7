/*
 * Plain holder for three public row-start indexes, with no behaviour.
 */
namespace Calvitro.Gamma.Import_DAT
{
    class StartPosition
    {
        public int DataStart;
        public int LimitStart;
        public int CalibrierStart;

        public StartPosition()
        { }
    }
}
