/*
 * Holds one target type of an active effect with the tip shown when that target is invalid.
 * ToString gives only the target type.
 */
namespace TouhouCardEngine
{
    /// <summary>
    /// 主动效果的一个目标：目标的类型，以及目标不合法时的提示。
    /// </summary>
    public class TargetChecker
    {
        public TargetChecker(string targetType, string errorTip)
        {
            this.targetType = targetType;
            this.errorTip = errorTip;
        }
        public override string ToString() => targetType;
        public string targetType { get; set; }
        public string errorTip { get; set; }
    }
}
