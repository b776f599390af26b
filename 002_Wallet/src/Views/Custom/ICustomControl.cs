/*
 * Describes a control identified by control and page ids, with a style class set at run time.
 */
namespace Wallet.Views.Custom
{
    public interface ICustomControl
    {
        string ControlId { get; set; }
        /// <summary>
        /// Getter only, so the type of a control cannot be reassigned through this interface.
        /// </summary>
        string ControlType { get; }
        string PageId { get; set; }
        string RunTimeStyleClass { get; set; }
    }
}
