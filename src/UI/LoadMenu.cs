namespace UI
{
    public enum LoadMenuMode
    {
        Load,
        Save,
    }

    /// <summary>
    /// The save list window, opened for loading or for saving.
    /// </summary>
    public class LoadMenu : Window<LoadMenu>
    {
        public LoadMenuMode Mode { get; private set; }

        public void Show(LoadMenuMode mode)
        {
            // The rows read Mode in OnEnable, so Mode is set first and an open menu is closed and
            // reopened to re-enable them.
            Mode = mode;
            Hide();
            Show();
        }
    }
}
