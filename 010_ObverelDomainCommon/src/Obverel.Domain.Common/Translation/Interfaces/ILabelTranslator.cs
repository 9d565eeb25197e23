/*
 * Contract for translating labels in a string, with an asynchronous step that sets up the
 * translations.
 */
using System.Threading.Tasks;

namespace Obverel.Domain.Common.Translation.Interfaces
{
    public interface ILabelTranslator
    {
        string TranslateLabels(string input);
        Task SetupTranslations();
    }
}
