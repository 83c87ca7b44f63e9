// Stands in for the phone's screen and the fingers on it: once the app has nothing more to do, it prints the page
// on top (PageReader) and the open dialog; it reads a command a line (from a person or a script; the end of the
// input quits) and does it through the app's own handlers on the UI thread.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using Skeleton.Mobile.Fenrilor.Host.Forms;
using Skeleton.Mobile.Fenrilor.Host.Net;
using Skeleton.Mobile.Fenrilor.Host.Phone;
using Skeleton.Mobile.Framework.Controls.Forms.Map;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.Host.Screen
{
    public class TextScreen
    {
        public const string Help = "Commands: tap N, type N text, pick N item, menu, back, answer N [text], reminders, js ACTION [ARGS], quit";

        /// <summary>
        /// How long the app must stay without work, and how near a timer may be, for it to count as idle.
        /// </summary>
        private static readonly TimeSpan Quiet = TimeSpan.FromMilliseconds(600);
        private static readonly TimeSpan TimerNear = TimeSpan.FromSeconds(1);
        private static readonly TimeSpan MaxWait = TimeSpan.FromSeconds(60);
        private static readonly ConditionalWeakTable<Page, object> watched = new ConditionalWeakTable<Page, object>();

        /// <summary>
        /// The runtime's timer queues, which hold what Task.Delay and the System.Threading and System.Timers timers
        /// wait for, and what their timers tell of when they fire.
        /// </summary>
        private const BindingFlags Inner = BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private static readonly Type TimerQueue = typeof(Timer).Assembly.GetType("System.Threading.TimerQueue");
        private static readonly Type TimerQueueTimer = typeof(Timer).Assembly.GetType("System.Threading.TimerQueueTimer");
        private static readonly PropertyInfo TickCount = TimerQueue.GetProperty("TickCount64", Inner);
        private static readonly PropertyInfo Queues = TimerQueue.GetProperty("Instances", Inner);
        private static readonly PropertyInfo QueueLock = TimerQueue.GetProperty("SharedLock", Inner);
        private static readonly MethodInfo QueueTimers = TimerQueue.GetMethod("GetTimersForDebugger", Inner);
        private static readonly FieldInfo Period = TimerQueueTimer.GetField("_period", Inner);
        private static readonly FieldInfo Start = TimerQueueTimer.GetField("_startTicks", Inner);
        private static readonly FieldInfo Due = TimerQueueTimer.GetField("_dueTime", Inner);

        private readonly UiThread ui;
        private readonly HostPlatform platform;
        private readonly Dialogs dialogs;
        private readonly TextWriter output;
        private IList<Line> lines = new List<Line>();
        private volatile bool closed;

        public TextScreen(UiThread ui, HostPlatform platform, Dialogs dialogs, TextWriter output)
        {
            this.ui = ui;
            this.platform = platform;
            this.dialogs = dialogs;
            this.output = output;
            platform.PageShown += Attach;
        }

        /// <summary>
        /// The commands the app's part of the host adds for its own stand-ins: given the page on top and the rest
        /// of the command, what to print.
        /// </summary>
        public static Dictionary<string, Func<Page, string, string>> Commands { get; } = new Dictionary<string, Func<Page, string, string>>();

        /// <summary>
        /// Shows the screen, then does each command; echo repeats the commands read from a script. Ends with
        /// quit, the end of the input or the app closed by back, when the app goes to sleep.
        /// </summary>
        public void Run(TextReader input, bool echo)
        {
            output.WriteLine(Help);
            Show();
            string command;
            while (!closed && (command = input.ReadLine()) != null)
            {
                command = command.Trim();
                if (command.Length == 0)
                {
                    continue;
                }
                if (echo)
                {
                    output.WriteLine("> " + command);
                }
                if (command == "quit")
                {
                    break;
                }
                string answer;
                try
                {
                    answer = Do(command);
                }
                catch (Exception e) when (e is ArgumentException || e is FormatException || e is OverflowException)
                {
                    answer = e.Message;
                }
                if (answer != null)
                {
                    output.WriteLine(answer);
                }
                else
                {
                    Show();
                }
            }
            if (closed)
            {
                output.WriteLine("Back on the first page has closed the app.");
            }
            ui.Post(_ => platform.Application?.SendSleep(), null);
            WaitIdle();
        }

        /// <summary>
        /// Does a command; gives what to print instead of the screen, or null when the screen is to be shown.
        /// </summary>
        private string Do(string command)
        {
            string[] parts = command.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            string rest = command.Substring(parts[0].Length).Trim();
            // A dialog is modal: until it is answered, nothing beneath it takes a finger.
            PendingDialog open = dialogs.Open.LastOrDefault();
            if (open != null && parts[0] != "answer")
            {
                return "The dialog waits for an answer (answer N).\n" + open;
            }
            switch (parts[0])
            {
                case "tap":
                    Action tap = Numbered(parts).Tap ?? throw new ArgumentException($"{parts[1]} can't be tapped.");
                    ui.Post(_ => tap(), null);
                    return null;
                case "type":
                    Func<string, Action> type = Numbered(parts).Type ?? throw new ArgumentException($"{parts[1]} can't be typed into.");
                    ui.Post(_ => type(parts.Length > 2 ? parts[2] : string.Empty)(), null);
                    return null;
                case "pick":
                    Func<string, Action> pick = Numbered(parts).Pick ?? throw new ArgumentException($"{parts[1]} can't be picked from.");
                    Action change = null;
                    ui.Send(_ => change = pick(parts.Length > 2 ? parts[2] : string.Empty), null);
                    ui.Post(_ => change(), null);
                    return null;
                case "menu":
                    FlyoutPage flyoutPage = null;
                    ui.Send(_ => flyoutPage = platform.ShownPages().OfType<FlyoutPage>().LastOrDefault(), null);
                    if (flyoutPage == null)
                    {
                        return "This page has no menu.";
                    }
                    ui.Post(_ => flyoutPage.IsPresented = true, null);
                    return null;
                case "back":
                    ui.Post(_ => closed = !platform.BackButtonPressed(), null);
                    return null;
                case "answer":
                    PendingDialog dialog = dialogs.Open.LastOrDefault() ?? throw new ArgumentException("No dialog is open.");
                    int button = Number(parts) - 1;
                    if (button < 0 || button >= dialog.Buttons.Count)
                    {
                        return $"The dialog has no button {parts[1]}.";
                    }
                    if (parts.Length > 2)
                    {
                        dialog.Entry = parts[2];
                    }
                    ui.Post(_ => dialogs.Answer(button), null);
                    return null;
                default:
                    if (Commands.TryGetValue(parts[0], out Func<Page, string, string> extra))
                    {
                        Page page = null;
                        ui.Send(_ => page = platform.ShownPages().LastOrDefault(), null);
                        return extra(page, rest);
                    }
                    return "Unknown command. " + Help;
            }
        }

        private Line Numbered(string[] parts)
        {
            int number = Number(parts);
            if (number < 1 || number >= lines.Count)
            {
                throw new ArgumentException($"The screen has no {number}.");
            }
            return lines[number];
        }

        private static int Number(string[] parts)
        {
            if (parts.Length < 2 || !int.TryParse(parts[1], out int number))
            {
                throw new ArgumentException($"{parts[0]} needs a number.");
            }
            return number;
        }

        /// <summary>
        /// Reads the screen once the app is idle, again while reading it set something off, and prints it: the
        /// first line is the title, the others are numbered.
        /// </summary>
        private void Show()
        {
            bool changed = true;
            for (int i = 0; changed && i < 10; i++)
            {
                WaitIdle();
                if (closed)
                {
                    return;
                }
                IList<Line> read = null;
                ui.Send(_ => read = PageReader.Read(platform, out changed), null);
                lines = read;
            }
            for (int i = 0; i < lines.Count; i++)
            {
                output.WriteLine(i == 0 ? lines[i].Text : $"{new string(' ', 2 * lines[i].Indent)}{i,3}) {lines[i].Text}");
            }
            PendingDialog dialog = dialogs.Open.LastOrDefault();
            if (dialog != null)
            {
                output.WriteLine(dialog);
            }
        }

        /// <summary>
        /// Waits until the UI thread has nothing posted, no web call is waiting, no timer is near (the Forms
        /// timers, the app's pauses and delayed actions, all waiting in the runtime's timer queues) and the thread pool has been still, for the quiet time
        /// together.
        /// </summary>
        public void WaitIdle()
        {
            var quiet = Stopwatch.StartNew();
            var all = Stopwatch.StartNew();
            long completed = ThreadPool.CompletedWorkItemCount;
            while (quiet.Elapsed < Quiet && all.Elapsed < MaxWait)
            {
                Thread.Sleep(20);
                long nowCompleted = ThreadPool.CompletedWorkItemCount;
                if (!ui.IsIdle || ServerHandler.InFlight > 0 || DelayDueWithin(TimerNear) || ThreadPool.PendingWorkItemCount > 0 || nowCompleted != completed)
                {
                    quiet.Restart();
                }
                completed = nowCompleted;
            }
        }

        /// <summary>
        /// A timer of the runtime's that fires once (a Task.Delay, a Forms timer's interval, a System.Timers timer
        /// without AutoReset) fires within the time given: the app awaits a pause or a timer, or a delayed action
        /// waits to run.
        /// </summary>
        private static bool DelayDueWithin(TimeSpan time)
        {
            long near = (long)TickCount.GetValue(null) + (long)time.TotalMilliseconds;
            foreach (object queue in (Array)Queues.GetValue(null))
            {
                using (((Lock)QueueLock.GetValue(queue)).EnterScope())
                {
                    foreach (object timer in (System.Collections.IEnumerable)QueueTimers.Invoke(queue, null))
                    {
                        if ((uint)Period.GetValue(timer) == uint.MaxValue && (long)Start.GetValue(timer) + (uint)Due.GetValue(timer) <= near)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// As the renderers attach to a page's views: its web views load and its maps get their control, now and
        /// as views are added to it.
        /// </summary>
        private static void Attach(Page page)
        {
            AttachViews(page);
            if (page is ContentPage && !watched.TryGetValue(page, out _))
            {
                watched.Add(page, null);
                page.DescendantAdded += (sender, e) => AttachViews(e.Element);
            }
        }

        private static void AttachViews(Element element)
        {
            switch (element)
            {
                case WebView webView:
                    WebViewRenderer.Attach(webView);
                    break;
                case SkeletonMap map:
                    MapControl.Attach(map);
                    break;
            }
            foreach (Element child in ((IElementController)element).LogicalChildren.Where(c => !(c is Page)))
            {
                AttachViews(child);
            }
        }
    }
}
