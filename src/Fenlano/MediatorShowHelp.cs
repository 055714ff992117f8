using System;

namespace Fenlano
{
    /// <summary>
    /// Shows the paged help window from its first page and calls back once it closes, either from
    /// OK on the last page or through the window's close button. From the help button the window
    /// grows out of that button; as the tutorial, each page shown is logged to the onboarding
    /// funnel as "Help N".
    /// </summary>
    public class MediatorShowHelp : BaseMediator
    {
        public enum ShowSource
        {
            ButtonHelp,
            Tutorial
        }

        private SharedData shared;
        private ShowSource source;
        private Action OnClosed;
        private HelpGameplayWindow window;
        private int currentPage;

        public MediatorShowHelp(SharedData shared, ShowSource source, Action OnClosed) : base(shared.mediatorManager)
        {
            this.shared = shared;
            this.source = source;
            this.OnClosed = OnClosed;
            window = shared.menuUI.helpGameplayWindow;

            if (source == ShowSource.ButtonHelp)
            {
                window.SetScreenPointForTransition(shared.UI.mainUICamera.WorldToScreenPoint(shared.UI.buttonHelp.rectTransform.position));
            }
            else
            {
                window.ResetScreenPointForTransition();
            }

            window.SetListeners(Window_OnOk);
            window.OnWindowClose += Close;
            window.Show();
            ShowPage(0, true);
        }

        private void ShowPage(int page, bool instant)
        {
            currentPage = page;
            window.GoToPage(page, instant);

            if (source == ShowSource.Tutorial)
            {
                shared.analyticsController.AnalyticsOnboarding.LogAction(OnboardingActionType.AutoHelp, page + 1);
            }
        }

        /// <summary>
        /// The window does not hide on OK, so this pages on and hides it after the last page.
        /// </summary>
        private void Window_OnOk()
        {
            if (currentPage < window.helpImages.Length - 1)
            {
                ShowPage(currentPage + 1, false);
            }
            else
            {
                window.Hide();
                Close();
            }
        }

        private void Close()
        {
            window.SetListeners(null);
            window.OnWindowClose -= Close;
            DestroyMediator();

            if (OnClosed != null)
            {
                OnClosed();
            }
        }
    }
}
