// Stand-in for Facepunch.Steamworks' Steamworks.Ugc.ResultPage: without Steam every page is empty.
using System.Collections.Generic;
using System.Linq;

namespace Steamworks.Ugc
{
    public struct ResultPage
    {
        public IEnumerable<Item> Entries => Enumerable.Empty<Item>();
    }
}
