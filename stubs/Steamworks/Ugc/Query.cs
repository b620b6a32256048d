// Stand-in for Facepunch.Steamworks' Steamworks.Ugc.Query: the Workshop folder's items by tag and search text, 50 a page.
// Rankings are not modelled: items come in order of publication.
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

        public Query SortByVoteScore()
        {
            return this;
        }

        public Query RankedByPublicationDate()
        {
            return this;
        }

        public Query CreatedByFriends()
        {
            return this;
        }

        public Query RankedByTotalPlaytime()
        {
            return this;
        }

        public Query RankedByTrend()
        {
            return this;
        }

        /// <summary>The page (from 1), or null without a session.</summary>
        public Task<ResultPage?> GetPageAsync(int page)
        {
            if (!SteamClient.IsValid)
                return Task.FromResult<ResultPage?>(null);
            var query = this;
            var items = WorkshopItem.All().Where(item => query.Matches(item)).Skip((page - 1) * PageSize).Take(PageSize);
            return Task.FromResult<ResultPage?>(new ResultPage(items.Select(item => new Item(item)).ToList()));
        }

        private bool Matches(WorkshopItem item)
        {
            var tags = _tags ?? new string[0];
            bool tagged = _matchAnyTag && tags.Length > 0 ? tags.Any(item.tags.Contains) : tags.All(item.tags.Contains);
            return tagged && (string.IsNullOrEmpty(_searchText) ||
                              (item.title + "\n" + item.description).IndexOf(_searchText, StringComparison.OrdinalIgnoreCase) >= 0);
        }
    }
}
