/*
 * Contract for translating a text within a context into a given language.
 */
namespace Calvitro.Common
{
    public interface ITranslator
    {
        string TranslateTo(string text, string context, string language);
    }
}
