using System;
using System.Threading.Tasks;
using UnityEngine;
using UI;

namespace Controllers
{
    /// <summary>
    /// 增益编辑器：编辑一个生成的增益定义（属性修改、存在限制、效果、动画引用），保存进当前卡池。
    /// </summary>
    internal class BuffEditorCtrl : CardPoolEditor
    {
        [SerializeField]
        private BuffEditorPanel _ui;

        public override Task display(CardPoolDisplayPage info)
        {
            throw new NotImplementedException();
        }

        protected override void setUIEffects(string[] names, int activeIndex)
        {
            _ui.setEffects(names, activeIndex);
        }
    }
}
