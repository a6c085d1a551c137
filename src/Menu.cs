using UnityEngine;
using UnityEngine.UI;
using Unity.Netcode;

/// <summary>
/// Base for menus that chain through parentMenu and subMenu and slide by grid cell widths when
/// toggled.
/// </summary>
public abstract class Menu : NetworkBehaviour
{
    [SerializeField]
    protected Menu parentMenu = null;

    [SerializeField] 
    protected Menu subMenu = null;
    
    /// <summary>
    /// Read from the parent: when true, the parent slides along with a submenu opening or closing.
    /// </summary>
    [SerializeField, Tooltip("True if this menu should be repositioned when its submenu is opened or closed.")] 
    private bool moveOnToggleSubmenu = false;
    [SerializeField, Tooltip("The direction this menu moves when it's opened.")] 
    private Vector2 moveDirection = Vector2.left;
    private GridLayoutGroup gridLayoutGroup = null;

    /// <summary>
    /// Returning early on an active menu stops the slide being applied twice.
    /// </summary>
    public virtual void Open()
    {
        // If the menu is already active, don't continue.
        if (gameObject.activeSelf)
        {
            return;
        }
            
        ToggleState(true);
    }

    public virtual void Close()
    {
        // If the menu has a submenu, check if it's open and, if so, close it.
        if (subMenu && subMenu.gameObject.activeInHierarchy)
        {
            subMenu.Close();
        }

        ToggleState(false);
    }

    protected virtual void Awake()
    {
        if (!gridLayoutGroup)
        {
            // Searches inactive children too, since the grid may be hidden when Awake runs.
            gridLayoutGroup = GetComponentInChildren<GridLayoutGroup>(true);
        }
    }

    protected virtual void Start()
    {
        
    }
    protected virtual void Update()
    {
        
    }

    protected virtual void OnDestroy()
    {
        
    }
    
    /// <summary>
    /// Toggles the menu's visibility based upon the state being passed into it. Also handles opening the correct
    /// parent menus and moving the menu into the right position depending on its visibility.
    /// </summary>
    /// <param name="enabled">Whether to toggle this menu on or off.</param>
    private void ToggleState(bool enabled)
    {
        // Make sure the parent menu stays open if this is a submenu.
        if (enabled && parentMenu && !parentMenu.gameObject.activeSelf)
        {
            // The parent opens before this menu is activated, so its own slide happens first.
            parentMenu.Open();
        }

        // Make sure the menu's visibility gets toggled.
        gameObject.SetActive(enabled);

        // If the gridLayoutGroup doesn't exist, for some reason, don't try to move the menu.
        if (!gridLayoutGroup)
        {
            // Without a grid, the menu is only shown or hidden and never moved.
            return;
        }

        // If this is true, we have a parent menu and it is meant to get moved.
        Vector2 direction;
        float distance;
        if (parentMenu && parentMenu.moveOnToggleSubmenu)
        {
            direction = enabled ? parentMenu.moveDirection : -parentMenu.moveDirection;
            distance = gridLayoutGroup.cellSize.x;
            MoveMenu(parentMenu, direction, distance, 0);
        }

        // Move this menu into the right place on the screen.
        direction = enabled ? moveDirection : -moveDirection;
        distance = gridLayoutGroup.cellSize.x;
        MoveMenu(this, direction, distance, 0);
    }

    /// <summary>
    /// Moves a menu in any direction by a set amount.
    /// </summary>
    /// <param name="menu">The menu to move.</param>
    /// <param name="direction">The direction to move in.</param>
    /// <param name="distance">The distance to move.</param>
    /// <param name="padding">The padding, if any, of the GridLayoutGroup.</param>
    private void MoveMenu(Menu menu, Vector3 direction, float distance, int padding)
    {
        // Start by removing the empty space on the right hand side that the grid layout group might have.
        menu.gridLayoutGroup.padding.right = padding;
            
        // Move it away from its current position.
        menu.gridLayoutGroup.transform.position += direction.normalized * ParentMenuCount(0) * distance;
    }

    /// <summary>
    /// Calculates the number of parent menus that the menu at the bottom of the hierarchy has.
    /// </summary>
    /// <param name="count">The current count.</param>
    /// <returns>The amount of parent menus the initial menu has.</returns>
    private int ParentMenuCount(int count)
    {   
        if (parentMenu)
        {
            return parentMenu.ParentMenuCount(count + 1);
        }

        return count;
    }

}
