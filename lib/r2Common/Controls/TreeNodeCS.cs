using System.Windows.Forms;

namespace Velneto.RISr2.r2Common.Controls
{
    /// <summary>
    /// A tree node that carries a value beside its text.
    /// </summary>
    public class TreeNodeCS : TreeNode
    {
        public object NodeValue { get; set; }

        public object Value
        {
            get { return NodeValue; }
        }
    }
}
