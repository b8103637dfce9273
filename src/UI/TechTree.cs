namespace UI
{
    /// <summary>
    /// The research window.
    /// </summary>
    public class TechTree : Window<TechTree>
    {
    }
}
