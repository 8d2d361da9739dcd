// Stand-in for the DevExpress XtraTreeList types, written from the callers in this project.
// It keeps the tree as data and draws nothing.
namespace DevExpress.XtraTreeList.Columns
{
    /// <summary>A column of a tree list; only named in documentation here.</summary>
    public class TreeListColumn
    {
    }
}
