using System.Collections.Generic;

namespace Game.UndoRedo
{
    /// <summary>
    /// The undo history. Records added between two breakpoints make one step, which undo and redo
    /// handle as a whole (undo in reverse order). Adding a record after an undo drops the steps
    /// that could have been redone; what the records do while they are undone or redone is not
    /// recorded.
    /// </summary>
    public class OperationRecordList
    {
        private readonly List<List<OperationRecord>> _steps = new List<List<OperationRecord>>();
        /// <summary>
        /// How many steps are applied; the steps from this index on can be redone.
        /// </summary>
        private int _appliedCount = 0;
        /// <summary>
        /// Records added since the last breakpoint.
        /// </summary>
        private List<OperationRecord> _current = new List<OperationRecord>();
        private bool _replaying;

        public void addOperation(OperationRecord record)
        {
            if (_replaying)
                return;
            if (_appliedCount < _steps.Count)
            {
                _steps.RemoveRange(_appliedCount, _steps.Count - _appliedCount);
            }
            _current.Add(record);
        }

        public void addBreakpoint()
        {
            if (_replaying || _current.Count == 0)
                return;
            _steps.Add(_current);
            _appliedCount = _steps.Count;
            _current = new List<OperationRecord>();
        }

        public bool canUndo()
        {
            return _current.Count > 0 || _appliedCount > 0;
        }

        public bool canRedo()
        {
            return _current.Count == 0 && _appliedCount < _steps.Count;
        }

        public void undo()
        {
            addBreakpoint();
            if (_appliedCount <= 0)
                return;
            _appliedCount--;
            var step = _steps[_appliedCount];
            _replaying = true;
            try
            {
                for (int i = step.Count - 1; i >= 0; i--)
                    step[i].undo();
            }
            finally
            {
                _replaying = false;
            }
        }

        public void redo()
        {
            if (!canRedo())
                return;
            _replaying = true;
            try
            {
                foreach (var record in _steps[_appliedCount])
                    record.redo();
            }
            finally
            {
                _replaying = false;
            }
            _appliedCount++;
        }

        public void clear()
        {
            _steps.Clear();
            _current.Clear();
            _appliedCount = 0;
        }
    }
}
