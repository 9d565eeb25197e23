/*
 * Expression visitor used by ConvertExpression: it substitutes mapped parameters and re-resolves
 * member accesses against the type their rewritten target now has.
 */
using System.Linq.Expressions;
using System.Reflection;

namespace Obverel.Domain.Common.Linq;

internal class TypeConversionVisitor : ExpressionVisitor
{
    private readonly Dictionary<Expression, Expression> _parameterMap;

    public TypeConversionVisitor(Dictionary<Expression, Expression> parameterMap)
    {
        _parameterMap = parameterMap;
    }

    protected override Expression VisitParameter(ParameterExpression node) =>
        _parameterMap.TryGetValue(node, out Expression? replacement) ? replacement : base.VisitParameter(node);

    protected override Expression VisitMember(MemberExpression node)
    {
        // Static member accesses have no target and are left as they are.
        if (node.Expression is null)
            return base.VisitMember(node);

        Expression baseExpression = Visit(node.Expression);

        // Compares the rewritten target's type with the member's own type, so most instance
        // accesses are looked up again by name, even on an unchanged target. Single throws if that
        // type has no member of that name or has several, such as overloads.
        if (baseExpression.Type != node.Type)
        {
            MemberInfo newMemberInfo = baseExpression.Type.GetMember(node.Member.Name).Single();
            return Expression.MakeMemberAccess(baseExpression, newMemberInfo);
        }

        return base.VisitMember(node);
    }
}
