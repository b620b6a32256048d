// Stand-in for Facepunch.Steamworks' Steamworks.Ugc.Editor: settings chain; without Steam a submission fails.
using System;
using System.Threading.Tasks;

namespace Steamworks.Ugc
{
    public struct Editor
    {
        public static Editor NewCommunityFile => new Editor();

        public Editor WithTitle(string title)
        {
            return this;
        }

        public Editor WithDescription(string description)
        {
            return this;
        }

        public Editor WithTag(string tag)
        {
            return this;
        }

        public Editor WithContent(string folderName)
        {
            return this;
        }

        public Editor WithPreviewFile(string previewFile)
        {
            return this;
        }

        public Editor WithPublicVisibility()
        {
            return this;
        }

        public Task<PublishResult> SubmitAsync(IProgress<float> progress)
        {
            return Task.FromResult(new PublishResult());
        }
    }
}
