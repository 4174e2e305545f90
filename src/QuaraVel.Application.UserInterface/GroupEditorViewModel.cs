using System.Data;

namespace QuaraVel.Application.UserInterface
{
    /// <summary>
    /// View model of GroupEditorWindow: the table it shows (columns as in GroupEditorTableProps)
    /// and whether the window may close.
    /// </summary>
    public class GroupEditorViewModel
    {
        public DataTable DataTbl { get; set; } = new DataTable();

        public bool IsAllowedToContinue() => true;
    }
}
