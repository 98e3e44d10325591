namespace Game.UndoRedo
{
    /// <summary>
    /// One recorded edit that can be undone and redone.
    /// </summary>
    public abstract class OperationRecord
    {
        public abstract void undo();
        public abstract void redo();
    }
}
