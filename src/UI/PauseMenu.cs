namespace UI
{
    /// <summary>
    /// The in-game menu, toggled with Escape; it hides when the game ends.
    /// </summary>
    public class PauseMenu : Window<PauseMenu>
    {
        protected override void Awake()
        {
            base.Awake();
            InGameManager.RegisterInstanceSet(OnGameChanged);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            InGameManager.UnregisterInstanceSet(OnGameChanged);
        }

        private void OnGameChanged(InGameManager game)
        {
            if (!game)
                Hide();
        }
    }
}
