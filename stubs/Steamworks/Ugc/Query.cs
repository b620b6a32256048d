// Stand-in for Facepunch.Steamworks' Steamworks.Ugc.Query: filters chain; without Steam a page comes back empty.
using System.Threading.Tasks;

namespace Steamworks.Ugc
{
    public struct Query
    {
        public static Query Items => new Query();

        public Query WithTag(string tag)
        {
            return this;
        }

        public Query MatchAnyTag()
        {
            return this;
        }

        public Query WhereSearchText(string searchText)
        {
            return this;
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

        public Task<ResultPage?> GetPageAsync(int page)
        {
            return Task.FromResult<ResultPage?>(new ResultPage());
        }
    }
}
