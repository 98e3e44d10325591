/*
 * Static functions exposed as graph function nodes through ActionNodeMethod, each returning one
 * "Value" output. An operator chosen by a constant port picks the calculation applied to the
 * operand ports. The three obsolete constant nodes just return their constant input unchanged.
 */
using System;
using System.Linq;

namespace TouhouCardEngine
{
    /// <summary>
    /// 引擎自带的函数节点：整数运算、逻辑运算、比较，以及旧版的常量节点（编辑器把它们换成输入的默认值）。
    /// </summary>
    public static class BuiltinActionLibrary
    {
        /// <summary>
        /// The define ids 112001 to 112006 are distinct across these methods and identify each
        /// node.
        /// </summary>
        [Obsolete]
        [ActionNodeMethod(112001, "其他", "BooleanConst", NodeDefineType.Function)]
        [return: ActionNodeParam("Value")]
        public static bool booleanConst([ActionNodeParam("Value", true)] bool value) => value;

        [Obsolete]
        [ActionNodeMethod(112003, "其他", "IntegerConst", NodeDefineType.Function)]
        [return: ActionNodeParam("Value")]
        public static int integerConst([ActionNodeParam("Value", true)] int value) => value;

        [Obsolete]
        [ActionNodeMethod(112006, "其他", "StringConst", NodeDefineType.Function)]
        [return: ActionNodeParam("Value")]
        public static string stringConst([ActionNodeParam("Value", true)] string value) => value;

        /// <summary>
        /// C# integer arithmetic: div and mod truncate toward zero; dividing by zero gives 0.
        /// </summary>
        [ActionNodeMethod(112004, "其他", "IntegerOperation", NodeDefineType.Function)]
        [return: ActionNodeParam("Value")]
        public static int integerOperation([ActionNodeParam("运算", true)] IntegerOperator operation, [ActionNodeParam("整数A")] int a, [ActionNodeParam("整数B")] int b)
        {
            // Division and modulo by zero return 0 instead of throwing DivideByZeroException, so
            // -7 / 0 gives 0. With truncation toward zero, -7 / 2 gives -3 and -7 % 2 gives -1. An
            // operator value not listed also gives 0.
            return operation switch
            {
                IntegerOperator.add => a + b,
                IntegerOperator.sub => a - b,
                IntegerOperator.mul => a * b,
                IntegerOperator.div => b == 0 ? 0 : a / b,
                IntegerOperator.mod => b == 0 ? 0 : a % b,
                _ => 0,
            };
        }

        /// <summary>
        /// not negates the first value; and and or combine all of them (no values: and is true, or
        /// is false).
        /// </summary>
        [ActionNodeMethod(112005, "其他", "LogicOperation", NodeDefineType.Function)]
        [return: ActionNodeParam("Value")]
        public static bool logicOperation([ActionNodeParam("运算", true)] LogicOperator operation, [ActionNodeParam("真值", isParams: true)] bool[] values)
        {
            // not reads only the first value, so with no values it negates false and returns true.
            // Any operator other than not and and is handled as or. For example, and over {true,
            // false} gives false, while or gives true.
            return operation switch
            {
                LogicOperator.not => !values.FirstOrDefault(),
                LogicOperator.and => values.All(v => v),
                _ => values.Any(v => v),
            };
        }

        [ActionNodeMethod(112002, "其他", "Compare", NodeDefineType.Function)]
        [return: ActionNodeParam("Value")]
        public static bool compare([ActionNodeParam("比较", true)] CompareOperator operation, [ActionNodeParam("整数A")] int a, [ActionNodeParam("整数B")] int b)
        {
            // Any operator outside the five named cases falls through to less-or-equal. With a = 3
            // and b = 3, greater gives false and greaterEquals gives true.
            return operation switch
            {
                CompareOperator.equals => a == b,
                CompareOperator.unequals => a != b,
                CompareOperator.greater => a > b,
                CompareOperator.greaterEquals => a >= b,
                CompareOperator.less => a < b,
                _ => a <= b,
            };
        }
    }
}
