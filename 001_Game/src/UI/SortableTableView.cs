namespace UI
{
    /// <summary>
    /// Helpers of the editor's sortable table views.
    /// </summary>
    public static class SortableTableView
    {
    }
}
