using System.Collections.Generic;

/// <summary>
/// An item drawn by BaseTreeView: placed below its prerequisites and coloured by its progress.
/// </summary>
public interface ITreeViewItem
{
    bool Achieved { get; }

    List<ITreeViewItem> GetPrerequisites();

    bool IsPossibleToProgress();
}
