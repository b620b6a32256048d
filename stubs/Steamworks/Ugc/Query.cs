// Stand-in for Facepunch.Steamworks' Steamworks.Ugc.Query: the Workshop folder's items by tag, search text and owner, 50 a
// page, oldest first unless ranked: the first ranking asked for decides the order and each later one breaks its ties.
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Steamworks.Ugc
{
    public struct Query
    {
        private const int PageSize = 50;

        private string[] _tags;
        private bool _matchAnyTag;
        private string _searchText;
        private bool _createdByFriends;
        private Func<WorkshopItem, long>[] _rankings;

        public static Query Items => new Query();

        public Query WithTag(string tag)
        {
            var query = this;
            query._tags = (_tags ?? new string[0]).Concat(new[] { tag }).ToArray();
            return query;
        }

        public Query MatchAnyTag()
        {
            var query = this;
            query._matchAnyTag = true;
            return query;
        }

        /// <summary>Items whose title or description holds the text, case ignored.</summary>
        public Query WhereSearchText(string searchText)
        {
            var query = this;
            query._searchText = searchText;
            return query;
        }

        public Query RankedByTextSearch()
        {
            return this;
        }

        /// <summary>Net votes (up less down), most first.</summary>
        public Query SortByVoteScore()
        {
            return RankedBy(item => item.votes.Values.Count(up => up) - item.votes.Values.Count(up => !up));
        }

        /// <summary>Newest first: ids are handed out in order of publication.</summary>
        public Query RankedByPublicationDate()
        {
            return RankedBy(item => (long)item.id);
        }

        /// <summary>Only items whose owner is a friend of the signed-in user: the user here has no friends, so none.</summary>
        public Query CreatedByFriends()
        {
            var query = this;
            query._createdByFriends = true;
            return query;
        }

        /// <summary>The folder records no playtime: the most downloaded (subscribed) first.</summary>
        public Query RankedByTotalPlaytime()
        {
            return RankedBy(item => item.subscribers.Count);
        }

        /// <summary>The folder records no times of votes: the most up votes first.</summary>
        public Query RankedByTrend()
        {
            return RankedBy(item => item.votes.Values.Count(up => up));
        }

        private Query RankedBy(Func<WorkshopItem, long> ranking)
        {
            var query = this;
            query._rankings = (_rankings ?? new Func<WorkshopItem, long>[0]).Concat(new[] { ranking }).ToArray();
            return query;
        }

        /// <summary>The page (from 1), or null without a session.</summary>
        public Task<ResultPage?> GetPageAsync(int page)
        {
            if (!SteamClient.IsValid)
                return Task.FromResult<ResultPage?>(null);
            var query = this;
            var found = WorkshopItem.All().Where(item => query.Matches(item));
            // Stable sorts from the last ranking to the first leave the first deciding and the later ones breaking its ties.
            found = (_rankings ?? new Func<WorkshopItem, long>[0]).Reverse().Aggregate(found, (sorted, ranking) => sorted.OrderByDescending(ranking));
            var items = found.Skip((page - 1) * PageSize).Take(PageSize);
            return Task.FromResult<ResultPage?>(new ResultPage(items.Select(item => new Item(item)).ToList()));
        }

        private bool Matches(WorkshopItem item)
        {
            var tags = _tags ?? new string[0];
            bool tagged = _matchAnyTag && tags.Length > 0 ? tags.Any(item.tags.Contains) : tags.All(item.tags.Contains);
            return tagged && !_createdByFriends && (string.IsNullOrEmpty(_searchText) ||
                              (item.title + "\n" + item.description).IndexOf(_searchText, StringComparison.OrdinalIgnoreCase) >= 0);
        }
    }
}
