namespace Velneto.RISr2.r2Common.Controls
{
    /// <summary>
    /// The key of a tree node, kept in its Tag with the node's text.
    /// </summary>
    public class TreeNodeInfo
    {
        public TreeNodeInfo(decimal key, string text)
        {
            Key = key;
        }

        public decimal Key { get; private set; }
    }
}
