using Skeleton.Mobile.Framework.Data.Manager;
using Skeleton.Mobile.Framework.Data.Models.Exceptions;

namespace Skeleton.Mobile.Framework.Controls.Assistant
{
    /// <summary>
    /// Rozhraní pro Assistant pages.
    /// </summary>
    public interface IBackgroundPage
    {
        /// <summary>
        /// Zda je backgroundWorking zapnut.
        /// </summary>
        /// <param name="isInBackgroundWorking"></param>
        void SetBackgroundWorking(bool isInBackgroundWorking, string loadingText = "");

        /// <summary>
        /// Stránka je aktivní.
        /// </summary>
        bool IsActive { get; }

        /// <summary>
        /// Zresetuje všechny progresy na stránce
        /// </summary>
        void ResetAllProgressReport();

        /// <summary>
        /// Zavře stránku
        /// </summary>
        void ClosePage();
    }

    /// <summary>
    /// A page implementing this is told when an error dialog closes, before ErrorMessageClosed
    /// fires.
    /// </summary>
    public interface IErrorDialogListener
    {
        void OnErrorDialogClosed();
    }

    /// <summary>
    /// Rozhraní, které můze implementovat třída odovědná za vytvoření Assistanta.
    /// </summary>
    public interface IManagerAssistantFactory
    {
        /// <summary>
        /// Vytvoří <see cref="AbsManagerAssistant"/>.
        /// </summary>
        /// <param name="page"><see cref="IBackgroundPage"/>.</param>
        /// <param name="manager"><see cref="IManager"/>.</param>
        /// <param name="startPageBackgroundWorking">Pokud se má na stránce spustit práce na pozadí - true.</param>
        /// <returns><see cref="AbsManagerAssistant"/>.</returns>
        AbsManagerAssistant CreateManagerAssistant(IBackgroundPage page, AbsManager manager, string loadingText, bool startPageBackgroundWorking = true, bool finishAfterError = false,
            bool showDialogAfterError = true, bool showDialogAfterNetworkError = true);

        /// <summary>
        /// Members a creating class exposes alongside assistant creation; their use is left to the
        /// implementer.
        /// </summary>
        string ApplicationID { get; }

        string DatabaseName { get; }

        /// <summary>
        /// Potvrdí aktuální transakci
        /// </summary>
        void CommitConnectionCache();
    }
}
