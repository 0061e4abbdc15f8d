// The start: stand-in for the Android device and MainActivity. It sets up the platform stand-in,
// creates the real App, sends it its lifecycle and Appearing/Disappearing, shows its screen and
// alerts as text and runs a person's commands on the main thread.
using System.Globalization;
using System.Reflection;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace CyleFen.AndroidHost;

public sealed class Phone : IDisposable
{
    public const string Commands =
        "tap X | type NAME TEXT | pick NAME N | switch NAME on/off | row N | menu | back | wait S | quit";

    readonly Looper _looper = new();
    readonly int _idle;
    readonly List<AlertArguments> _alerts = new();
    List<(Element Element, string Line)> _items = new();
    readonly List<(ListView List, int Group, int Index, Cell Cell)> _rows = new();
    readonly Dictionary<Element, string> _names = new();
    Page _shown;
    bool _stopped;

    public App App { get; private set; }

    public bool Closed { get; private set; }

    /// <summary>Starts the app; after each command it settles once nothing has happened for idle ms.</summary>
    public Phone(string propertiesPath, int idle = 1000)
    {
        _idle = idle;
        _looper.AfterWork = SyncScreen;
        _looper.Invoke(() =>
        {
            Device.PlatformServices = new PlatformServices(_looper, () => Closed = true);
            Device.Info = new PhoneInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new SystemResources());
            DependencyService.RegisterSingleton<IDeserializer>(new PropertiesFile(propertiesPath));
            // Android's Xamarin.Forms platform answers this message by opening a dialog. Here the
            // alert is only queued and shown as a line of the screen. It is answered when a
            // command taps one of its button labels.
            MessagingCenter.Subscribe<Page, AlertArguments>(this, "Xamarin.SendAlert", (_, alert) => _alerts.Add(alert));
            App = new App();
            App.SendStart();
            return 0;
        });
        _looper.WaitIdle(_idle);
    }

    /// <summary>Runs one command as a person would, lets the app settle and returns the screen.</summary>
    public string Run(string command)
    {
        var words = command.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        var verb = words.FirstOrDefault() ?? "";
        var rest = words.Length > 1 ? words[1].Trim() : "";
        string note = null;
        if (verb == "quit")
        {
            Quit();
            return "(the app is closed)";
        }
        if (verb == "wait" && double.TryParse(rest, CultureInfo.InvariantCulture, out var seconds))
        {
            Thread.Sleep(TimeSpan.FromSeconds(seconds));
        }
        else if (verb != "")
        {
            note = _looper.Invoke(() => Execute(verb, rest));
        }
        _looper.WaitIdle(_idle);
        if (Closed)
        {
            Quit();
            return "(the app is closed)";
        }
        return note == null ? Screen() : note + Environment.NewLine + Screen();
    }

    /// <summary>The app goes to sleep, which saves its properties, and ends.</summary>
    public void Quit()
    {
        if (!_stopped && _looper.Crash == null)
        {
            var sleep = _looper.Invoke(() => App.SendSleepAsync());
            SpinWait.SpinUntil(() => sleep.IsCompleted || _looper.Crash != null);
        }
        Dispose();
    }

    public void Dispose()
    {
        if (_stopped)
        {
            return;
        }
        _stopped = Closed = true;
        MessagingCenter.Unsubscribe<Page, AlertArguments>(this, "Xamarin.SendAlert");
        _looper.Stop();
    }

    string Execute(string verb, string rest)
    {
        var (name, value) = rest.Split(' ', 2) is var parts && parts.Length == 2 ? (parts[0], parts[1]) : (rest, "");
        if (_alerts.Count > 0 && verb != "tap")
        {
            return "an alert is open: " + Buttons(_alerts[0]);
        }
        Look();
        switch (verb)
        {
            case "tap":
                return Tap(rest);
            case "type" when Find<InputView>(name) is { } input:
                // The whole text replaces the field's content in one assignment, so the field
                // raises a single TextChanged and never Completed. On Android, typing changes the
                // text a key at a time, and the done key raises Completed.
                input.Text = value;
                return null;
            case "pick" when Find<Picker>(name) is { } picker && int.TryParse(value, out var n) && n >= 1 && n <= picker.Items.Count:
                picker.SelectedIndex = n - 1;
                return null;
            case "switch" when Find<Switch>(name) is { } toggle && (value == "on" || value == "off"):
                toggle.IsToggled = value == "on";
                return null;
            case "row" when int.TryParse(rest, out var row) && row >= 1 && row <= _rows.Count:
                var (list, group, index, cell) = _rows[row - 1];
                if (group < 0)
                {
                    list.NotifyRowTapped(index, cell);
                }
                else
                {
                    list.NotifyRowTapped(group, index, cell);
                }
                return null;
            case "menu" when Chain(App.MainPage).OfType<FlyoutPage>().FirstOrDefault() is { } flyout:
                flyout.IsPresented = true;
                return null;
            case "back":
                Closed = !App.MainPage.SendBackButtonPressed();
                return null;
            case "type" or "pick" or "switch" or "row" or "menu":
                return $"nothing on the screen fits \"{verb} {rest}\"";
            default:
                return "commands: " + Commands;
        }
    }

    T Find<T>(string name) where T : VisualElement =>
        _items.Select(i => i.Element).OfType<T>().FirstOrDefault(e => e.IsEnabled && _names.GetValueOrDefault(e) == name);

    string Tap(string target)
    {
        if (_alerts.Count > 0)
        {
            var alert = _alerts[0];
            if (target != alert.Accept && target != alert.Cancel)
            {
                return "an alert is open: " + Buttons(alert);
            }
            _alerts.RemoveAt(0);
            alert.SetResult(target == alert.Accept);
            return null;
        }

        foreach (var (element, _) in _items)
        {
            var name = _names.GetValueOrDefault(element);
            switch (element)
            {
                case ToolbarItem item when item.Text == target || name == target:
                    ((IMenuItemController)item).Activate();
                    return null;
                case Button button when (button.Text == target || name == target) && button.IsEnabled:
                    button.SendClicked();
                    return null;
                case ImageButton button when (name == target || (button.Source as FileImageSource)?.File == target) && button.IsEnabled:
                    button.SendClicked();
                    return null;
                case View view when (view as Label)?.Text == target || name == target:
                    for (var e = view; e != null; e = e.Parent as View)
                    {
                        if (e.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is { } tap)
                        {
                            tap.SendTapped(e);
                            return null;
                        }
                    }
                    return $"\"{target}\" does not react to a tap";
            }
        }
        return $"nothing on the screen to tap named \"{target}\"";
    }

    static string Buttons(AlertArguments alert) =>
        string.Join(" ", new[] { alert.Accept, alert.Cancel }.Where(b => b != null).Select(b => $"[{b}]"));

    /// <summary>The screen: the title, an open alert, then every visible element in order.</summary>
    public string Screen() => _looper.Invoke(() =>
    {
        var page = Look();
        var screen = new StringBuilder();
        var titleView = NavigationPage.GetTitleView(page);
        screen.AppendLine($"== {(titleView != null ? Texts(titleView) : page.Title ?? page.GetType().Name)} ==");
        if (_alerts.Count > 0)
        {
            var alert = _alerts[0];
            screen.AppendLine($"!! {(string.IsNullOrEmpty(alert.Title) ? "" : alert.Title + ": ")}{alert.Message} {Buttons(alert)}");
        }
        foreach (var (_, line) in _items)
        {
            screen.AppendLine(line);
        }
        return screen.ToString().TrimEnd();
    });

    /// <summary>Finds what is on the screen: the flyout menu when it is open, else the shown page.</summary>
    Page Look()
    {
        _items.Clear();
        _rows.Clear();
        _names.Clear();
        foreach (var page in Chain(App.MainPage))
        {
            foreach (var field in page.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
            {
                if (field.GetValue(page) is Element element)
                {
                    _names[element] = field.Name;
                }
            }
        }
        if (Chain(App.MainPage).OfType<FlyoutPage>().FirstOrDefault() is { IsPresented: true } flyout)
        {
            Walk(flyout.Flyout);
            return flyout.Flyout;
        }
        var shown = Leaf(App.MainPage);
        foreach (var item in shown.ToolbarItems)
        {
            _items.Add((item, $"[toolbar {item.Text}]"));
        }
        Walk(shown);
        return shown;
    }

    void Walk(Element element)
    {
        if (element is VisualElement { IsVisible: false })
        {
            return;
        }
        var name = _names.GetValueOrDefault(element);
        var state = element is VisualElement { IsEnabled: false } ? ", disabled" : "";
        switch (element)
        {
            case Label label:
                if (!string.IsNullOrEmpty(label.Text))
                {
                    _items.Add((label, label.Text));
                }
                return;
            case InputView input:
                var text = input is Entry { IsPassword: true } ? new string('•', input.Text?.Length ?? 0) : input.Text;
                _items.Add((input, $"[{(input is Editor ? "editor" : "entry")} {name}{state}] {text}"));
                return;
            case Switch toggle:
                _items.Add((toggle, $"[switch {name}{state}] {(toggle.IsToggled ? "on" : "off")}"));
                return;
            case Picker picker:
                var items = string.Join("  ", picker.Items.Select((item, i) => $"{i + 1}) {item}"));
                var chosen = picker.SelectedIndex >= 0 ? $"  chosen: {picker.Items[picker.SelectedIndex]}" : "";
                _items.Add((picker, $"[picker {name}{state}] {picker.Title}: {items}{chosen}"));
                return;
            case Button button:
                _items.Add((button, $"[button {button.Text ?? name}{state}]"));
                return;
            case ImageButton button:
                _items.Add((button, $"[button {name ?? (button.Source as FileImageSource)?.File}{state}]"));
                return;
            case Image image:
                if (name != null)
                {
                    _items.Add((image, $"[image {name}]"));
                }
                return;
            case ActivityIndicator indicator:
                if (indicator.IsRunning)
                {
                    _items.Add((indicator, "[loading]"));
                }
                return;
            case ListView list:
                WalkList(list);
                return;
        }
        foreach (var child in ((IElementController)element).LogicalChildren)
        {
            Walk(child);
        }
    }

    /// <summary>
    /// The header, the rows numbered from 1 (grouped with their headers, a row's own background
    /// shown), the footer.
    /// </summary>
    void WalkList(ListView list)
    {
        if (list.Header is View header)
        {
            Walk(header);
        }
        var rows = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
        if (list.IsGroupingEnabled)
        {
            for (var g = 0; g < rows.Count; g++)
            {
                var group = rows.GetGroup(g);
                _items.Add((group.HeaderContent, "-- " + Texts(group.HeaderContent)));
                for (var i = 0; i < group.Count; i++)
                {
                    AddRow(list, g, i, group[i]);
                }
            }
        }
        else
        {
            for (var i = 0; i < rows.Count; i++)
            {
                AddRow(list, -1, i, rows[i]);
            }
        }
        if (list.Footer is View footer)
        {
            Walk(footer);
        }
    }

    void AddRow(ListView list, int group, int index, Cell cell)
    {
        _rows.Add((list, group, index, cell));
        var background = (cell as ViewCell)?.View?.BackgroundColor is { IsDefault: false, A: > 0 } color ? $"  (background {color.ToHex()})" : "";
        _items.Add((cell, $"{_rows.Count}. {Texts(cell)}{background}"));
    }

    /// <summary>The lines an element shows, joined on one line.</summary>
    string Texts(Element element)
    {
        var outer = _items;
        _items = new();
        Walk(element is ViewCell cell ? cell.View : element);
        var text = string.Join(" | ", _items.Select(i => i.Line));
        _items = outer;
        return text;
    }

    /// <summary>
    /// Without a renderer Xamarin.Forms sends no Appearing on push, pop or a new MainPage: the page
    /// that left the screen gets Disappearing, the one now shown Appearing, and the pages on the
    /// screen are enabled, which shows the alerts they asked for before.
    /// </summary>
    void SyncScreen()
    {
        for (var i = 0; i < 10 && App?.MainPage != null; i++)
        {
            foreach (var page in Chain(App.MainPage))
            {
                page.IsPlatformEnabled = true;
            }
            var leaf = Leaf(App.MainPage);
            if (leaf == null || leaf == _shown)
            {
                return;
            }
            var left = _shown;
            _shown = leaf;
            left?.SendDisappearing();
            leaf.SendAppearing();
        }
    }

    static Page Leaf(Page page) => page switch
    {
        FlyoutPage flyout => Leaf(flyout.Detail),
        NavigationPage navigation => Leaf(navigation.CurrentPage),
        _ => page,
    };

    static IEnumerable<Page> Chain(Page page)
    {
        if (page == null)
        {
            yield break;
        }
        yield return page;
        var inner = page switch
        {
            FlyoutPage flyout => Chain(flyout.Flyout).Concat(Chain(flyout.Detail)),
            NavigationPage navigation => Chain(navigation.CurrentPage),
            _ => Enumerable.Empty<Page>(),
        };
        foreach (var p in inner)
        {
            yield return p;
        }
    }
}
