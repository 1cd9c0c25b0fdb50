/*
 * Stores the page data under one LocalSave key, treats an entry without a UrlId as nothing saved,
 * and deletes by saving null under that key.
 */
using com.github.valrovia.TwitchTrolling.Website.Objects;

namespace com.github.valrovia.TwitchTrolling.Website;

/// <summary>
/// Keeps the page (UrlId and AccessToken) between runs.
/// </summary>
internal static class PageDataSaveHelper
{
    private const string SaveKey = "PageData";

    public static bool TryLoadData(out PageData pageData)
    {
        pageData = Plugin.LocalSave.Load<PageData>(SaveKey, null);
        // pageData is still assigned when this returns false, possibly to an object whose UrlId is
        // empty.
        return pageData != null && !string.IsNullOrEmpty(pageData.UrlId);
    }

    public static void SaveData(PageData pageData)
    {
        Plugin.LocalSave.Save(SaveKey, pageData);
    }

    public static void DeleteData()
    {
        Plugin.LocalSave.Save<PageData>(SaveKey, null);
    }
}
