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
            SingletonBehavior<InGameManager>.RegisterInstanceSet(OnGameChanged);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            SingletonBehavior<InGameManager>.UnregisterInstanceSet(OnGameChanged);
        }

        private void OnGameChanged(InGameManager game)
        {
            if (!game)
                Hide();
        }
    }
}
