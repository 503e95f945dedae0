/*
 * One step of a WizardView: a header button (title and state icon) and the step's content view,
 * which shows only while the step is open. The WizardView lays both out itself, so a step view's
 * Parent.Parent.Parent is the page holding the wizard. The step's visibility is handed to its view
 * model's IsStepVisible, so a hidden step is skipped when the steps are validated and saved.
 */
using System;
using Xamarin.Forms;

namespace ZalveTo.Recruitment.Forms
{
    public class WizardStep
    {
        bool _isVisible = true;

        public WizardStepButton Button { get; } = new WizardStepButton { Icon = "ico_arrow_bottom" };

        public ContentView ContentView { get; } = new ContentView { IsVisible = false };

        public string Title
        {
            get => Button.Text;
            set => Button.Text = value;
        }

        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                _isVisible = value;
                Button.IsVisible = value;
                if (!value)
                    ContentView.IsVisible = false;
                ApplyVisibility();
            }
        }

        internal event EventHandler HeaderTapped;

        public WizardStep()
        {
            Button.Clicked += (s, e) => HeaderTapped?.Invoke(this, e);
            ContentView.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(ContentView.Content))
                    ApplyVisibility();
            };
        }

        void ApplyVisibility()
        {
            if ((ContentView.Content as TNContentView)?.ViewModel is IWizardStep step)
                step.IsStepVisible = _isVisible;
        }
    }

    /// <summary>
    /// The header button of a step; Icon names the image shown beside the title.
    /// </summary>
    public class WizardStepButton : Button
    {
        string _icon;

        public string Icon
        {
            get => _icon;
            set
            {
                _icon = value;
                ImageSource = string.IsNullOrEmpty(value) ? null : ImageSource.FromFile(value + ".png");
            }
        }
    }
}
