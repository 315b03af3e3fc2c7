
/*
 * Enumerates the printer choices: standard, first and second configured printer.
 */
namespace Calvitro.Gamma
{
    enum PrinterSelection
    {
        Standard,
        Printer1,
        Printer2
    }
}
