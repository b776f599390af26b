namespace Wallet
{
    /// <summary>
    /// Marks a view that a MvvmViewModel can be bound to.
    /// </summary>
    public interface MvvmView
    {
    }
}
