namespace TouhouCardEngine
{
    /// <summary>
    /// Who can see a property of a buff changes.
    /// </summary>
    public class ChangeBuffPropVisibilityEventDefine : EventDefine
    {
        public const string VAR_BUFF = "增益";
        public const string VAR_PROP_NAME = "属性名称";
        public const string VAR_PLAYER = "玩家";
        public const string VAR_INVISIBLE = "不可见";
        public ChangeBuffPropVisibilityEventDefine()
        {
            setVariables(var<Buff>(VAR_BUFF), var<string>(VAR_PROP_NAME), var<Player>(VAR_PLAYER), var<bool>(VAR_INVISIBLE));
        }
    }
}
