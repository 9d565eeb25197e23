/*
 * Label translator that adds a synchronous translate call and a way to clear its cached
 * translations.
 */
namespace Obverel.Domain.Common.Translation.Interfaces
{
    public interface ICachedLabelTranslator : ILabelTranslator
    {
        string TranslateLabelsSync(string input);
        void InvalidateCache();
    }
}
