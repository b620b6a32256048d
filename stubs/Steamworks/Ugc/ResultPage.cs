// Stand-in for Facepunch.Steamworks' Steamworks.Ugc.ResultPage: one page of a workshop query's items (a blank page has none).
using System.Collections.Generic;
using System.Linq;

namespace Steamworks.Ugc
{
    public struct ResultPage
    {
        private readonly List<Item> _entries;

        internal ResultPage(List<Item> entries)
        {
            _entries = entries;
        }

        public IEnumerable<Item> Entries => _entries ?? Enumerable.Empty<Item>();
    }
}
