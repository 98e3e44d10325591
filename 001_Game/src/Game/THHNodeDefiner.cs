using System;
using TouhouCardEngine;

namespace Game
{
    /// <summary>
    /// 用查找动作定义与事件定义的委托来定义节点的端口
    /// </summary>
    public class THHNodeDefiner : INodeDefiner
    {
        private ActionDefineFinder _actionDefineFinder;
        private EventTriggerTimeFinder _eventDefineFinder;

        public THHNodeDefiner(ActionDefineFinder actionDefineFinder, EventTriggerTimeFinder eventDefineFinder)
        {
            _actionDefineFinder = actionDefineFinder;
            _eventDefineFinder = eventDefineFinder;
        }

        public void Define(Node node)
        {
            throw new NotImplementedException();
        }
    }
}
