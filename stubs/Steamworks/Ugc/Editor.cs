// Stand-in for Facepunch.Steamworks' Steamworks.Ugc.Editor: a new item's settings; submitting publishes the content
// folder, preview and tags into the Workshop folder under a new id, reporting progress file by file.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Steamworks.Ugc
{
    public struct Editor
    {
        private string _title;
        private string _description;
        private string[] _tags;
        private string _content;
        private string _preview;

        public static Editor NewCommunityFile => new Editor();

        public Editor WithTitle(string title)
        {
            var editor = this;
            editor._title = title;
            return editor;
        }

        public Editor WithDescription(string description)
        {
            var editor = this;
            editor._description = description;
            return editor;
        }

        public Editor WithTag(string tag)
        {
            var editor = this;
            editor._tags = (_tags ?? new string[0]).Concat(new[] { tag }).ToArray();
            return editor;
        }

        public Editor WithContent(string folderName)
        {
            var editor = this;
            editor._content = folderName;
            return editor;
        }

        public Editor WithPreviewFile(string previewFile)
        {
            var editor = this;
            editor._preview = previewFile;
            return editor;
        }

        // Every item here is public.
        public Editor WithPublicVisibility()
        {
            return this;
        }

        /// <summary>Fails without a session, a content folder, or a preview file that exists.</summary>
        public Task<PublishResult> SubmitAsync(IProgress<float> progress)
        {
            if (!SteamClient.IsValid || !Directory.Exists(_content) || _preview != null && !File.Exists(_preview))
                return Task.FromResult(new PublishResult(false));
            var item = new WorkshopItem
            {
                id = WorkshopItem.NewId(), title = _title, description = _description, tags = _tags ?? new string[0],
                owner = SteamClient.SteamId.Value
            };
            var content = Path.GetFullPath(_content).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var files = Directory.GetFiles(content, "*", SearchOption.AllDirectories);
            // Progress here counts files copied out of the file count plus one, so 3 files report
            // 0.25, 0.5 and 0.75, then 1 after saving; Steam reports its own upload progress
            // instead.
            for (int i = 0; i < files.Length; i++)
            {
                var target = Path.Combine(item.ContentFolder, files[i].Substring(content.Length));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(files[i], target);
                progress?.Report((i + 1f) / (files.Length + 1));
            }
            if (_preview != null)
            {
                item.preview = item.id + Path.GetExtension(_preview);
                File.Copy(_preview, item.PreviewFile);
            }
            item.Save();
            progress?.Report(1f);
            return Task.FromResult(new PublishResult(true));
        }
    }
}
