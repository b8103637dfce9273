namespace UI
{
    /// <summary>
    /// The in-game menu, toggled with Escape.
    /// </summary>
    public class PauseMenu : Window<PauseMenu>
    {
    }
}
