/*
 * Evaluates one rule and takes no arguments, so its inputs live in the evaluator instance.
 */
namespace Obverel.Domain.Business.LegacyValidation.Interfaces
{
    public interface IRuleEvaluator
    {
        IRuleEvaluatorResult EvaluateRule();
    }
}
