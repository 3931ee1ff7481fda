/// <summary>
/// Names of the menus MenuManager opens; the name string is matched with MenuEntry.Name.
/// </summary>
public class MenuController
{
  public enum MenuNames
  {
    MainMenu,
    PostGameMenu
  }
}
