/*
 * Names the comparison, integer arithmetic and boolean operators as enums, each starting at 0 with
 * its first member.
 */
namespace TouhouCardEngine
{
    public enum CompareOperator
    {
        equals,
        unequals,
        greater,
        greaterEquals,
        less,
        lessEquals,
    }

    public enum IntegerOperator
    {
        add,
        sub,
        mul,
        div,
        mod
    }

    public enum LogicOperator
    {
        not,
        and,
        or
    }
}
