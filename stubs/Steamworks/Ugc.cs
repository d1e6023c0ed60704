// Stand-in for the Steam Workshop API (Steamworks.SteamUGC and namespace Steamworks.Ugc): there is no
// workshop here, so queries find nothing (an empty page) and uploads fail plainly (Result.Fail).
// Item is never produced; its members exist so the game's code compiles and answer defaults.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Steamworks.Data;

namespace Steamworks
{
    public static class SteamUGC
    {
#pragma warning disable CS0067 // no download ever runs, so nothing raises it
        public static event Action<Result> OnDownloadItemResult;
#pragma warning restore CS0067
    }
}

namespace Steamworks.Ugc
{
    public struct Query
    {
        public static Query Items => new Query();

        public Query WhereSearchText(string searchText) => this;
        public Query RankedByTextSearch() => this;
        public Query RankedByTrend() => this;

        /// <summary>Completes at once with a page that has no entries.</summary>
        public Task<ResultPage?> GetPageAsync(int page) => Task.FromResult<ResultPage?>(new ResultPage());
    }

    public struct ResultPage
    {
        public IEnumerable<Item> Entries => Array.Empty<Item>();
    }

    public struct Item
    {
        public PublishedFileId Id => default;
        public string Title => null;
        public string Description => null;
        public Friend Owner => default;
        public DateTime Updated => default;
        public AppId CreatorApp => default;
        public string PreviewImageUrl => null;
        public string Directory => null;
        public bool IsInstalled => false;
        public bool NeedsUpdate => false;
        public bool IsSubscribed => false;
        public float DownloadAmount => 0f;
        public long DownloadBytesDownloaded => 0;
        public long DownloadBytesTotal => 0;

        public Task<bool> Subscribe() => Task.FromResult(false);
        public bool Download(bool highPriority = false) => false;
    }

    public struct Editor
    {
        public static Editor NewCommunityFile => new Editor();

        public Editor ForAppId(AppId id) => this;
        public Editor WithTitle(string t) => this;
        public Editor WithDescription(string t) => this;
        public Editor WithContent(string folderName) => this;
        public Editor WithPreviewFile(string t) => this;
        public Editor WithPublicVisibility() => this;

        /// <summary>Completes at once with Result.Fail, no file id and no agreement needed.</summary>
        public Task<PublishResult> SubmitAsync(IProgress<float> progress = null)
        {
            return Task.FromResult(new PublishResult { Result = Result.Fail });
        }
    }

    public struct PublishResult
    {
        public Result Result;
        public PublishedFileId FileId;
        public bool NeedsWorkshopAgreement;
    }
}
