/*
 * Contract for app menu data, both as a flat list and as a tree. Each form has a read-only
 * property and an asynchronous getter.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Domain = ZalveTo.Recruitment.Core.Domain;

namespace ZalveTo.Recruitment.Core.Services
{
    public interface IMenuService
    {
        List<Domain.MenuElement> MenuList { get; }
        List<Domain.MenuElement> MenuTree { get; }

        Task<List<Domain.MenuElement>> GetMenuList();
        Task<List<Domain.MenuElement>> GetMenuTree();
        /// <summary>
        /// Loads the tree without returning it, unlike GetMenuTree.
        /// </summary>
        Task LoadMenuTree();
        /// <summary>
        /// Turns a basic URL string into the video URL string, asynchronously.
        /// </summary>
        Task<string> ResolveVideoUrl(string basicUrl);
    }
}
