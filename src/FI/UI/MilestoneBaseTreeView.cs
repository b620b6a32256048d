/*
 * Gives the generic tree view a concrete, non-generic type over ITreeViewItem.
 */
using RensaTro;

namespace FI.UI
{
    public class MilestoneBaseTreeView : BaseTreeView<ITreeViewItem> {}
}
