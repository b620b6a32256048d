/// <summary>
/// Plain filter settings read by SteamManager.SearchMods, with vote and date sorting on by default
/// and an empty search term.
/// </summary>
public class WorkshopSearchOptions
{
    public bool madeByMe = false;
    public bool madeByFriends = false;
    public bool mostPlayed = false;
    public bool trending = false;
    public WorkshopSearchOptions(string searchTerm) => this.searchTerm = searchTerm;
    public WorkshopSearchOptions() { }
    public bool sortByVote = true;
    public bool sortByDate = true;
    public string searchTerm = "";
}
