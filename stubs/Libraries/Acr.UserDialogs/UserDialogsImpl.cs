// Stands in for Acr.UserDialogs's platform implementation: keeps the dialog on screen, the queue behind it, the loading text and recent toasts for the phone to show and answer.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public class PendingDialog
    {
        private readonly Action<int> _answered;

        internal PendingDialog(string kind, string title, string message, IList<string> buttons, Action<int> answered)
        {
            Kind = kind; Title = title; Message = message; Buttons = buttons.ToList(); _answered = answered;
        }

        public string Kind { get; }      // "Alert", "Confirm" or "ActionSheet"
        public string Title { get; }
        public string Message { get; }
        public IReadOnlyList<string> Buttons { get; }

        // Completes the dialog with the button whose text matches (without case), runs its action and shows the next queued one.
        public void Answer(string button)
        {
            int index = Buttons.ToList().FindIndex(b => string.Equals(b, button, StringComparison.OrdinalIgnoreCase));
            if (index < 0)
                throw new ArgumentException($"No button \"{button}\"; the buttons are: {string.Join(", ", Buttons)}");
            if (UserDialogsImpl.Remove(this))
                _answered?.Invoke(index);
        }
    }

    public class UserDialogsImpl : IUserDialogs
    {
        private static readonly object Gate = new object();
        private static readonly Queue<PendingDialog> Queue = new Queue<PendingDialog>();

        public static event Action Changed;
        public static string Loading { get; private set; }          // null while hidden
        public static PendingDialog Current { get; private set; }
        public static List<string> Toasts { get; } = new List<string>();  // lock it while reading and clearing

        public IDisposable Alert(string message, string title = null, string okText = null)
            => Show(new PendingDialog("Alert", title, message, new[] { okText ?? "Ok" }, null));

        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null)
        {
            var done = new TaskCompletionSource<bool>();
            Show(new PendingDialog("Confirm", title, message, new[] { okText ?? "Ok", cancelText ?? "Cancel" },
                index => done.TrySetResult(index == 0)));
            return done.Task;
        }

        public IDisposable ActionSheet(ActionSheetConfig config)
        {
            var options = config.Options.ToList();
            return Show(new PendingDialog("ActionSheet", config.Title, null, options.Select(o => o.Text).ToList(),
                index => options[index].Action?.Invoke()));
        }

        public IDisposable Toast(ToastConfig config)
        {
            lock (Toasts)
                Toasts.Add(config.Message);
            Changed?.Invoke();
            // Disposing the returned handle does nothing here, so the toast is not taken down
            // early, whereas the library's handle dismisses the toast.
            return new Disposer(null);
        }

        /// <summary>
        /// Nothing is drawn and maskType is ignored; only the title is stored for the phone to
        /// show, where the library puts up a loading overlay whose mask follows maskType.
        /// </summary>
        public void ShowLoading(string title = null, MaskType? maskType = null)
        {
            Loading = title ?? "";
            Changed?.Invoke();
        }

        public void HideLoading()
        {
            Loading = null;
            Changed?.Invoke();
        }

        private static IDisposable Show(PendingDialog dialog)
        {
            lock (Gate)
            {
                if (Current == null)
                    Current = dialog;
                else
                    Queue.Enqueue(dialog);
            }
            Changed?.Invoke();
            return new Disposer(() => Remove(dialog));
        }

        // Takes the dialog off the screen or out of the queue; false when it was already gone.
        internal static bool Remove(PendingDialog dialog)
        {
            lock (Gate)
            {
                if (Current == dialog)
                    Current = Queue.Count > 0 ? Queue.Dequeue() : null;
                else if (Queue.Contains(dialog))
                {
                    var rest = Queue.Where(d => d != dialog).ToList();
                    Queue.Clear();
                    rest.ForEach(Queue.Enqueue);
                }
                else
                    return false;
            }
            Changed?.Invoke();
            return true;
        }

        private sealed class Disposer : IDisposable
        {
            private Action _action;
            public Disposer(Action action) { _action = action; }
            public void Dispose() { _action?.Invoke(); _action = null; }
        }
    }
}
