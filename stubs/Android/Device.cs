// Stand-in of the Android device that runs the app here: its storage (data folder), screen (360x640 dp, density 2),
// UI thread, activity stack, permission dialog, GCM token, notifications and the screen dump that the device program prints.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Gms.Gcm;
using Android.Gms.Iid;
using Android.OS;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Widget;
using Plugin.Geolocator.Abstractions;

namespace StandIn
{
    public static class Device
    {
        static readonly XNamespace _android = "http://schemas.android.com/apk/res/android";
        static readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        static readonly List<string> _events = new List<string>();
        static readonly List<Notification> _notifications = new List<Notification>();
        static readonly List<Activity> _stack = new List<Activity>();
        static readonly Dictionary<string, Preferences> _preferences = new Dictionary<string, Preferences>();
        static int _busy;
        static string _data;

        public static Assembly App { get; private set; }
        public static bool Offline { get; private set; }
        public static bool DenyLocation { get; private set; }
        public static Position Location { get; private set; }
        public static string AndroidId { get; private set; }
        public static string Token => Kept("gcm_token", () => Guid.NewGuid().ToString("N"));

        // Boots with the app and the settings --offline, --deny-location, --location LAT,LON and --data DIR, and starts the launcher
        public static void Boot(Assembly app, string data, string[] args)
        {
            App = app;
            _data = data;
            Offline = args.Contains("--offline");
            DenyLocation = args.Contains("--deny-location");
            var location = args.SkipWhile(a => a != "--location").Skip(1).FirstOrDefault()?.Split(',').Select(double.Parse).ToArray();
            Location = location == null ? null : new Position { Latitude = location[0], Longitude = location[1] };
            Environment.SetEnvironmentVariable("HOME", Path.Combine(data, "home"));
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.DoNotVerify));
            AndroidId = Kept("android_id", () => Convert.ToHexString(Guid.NewGuid().ToByteArray(), 0, 8).ToLower());
            Android.App.Application.Context = new Context();
            new Thread(() =>
            {
                foreach (var action in _queue.GetConsumingEnumerable())
                {
                    try { action(); }
                    catch (Exception e) { Event("crash: " + e); }
                    finally { Interlocked.Decrement(ref _busy); }
                }
            }) { IsBackground = true }.Start();
            var launcher = app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            Post(() => Start(new Intent(Android.App.Application.Context, launcher)));
        }

        static string Kept(string name, Func<string> make)
        {
            var file = Path.Combine(_data, name);
            if (!File.Exists(file)) File.WriteAllText(file, make());
            return File.ReadAllText(file);
        }

        public static void Post(Action action)
        {
            Interlocked.Increment(ref _busy);
            _queue.Add(action);
        }

        public static void Event(string text)
        {
            lock (_events) _events.Add(text);
        }

        // Waits until the UI thread and the thread pool have had nothing to do for a while
        public static void Settle()
        {
            for (int quiet = 0, i = 0; quiet < 5 && i < 300; i++)
            {
                Thread.Sleep(40);
                ThreadPool.GetAvailableThreads(out int free, out _);
                ThreadPool.GetMaxThreads(out int max, out _);
                quiet = _busy == 0 && free == max && ThreadPool.PendingWorkItemCount == 0 ? quiet + 1 : 0;
            }
        }

        internal static object Create(Type type) => Activator.CreateInstance(type, true);

        static T Service<T>() => (T)Create(App.GetTypes().First(t => typeof(T).IsAssignableFrom(t) && !t.IsAbstract));

        // Starts an activity on the UI thread; ClearTop over one of that type in the stack restarts it
        internal static void Start(Intent intent)
        {
            // With ClearTop, this stub keeps and restarts the existing instance and sets its
            // Intent; Android, for a target with the default launch mode and no SingleTop flag,
            // finishes that instance and creates a new one.
            int i = _stack.FindIndex(a => a.GetType() == intent.Component);
            if (intent.Flags.HasFlag(ActivityFlags.ClearTop) && i >= 0)
            {
                while (_stack.Count > i + 1) Remove(_stack[^1]);
                _stack[i].Intent = intent;
                Restart(_stack[i]);
                return;
            }
            var below = _stack.LastOrDefault();
            var activity = (Activity)Create(intent.Component);
            activity.Intent = intent;
            activity.Title = intent.Component.GetCustomAttribute<ActivityAttribute>()?.Label;
            _stack.Add(activity);
            activity.OnCreate(null);
            activity.OnStart();
            activity.OnResume();
            // The activity below gets only OnStop, and only after the new one's OnResume; Android
            // calls OnPause on it first, before the new activity's OnCreate.
            below?.OnStop();
        }

        static void Restart(Activity activity)
        {
            activity.OnRestart();
            activity.OnStart();
            activity.OnResume();
        }

        static void Remove(Activity activity)
        {
            _stack.Remove(activity);
            // Only OnDestroy is called here; in Android, a finishing activity that is still
            // resumed gets OnPause and OnStop before it.
            activity.OnDestroy();
        }

        internal static void Finish(Activity activity)
        {
            if (!_stack.Contains(activity)) return;
            bool top = activity == _stack[^1];
            Remove(activity);
            if (top && _stack.Count > 0) Restart(_stack[^1]);
        }

        // The permission dialog: answered no with --deny-location, else yes; the answer is kept
        internal static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            Post(() =>
            {
                foreach (var p in permissions)
                {
                    File.AppendAllText(Path.Combine(_data, "permissions"), $"{p}={!DenyLocation}\n");
                    Event($"permission asked: {p}: {(DenyLocation ? "denied" : "granted")}");
                }
                activity.OnRequestPermissionsResult(requestCode, permissions, permissions.Select(p => DenyLocation ? Android.Content.PM.Permission.Denied : Android.Content.PM.Permission.Granted).ToArray());
            });
        }

        internal static bool Granted(string permission)
        {
            var file = Path.Combine(_data, "permissions");
            return File.Exists(file) && File.ReadLines(file).LastOrDefault(l => l.StartsWith(permission + "=")) == permission + "=True";
        }

        internal static void Notify(Notification notification)
        {
            lock (_notifications) _notifications.Add(notification);
            Event($"notification: {notification.Title}: {notification.Text}");
        }

        internal static ISharedPreferences SharedPreferences(string name)
        {
            lock (_preferences)
            {
                if (!_preferences.ContainsKey(name)) _preferences[name] = new Preferences(Path.Combine(_data, name + ".prefs.json"));
                return _preferences[name];
            }
        }

        // The app's resource names by id, and the view types by element name, looked up once
        static readonly ConcurrentDictionary<string, Dictionary<int, string>> _names = new ConcurrentDictionary<string, Dictionary<int, string>>();
        static readonly ConcurrentDictionary<string, Type> _viewTypes = new ConcurrentDictionary<string, Type>();

        static Dictionary<int, string> Names(string kind) => _names.GetOrAdd(kind, k =>
            App.GetTypes().First(t => t.Name == "Resource").GetNestedType(k).GetFields().ToDictionary(f => (int)f.GetValue(null), f => f.Name));

        internal static string DrawableName(int? id) => id == null ? null : Names("Drawable")[id.Value];

        // Creates the views of an app layout by element name, with their ids and texts
        internal static View Inflate(int layout, Context context) =>
            Build(XElement.Load(App.GetManifestResourceStream($"layout/{Names("Layout")[layout]}.axml")), context, Names("Id").ToDictionary(p => p.Value, p => p.Key));

        static View Build(XElement element, Context context, Dictionary<string, int> ids)
        {
            // Each element becomes the view type of the same name, and only its id and text
            // attributes are read; sizes, visibility, styles and the other attributes that
            // Android's inflater applies are ignored.
            var name = element.Name.LocalName.Split('.').Last();
            var type = _viewTypes.GetOrAdd(name, n => typeof(View).Assembly.GetTypes().First(t => t.Name == n && typeof(View).IsAssignableFrom(t)));
            var view = (View)Activator.CreateInstance(type, context);
            var id = (string)element.Attribute(_android + "id");
            if (id != null) view.Id = ids[id.Split('/').Last()];
            if (element.Attribute(_android + "text") != null) ((TextView)view).Text = (string)element.Attribute(_android + "text");
            foreach (var child in element.Elements()) view.Children.Add(Build(child, context, ids));
            return view;
        }

        // The views on screen: visible children, open drawers, and list rows
        static IEnumerable<(View View, int Depth, string Row)> Shown(View view, int depth, string row = "")
        {
            if (view.Visibility != ViewStates.Visible) yield break;
            yield return (view, depth, row);
            for (int k = 0; k < view.Children.Count; k++)
            {
                if (view is DrawerLayout d && k > 0 && !d.Open.Contains(view.Children[k])) continue;
                foreach (var x in Shown(view.Children[k], depth + 1)) yield return x;
            }
            var rows = view.Rows.ToList();
            for (int r = 0; r < rows.Count; r++)
            {
                foreach (var x in Shown(rows[r], depth + 1, $"[{r}] ")) yield return x;
            }
        }

        static View Find(View root, string name)
        {
            var ids = Names("Id");
            return root == null ? null : Shown(root, 0).Select(x => x.View).FirstOrDefault(v => v.Id != 0 && ids[v.Id] == name);
        }

        // Runs one command of the device program
        public static void Command(string line)
        {
            var w = line.Trim().Split(' ');
            switch (w[0])
            {
                case "screen":
                    break;
                case "tap":
                case "type":
                    Post(() =>
                    {
                        var view = Find(_stack.LastOrDefault()?.Content, w[1]);
                        var rows = view?.Rows.ToList();
                        int position = w.Length > 2 && w[0] == "tap" ? int.Parse(w[2]) : -1;
                        if (view == null) Event("no view on screen: " + w[1]);
                        else if (w[0] == "type") ((TextView)view).Text = string.Join(" ", w.Skip(2));
                        else if (position < 0) view.PerformClick();
                        else if (position >= rows.Count) Event($"no row {position} in {w[1]}");
                        else if (w.Length == 4) Find(rows[position], w[3])?.PerformClick();
                        else if (view is ListView list) list.PerformItemClick(position);
                        else rows[position].PerformClick();
                    });
                    break;
                case "back":
                    Post(() => _stack.LastOrDefault()?.OnBackPressed());
                    break;
                case "push":
                    var bundle = new Bundle();
                    bundle.PutString("message", string.Join(" ", w.Skip(1)));
                    Task.Run(() => Service<GcmListenerService>().OnMessageReceived("gcm", bundle));
                    break;
                case "notification":
                    Post(() =>
                    {
                        var n = _notifications.LastOrDefault();
                        if (n == null) Event("no notification");
                        else
                        {
                            _notifications.Remove(n);
                            n.ContentIntent.Send();
                        }
                    });
                    break;
                case "online":
                    Offline = false;
                    break;
                case "newtoken":
                    File.Delete(Path.Combine(_data, "gcm_token"));
                    Task.Run(() => Service<InstanceIDListenerService>().OnTokenRefresh());
                    break;
                default:
                    Event("unknown command: " + line);
                    break;
            }
        }

        // The screen dump: the top activity's views, then the toasts, dialogs and notifications since the last dump
        public static string Screen()
        {
            var done = new TaskCompletionSource<string>();
            Post(() =>
            {
                var ids = Names("Id");
                var top = _stack.LastOrDefault();
                var sb = new StringBuilder(top == null ? "(no activity)\n" : $"{top.GetType().Name} \"{top.Title}\"\n");
                foreach (var (v, depth, row) in top?.Content == null ? Enumerable.Empty<(View, int, string)>() : Shown(top.Content, 1))
                {
                    sb.Append(new string(' ', depth * 2) + row + v.GetType().Name);
                    if (v.Id != 0) sb.Append(" #" + ids[v.Id]);
                    if (v is TextView t && t.Text != "") sb.Append(" \"" + string.Concat(t.Text.Select(c => c >= '\ue000' && c <= '\uf8ff' ? $"\\u{(int)c:x4}" : c == '\n' ? "\\n" : c.ToString())) + "\"");
                    if (v is TextView f && f.Typeface?.Name != null) sb.Append(" font=" + f.Typeface.Name);
                    if (v is TextView b && b.Bold) sb.Append(" bold");
                    if (v is CompoundButton c) sb.Append(c.Checked ? " checked" : " unchecked");
                    if (v is ImageView i && i.Image != null) sb.Append(" image=" + i.Image);
                    if (v.LayoutParameters.SetWidth != null) sb.Append(" width=" + v.LayoutParameters.Width);
                    if (v.LayoutParameters.SetHeight != null) sb.Append(" height=" + v.LayoutParameters.Height);
                    sb.Append('\n');
                }
                lock (_events)
                {
                    foreach (var e in _events) sb.Append(e + "\n");
                    _events.Clear();
                }
                done.SetResult(sb.ToString());
            });
            return done.Task.Result;
        }

        // SharedPreferences, kept per name as a file in the data folder
        class Preferences : ISharedPreferences
        {
            readonly string _file;
            readonly Dictionary<string, JsonElement> _values;

            public Preferences(string file)
            {
                _file = file;
                _values = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file)) : new Dictionary<string, JsonElement>();
            }

            public int GetInt(string key, int defValue)
            {
                lock (_values) return _values.TryGetValue(key, out var v) ? v.GetInt32() : defValue;
            }

            public string GetString(string key, string defValue)
            {
                lock (_values) return _values.TryGetValue(key, out var v) ? v.GetString() : defValue;
            }

            public ISharedPreferencesEditor Edit() => new Editor(this);

            class Editor : ISharedPreferencesEditor
            {
                readonly Preferences _owner;
                readonly Dictionary<string, object> _changes = new Dictionary<string, object>();
                public Editor(Preferences owner) { _owner = owner; }
                public ISharedPreferencesEditor PutString(string key, string value) { _changes[key] = value; return this; }
                public ISharedPreferencesEditor PutInt(string key, int value) { _changes[key] = value; return this; }
                public ISharedPreferencesEditor Remove(string key) { _changes[key] = null; return this; }

                public void Apply()
                {
                    lock (_owner._values)
                    {
                        foreach (var c in _changes)
                        {
                            if (c.Value == null) _owner._values.Remove(c.Key);
                            else _owner._values[c.Key] = JsonSerializer.SerializeToElement(c.Value);
                        }
                        // The file is written before Apply returns; Android's apply updates memory
                        // at once but writes to disk in the background.
                        File.WriteAllText(_owner._file, JsonSerializer.Serialize(_owner._values));
                    }
                }
            }
        }
    }
}
