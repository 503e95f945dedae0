/*
 * An accordion of WizardSteps: one step is open at a time. Tapping a step's header opens it (or
 * closes it when it is the open one); with delegates asked, the open step must agree to close and
 * the new one to open. Hidden and removed steps are skipped. Steps keeps the declared order, so a
 * step's index matches its view model's place in the page's list.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using Xamarin.Forms;

namespace ZalveTo.Recruitment.Forms
{
    [ContentProperty(nameof(Steps))]
    public class WizardView : StackLayout
    {
        readonly List<WizardStep> _removed = new List<WizardStep>();

        public IList<WizardStep> Steps { get; } = new ObservableCollection<WizardStep>();

        public ShouldOpenStepDelegate ShouldOpenStepDelegate { get; set; }

        public ShouldCloseStepDelegate ShouldCloseStepDelegate { get; set; }

        /// <summary>Index of the open step, or -1.</summary>
        public int CurrentStep { get; private set; } = -1;

        public WizardView()
        {
            Spacing = 0;
            ((ObservableCollection<WizardStep>)Steps).CollectionChanged += (s, e) =>
            {
                foreach (WizardStep step in e.NewItems ?? new WizardStep[0])
                {
                    Children.Add(step.Button);
                    Children.Add(step.ContentView);
                    step.HeaderTapped += Step_HeaderTapped;
                }
            };
        }

        void Step_HeaderTapped(object sender, System.EventArgs e)
        {
            var index = Steps.IndexOf((WizardStep)sender);
            if (index == CurrentStep)
                CloseStep(true);
            else
                OpenStep(index, true);
        }

        public bool OpenStep(int index, bool askDelegates = true)
        {
            if (index < 0 || index >= Steps.Count || !IsAvailable(Steps[index]))
                return false;

            var previous = CurrentStep;
            if (previous != index && !CloseStep(askDelegates))
                return false;

            if (askDelegates && ShouldOpenStepDelegate != null && !ShouldOpenStepDelegate(this, index))
            {
                if (previous >= 0 && previous != index)
                    Show(previous);
                return false;
            }

            Show(index);
            return true;
        }

        public bool CloseStep(bool askDelegates = true)
        {
            if (CurrentStep < 0)
                return true;
            if (askDelegates && ShouldCloseStepDelegate != null && !ShouldCloseStepDelegate(this, CurrentStep))
            {
                Steps[CurrentStep].ContentView.IsVisible = true;
                return false;
            }

            Steps[CurrentStep].ContentView.IsVisible = false;
            CurrentStep = -1;
            return true;
        }

        public void SetStepVisible(WizardStep step, bool visible)
        {
            step.IsVisible = visible;
            if (!visible && CurrentStep >= 0 && Steps[CurrentStep] == step)
                CurrentStep = -1;
        }

        /// <summary>
        /// Lays the steps out again after a visibility change: the open step stays open (given
        /// step included), every other step's content is closed.
        /// </summary>
        public void RefreshSteps(WizardStep step, bool animated)
        {
            for (int i = 0; i < Steps.Count; i++)
                Steps[i].ContentView.IsVisible = i == CurrentStep && IsAvailable(Steps[i]);
        }

        public void RemoveStep(WizardStep step)
        {
            if (CurrentStep >= 0 && Steps[CurrentStep] == step)
                CloseStep(false);
            _removed.Add(step);
            Children.Remove(step.Button);
            Children.Remove(step.ContentView);
        }

        bool IsAvailable(WizardStep step) => step.IsVisible && !_removed.Contains(step);

        void Show(int index)
        {
            foreach (var s in Steps)
                s.ContentView.IsVisible = false;
            Steps[index].ContentView.IsVisible = true;
            CurrentStep = index;
        }
    }
}
