/*
 * Plain data for a tappable navigation entry: its title plus the command to run, and the parameter
 * to pass, when it is tapped.
 */
using System.Windows.Input;

namespace ZalveTo.Recruitment.ViewModels {
    public class NavigationItem {
        public string Title {
            get;
            set;
        }
        public ICommand TapCommand {
            get;
            set;
        }
        public object CommandParameter {
            get;
            set;
        }
    }
}
