/*
 * One entry of the recruitment menu as the server lists it. IsExternalHtml, VideoUrl and Items are
 * filled in by the app.
 */
using System.Collections.Generic;

namespace ZalveTo.Recruitment.Core.Domain
{
    public class MenuElement
    {
        public int MenuId { get; set; }
        public int ParentMenuId { get; set; }
        public string MenuItem { get; set; }
        public string MenuUrl { get; set; }
        public string MenuThumbNail { get; set; }
        public bool IsVideo { get; set; }
        public bool IsExternalHtml { get; set; }
        public string VideoUrl { get; set; }
        public List<MenuElement> Items { get; set; }
    }
}
