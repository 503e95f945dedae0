/*
 * Fetches the menu from the API, marks external links, resolves video download URLs from a
 * download page for URLs containing wistia, and arranges the flat list into a tree. GetMenuList
 * feeds both GetMenuTree, which only returns the tree, and LoadMenuTree, which stores the list and
 * tree in MenuList and MenuTree. The tree reuses the same MenuElement objects as the list, so a
 * change to one shows in the other.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using QUABETO.Recruitment.Core.Common.Exceptions;
using QUABETO.Recruitment.Core.Helpers;
using ZalveTo.Recruitment.Core.Domain;
using System.Threading.Tasks;
using ZalveTo.Recruitment.Core.Rest;
using System.Net.Http;
using System.Collections;
using System;
using System.Xml.Linq;

namespace ZalveTo.Recruitment.Core.Services
{
    public class MenuService: IMenuService
    {
        /// <summary>
        /// Qualities are tried in this order, so the highest listed quality found on the page wins.
        /// </summary>
        private readonly IList<string> VideloQualityList = new List<string> { "720", "540", "360", "224" };
        private static readonly string WistiaTnBasicUrl = Consts.VideoHostAddress;
        private const string MenuListCacheKey = "MenuListKey";
        /// <summary>
        /// One HttpClient per service instance, shared by every concurrent ResolveVideoUrl call.
        /// </summary>
        private readonly HttpClient _httpClient;
        public List<MenuElement> MenuList { get; set; }
        public List<MenuElement> MenuTree { get; set; }
        public MenuService()
        {
            _httpClient = new HttpClient();
            MenuList = new List<MenuElement>();
            MenuTree = new List<MenuElement>();
        }
        public async Task<List<MenuElement>> GetMenuList()
        {
            var apiCall = new GetMenuAPICall();
            var response = await apiCall.Execute();
            // An exception carried by the response is rethrown to the caller, unlike the per-item
            // errors below.
            if (response.Exception != null)
            {
                throw response.Exception;
            }
            if (response != null)
            {
                var menuList = response.Content;
                // Items are processed concurrently. A failure on one item, such as a null MenuUrl
                // or a failed download, is logged and swallowed, so the rest of the list is still
                // returned.
                await Task.WhenAll((menuList ?? new List<MenuElement>()).Select(async x =>
                {
                    try
                    {
                        x.IsExternalHtml = x.MenuUrl.StartsWith("http");
                        if (x.IsVideo)
                        {
                            x.VideoUrl = await ResolveVideoUrl(x.MenuUrl);
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, "GetMenuList", null);
                    }
                }));

                return menuList;
            }
            return null;
        }

        public async Task<List<MenuElement>> GetMenuTree()
        {
                var menulist = await GetMenuList();
                return CreateMenuTree(menulist);
        }

        public async Task LoadMenuTree()
        {
            MenuList = await GetMenuList();
            MenuTree = CreateMenuTree(MenuList);
        }

        /// <summary>
        /// Roots are elements with ParentMenuId 0. Their children and grandchildren get Items, but
        /// the grandchildren's own Items are not filled here. With ids 1 (parent 0), 2 (parent 1),
        /// 3 (parent 2) and 4 (parent 3), element 4 is not reachable from the tree. A null list
        /// yields an empty tree.
        /// </summary>
        private static List<MenuElement> CreateMenuTree(List<MenuElement> menuList)
        {
            List<MenuElement> roots = menuList?.FindAll(me => me.ParentMenuId == 0) ?? new List<MenuElement>();
            foreach (var root in roots)
            {
                root.Items = menuList.FindAll(me => me.ParentMenuId == root.MenuId);
                foreach (var item in root.Items)
                {
                    item.Items = menuList.FindAll(me => me.ParentMenuId == item.MenuId);
                }
            }
            return roots;
        }

        /// <summary>
        /// A URL without "wistia" resolves to an empty string with no request made. Otherwise it
        /// GETs url + "/download" and returns the host prefix joined to the first href found at
        /// 720, 540, 360, then 224, or an empty string when none matches.
        /// </summary>
        public async Task<string> ResolveVideoUrl(string basicUrl)
        {
            if (!basicUrl.Contains("wistia"))
            {
                return string.Empty;
            }
            using var request = GetHttpRequestMessage(basicUrl);
            var token = new System.Threading.CancellationToken();
            using var response = await _httpClient.SendAsync(request, token);
            if (!token.IsCancellationRequested)
            {
                var content = await response.Content.ReadAsStringAsync();
                string videoUrl = null;
                foreach (var videoQuality in VideloQualityList)
                {
                    videoUrl = ParseDownloadContent(content, videoQuality);
                    if (!string.IsNullOrWhiteSpace(videoUrl))
                    {
                        break;
                    }
                }
                return string.IsNullOrWhiteSpace(videoUrl) ? string.Empty : WistiaTnBasicUrl + videoUrl;

            }
            return string.Empty;

        }

        private HttpRequestMessage GetHttpRequestMessage(string url)
        {
            var request = new HttpRequestMessage() { Method = HttpMethod.Get };
            request.RequestUri = new Uri(url + "/download");
            return request;
        }

        /// <summary>
        /// The content must parse as well-formed XML; a parse failure is logged and treated as no
        /// match. A row qualifies when one of its td elements mentions mp4. Its link is the first
        /// anchor in that row whose text contains the quality, for example "720".
        /// </summary>
        private string ParseDownloadContent(string content, string videoQuality)
        {
            try
            {
                var document = XDocument.Parse(content);
                var tds = document.Descendants("td").Where(td => td.Value.Contains("mp4")).ToList();
                foreach (var td in tds)
                {
                    var selectedVideoUrl = td.Parent.Descendants("a").FirstOrDefault(a => a.Value.Contains(videoQuality));
                    if (selectedVideoUrl != null && selectedVideoUrl.Attribute("href") != null)
                    {
                        return selectedVideoUrl.Attribute("href").Value;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "ParseDownloadContent", null);
            }
            return string.Empty;
        }
    }
}
