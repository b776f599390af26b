/*
 * Callbacks an introduction screen exposes for loaded data, labels and gestures.
 */
namespace Wallet.Scenes.Introduction
{
    public interface IntroductionView : MvvmView
    {
        void HandleDataLoaded();
        void UpdateTopUILabels();
        void HandleCellGesture();
    }
}
