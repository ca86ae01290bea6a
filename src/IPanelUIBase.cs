/// <summary>
/// A panel that MainUI shows and hides: Skip* when another panel covers it or it opens on top,
/// Back* when the player goes back to it or leaves it.
/// </summary>
public interface IPanelUIBase
{
    void SkipShow();
    void SkipHide();
    void BackShow();
    void BackHide();
}
