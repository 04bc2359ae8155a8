/*
 * Switches panels within one menu group: menuButtons holds the panels and MenuTabButtons the
 * matching tabs. SetActiveMenu hides the current panel, shows the new one, shifts the two tabs and
 * remembers the previous id for GoBack. Every instance is registered in a static dictionary keyed
 * by ParentMenu, so the Root instance can read the current tab of whichever top-level menu it
 * selects. Each real change raises Ev_MenuTabChanged. A sub-menu passes its own ParentMenu and tab
 * id. Root passes the new SelectedTopMenu and that menu's tab, or -1 when no instance is
 * registered for it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace VH
{
    public class SwitchMenu : MonoBehaviour
    {
        [SerializeField] TopLevelMenu ParentMenu;
        [SerializeField] GameObject[] menuButtons;
        [SerializeField] GameObject[] MenuTabButtons;

        const int defaultMenuId = 0;
        const float pullTabDistance = 0.5f;
        /// <summary>
        /// -1 means no panel is shown yet, so the first SetActiveMenu has nothing to hide or lower.
        /// </summary>
        int selectedMenuId = -1;
        int prevMenuId = -2;

        static readonly Dictionary<TopLevelMenu, SwitchMenu> instances_ = new();

        private static void FindAllInstances()
        {
            // Only the first Awake fills the dictionary, including inactive instances. Each
            // ParentMenu must be unique, because Dictionary.Add throws on a duplicate key.
            if (instances_.Count != 0) return;
            foreach (SwitchMenu instance in FindObjectsByType<SwitchMenu>(FindObjectsInactive.Include, FindObjectsSortMode.None))
            {
                instances_.Add(instance.ParentMenu, instance);
            }
        }

        static public TopLevelMenu SelectedTopMenu { get; private set; } = TopLevelMenu.Welcome;
        static public event Action<TopLevelMenu, int> Ev_MenuTabChanged;

        void Awake()
        {
            Initialize();
        }

        void Initialize()
        {
            FindAllInstances();
            HideAllMenus();
            SetActiveMenu(defaultMenuId);
        }

        void HideAllMenus()
        {
            for (int i = 0; i < menuButtons.Length; i++)
            {
                MenuSetActiveState(i, false);
            }
        }

        // just call it from button's on click event
        public void SetActiveMenu(int newMenuId)
        {
            if (!ValidateMenuId(newMenuId))
            {
                DebugUtilities.Log(string.Format("Menu id '{0}' is invalid, aborting menu change!", newMenuId));
                return;
            }

            // If the id is unchanged, the panel is hidden and shown again, and SetSelectedMenuId
            // then returns without moving tabs or raising the event.
            MenuSetActiveState(selectedMenuId, false);
            MenuSetActiveState(newMenuId, true);

            SetSelectedMenuId(newMenuId);
        }

        void MenuSetActiveState(int menuId, bool active)
        {
            // Negative ids such as the starting -1 are skipped silently, whereas ValidateMenuId
            // would log them.
            if (menuId < 0) return;

            GameObject menuObj = GetMenuObject(menuId);
            if (menuObj == null)
            {
                DebugUtilities.Log(string.Format("Menu object for '{0}' menu is null!", menuId));
                return;
            }

            menuObj.SetActive(active);
        }

        void SetSelectedMenuId(int menuId)
        {
            if (selectedMenuId == menuId) return;

            SetTabPositon(selectedMenuId, false);
            SetTabPositon(menuId, true);

            // After initialization prevMenuId is -1, so GoBack is rejected until a second menu has
            // been chosen. Later, GoBack alternates: after 0 then 2, GoBack shows 0, and a second
            // GoBack shows 2 again.
            prevMenuId = selectedMenuId;
            selectedMenuId = menuId;

            if (ParentMenu == TopLevelMenu.Root)
            {
                // The Root panel index is cast straight to TopLevelMenu, so the order of Root's
                // menuButtons must match the enum's numeric values.
                SelectedTopMenu = (TopLevelMenu)menuId;
                TopLevelMenuChanged();
                return;
            }

            InvokeTabChanged(ParentMenu, menuId);
        }

        void TopLevelMenuChanged()
        {
            int tabId = -1;
            if (instances_.TryGetValue(SelectedTopMenu, out SwitchMenu instance))
            {
                tabId = instance.selectedMenuId;
            }
            InvokeTabChanged(SelectedTopMenu, tabId);
        }

        void InvokeTabChanged(TopLevelMenu topMenu, int tabId)
        {
            Ev_MenuTabChanged?.Invoke(topMenu, tabId);
        }

        void SetTabPositon(int tabId, bool pullUp)
        {
            if (tabId < 0 || tabId >= MenuTabButtons.Length) return;

            GameObject TabBtnObj = MenuTabButtons[tabId];
            if (TabBtnObj == null) return;

            // Offsets are added to localPosition, so positions stay correct only because each
            // selected tab is later moved back by the opposite amount. Sub-menu tabs rise by 0.5
            // when selected and drop by 0.5 when deselected. Root tabs move -1.0 along x when
            // selected and +1.0 when deselected.
            float pullHeight = pullUp ? pullTabDistance : -pullTabDistance;
            Vector3 pullHeightVector3 = ParentMenu switch
            {
                TopLevelMenu.Root => new Vector3(pullHeight * -2, 0, 0),
                _ => new Vector3(0, pullHeight, 0),
            };

            TabBtnObj.transform.localPosition += pullHeightVector3;
        }

        GameObject GetMenuObject(int menuId)
        {
            if (!ValidateMenuId(menuId)) return null;
            return menuButtons[menuId];
        }

        bool ValidateMenuId(int menuId)
        {
            if (menuId < 0)
            {
                DebugUtilities.Log(string.Format("Requested menu id '{0}' is negative; menu id can't be negative!", menuId));
                return false;
            }
            if (menuId >= menuButtons.Length)
            {
                DebugUtilities.Log(string.Format("Requested menu id '{0}' is outside the valid range!", menuId));
                return false;
            }
            if (menuButtons[menuId] == null)
            {
                DebugUtilities.Log(string.Format("Requested menu for id '{0}' is null!", menuId));
                return false;
            }

            return true;
        }

        public void GoBack()
        {
            SetActiveMenu(prevMenuId);
        }
    }
}
