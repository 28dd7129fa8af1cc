/*
 * Navigation helpers for Xamarin.Forms pages. One returns to the root SideMenuPage with its menu
 * closed; the other trims the stack down to side menu pages and pages of the top page's type.
 */
namespace AquaMaster.App.Logic
{
    using AquaMaster.App.Visuals.Pages;
    using System.Linq;
    using Xamarin.Forms;

    public static class PageExtensions
    {
        /// <summary>
        /// Goes back to the side menu page at the root of the stack and shows its detail, the
        /// shell, with the menu closed.
        /// </summary>
        public static async void GoToShell(this Page page)
        {
            // Because this is async void, the caller resumes at this await and cannot observe
            // exceptions thrown by the pop.
            await page.Navigation.PopToRootAsync();
            if (page.Navigation.NavigationStack.FirstOrDefault() is SideMenuPage sideMenu)
            {
                sideMenu.IsPresented = false;
            }
        }

        public static void ClearStack(this Page page)
        {
            if (page == null)
            {
                return;
            }

            var navigationStack = page.Navigation.NavigationStack;
            var lastPageInStack = page.Navigation.NavigationStack.LastOrDefault();
            var lastPageInStackType = lastPageInStack == null ? typeof(SideMenuPage) : lastPageInStack.GetType();
            // SideMenuPage instances and every page of the top page's type are kept; for example,
            // [SideMenu, List, Detail, Edit] becomes [SideMenu, Edit]. Walking from the end means
            // a removal never shifts an index still to be visited.
            for (int i = navigationStack.Count - 1; i >= 0; i--)
            {
                if (navigationStack[i].GetType() != typeof(SideMenuPage) &&
                    navigationStack[i].GetType() != lastPageInStackType)
                {
                    page.Navigation.RemovePage(navigationStack[i]);
                }
            }
        }
    }
}
