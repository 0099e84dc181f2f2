// Stand-in of the Android SDK's views and widgets (Android.Views, .Widget, .Graphics, .Media): only the members that the app calls.
// The device (StandIn.Device) creates them from the app's layouts, taps them and prints them.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using StandIn;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    public class View : IDisposable
    {
        internal readonly List<View> Children = new List<View>();
        public View(Context context) { Context = context; }
        public Context Context { get; }
        public int Id { get; set; }
        public object Tag { get; set; }
        public bool Clickable { get; set; }
        public bool Selected { get; set; }
        public ViewStates Visibility { get; set; }
        public ViewGroup.LayoutParams LayoutParameters { get; } = new ViewGroup.LayoutParams();
        public event EventHandler Click;
        internal virtual IEnumerable<View> Rows => Enumerable.Empty<View>();
        internal virtual void PerformClick() => Click?.Invoke(this, EventArgs.Empty);

        public T FindViewById<T>(int id) where T : View
        {
            return Id == id ? (T)this : Children.Select(c => c.FindViewById<T>(id)).FirstOrDefault(v => v != null);
        }

        /// <summary>
        /// Does nothing here, whereas in Xamarin.Android disposing a view releases its reference to
        /// the underlying Java object.
        /// </summary>
        public void Dispose() { }
    }

    public class ViewGroup : View
    {
        public ViewGroup(Context context) : base(context) { }
        public View GetChildAt(int index) => Children[index];

        public class LayoutParams
        {
            internal int? SetWidth, SetHeight;
            public int Width { get => SetWidth ?? -2; set => SetWidth = value; }
            public int Height { get => SetHeight ?? -2; set => SetHeight = value; }
        }
    }

    public class LayoutInflater
    {
        Context _context;
        public static LayoutInflater From(Context context) => new LayoutInflater { _context = context };
        /// <summary>
        /// Both root and attachToRoot are ignored, and the inflated view is always returned
        /// unattached; on Android, attachToRoot true adds the view to root and returns root
        /// instead.
        /// </summary>
        public View Inflate(int resource, ViewGroup root, bool attachToRoot) => Device.Inflate(resource, _context);
    }
}

namespace Android.Widget
{
    using Android.Graphics;
    using Android.Views;

    public enum ToastLength { Short = 0, Long = 1 }

    public class Toast
    {
        string _text;
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast { _text = text };
        public void Show() => Device.Event("toast: " + _text);
    }

    public class LinearLayout : ViewGroup { public LinearLayout(Context context) : base(context) { } }

    public class RelativeLayout : ViewGroup { public RelativeLayout(Context context) : base(context) { } }

    public class TextView : View
    {
        public TextView(Context context) : base(context) { }
        public string Text { get; set; } = "";
        public Typeface Typeface { get; set; }
        internal bool Bold;

        public void SetTypeface(Typeface tf, TypefaceStyle style)
        {
            Typeface = tf;
            Bold = style == TypefaceStyle.Bold;
        }
    }

    public class EditText : TextView { public EditText(Context context) : base(context) { } }

    public class Button : TextView { public Button(Context context) : base(context) { } }

    public class CompoundButton : Button
    {
        bool _checked;
        public CompoundButton(Context context) : base(context) { }
        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public bool Checked
        {
            get => _checked;
            set
            {
                if (_checked == value) return;
                _checked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
            }
        }

        internal override void PerformClick()
        {
            Checked = !Checked;
            base.PerformClick();
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
            public bool IsChecked { get; }
        }
    }

    public class CheckBox : CompoundButton { public CheckBox(Context context) : base(context) { } }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
        internal string Image;
        public void SetImageBitmap(Bitmap bm) => Image = null;
    }

    public abstract class BaseAdapter
    {
        public abstract int Count { get; }
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        /// <summary>
        /// Does nothing, whereas on Android this notifies observers so the list redraws; here Rows
        /// rebuilds every row from the adapter each time it is read.
        /// </summary>
        public void NotifyDataSetChanged() { }
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
    }

    public class ArrayAdapter<T> : BaseAdapter<T>
    {
        readonly Context _context;
        readonly int _resource, _textViewResourceId;
        readonly IList<T> _objects;

        public ArrayAdapter(Context context, int resource, int textViewResourceId, IList<T> objects)
        {
            _context = context;
            _resource = resource;
            _textViewResourceId = textViewResourceId;
            _objects = objects;
        }

        public override int Count => _objects.Count;
        public override T this[int position] => _objects[position];
        public override long GetItemId(int position) => position;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = LayoutInflater.From(_context).Inflate(_resource, parent, false);
            view.FindViewById<TextView>(_textViewResourceId).Text = _objects[position].ToString();
            return view;
        }
    }

    public class AdapterView : ViewGroup
    {
        public AdapterView(Context context) : base(context) { }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(int position) { Position = position; }
            public int Position { get; }
        }
    }

    public class ListView : AdapterView
    {
        public ListView(Context context) : base(context) { }
        public BaseAdapter Adapter { get; set; }
        public bool FastScrollEnabled { get; set; }
        public event EventHandler<ItemClickEventArgs> ItemClick;
        /// <summary>
        /// This and SetItemChecked do nothing in this stub, whereas Android applies the selector
        /// drawable to rows and, in a choice mode, marks the given row checked.
        /// </summary>
        public void SetSelector(int resID) { }
        public void SetItemChecked(int position, bool value) { }

        internal override IEnumerable<View> Rows => Enumerable.Range(0, Adapter?.Count ?? 0).Select(i => Adapter.GetView(i, null, this)).ToList();

        internal void PerformItemClick(int position) => ItemClick?.Invoke(this, new ItemClickEventArgs(position));
    }
}

namespace Android.Graphics
{
    using Android.Content;

    public enum TypefaceStyle { Normal = 0, Bold = 1 }

    public class Typeface
    {
        internal string Name;
        public static Typeface Default { get; } = new Typeface();

        public static Typeface CreateFromAsset(AssetManager mgr, string path)
        {
            mgr.Open(path).Dispose();
            return new Typeface { Name = path };
        }
    }

    public class Bitmap { }

    public static class BitmapFactory
    {
        public static Bitmap DecodeResource(Resources res, int id) => new Bitmap();
    }
}

namespace Android.Media
{
    // The namespace that the GCM listener names; it calls nothing in it
    internal class MediaNamespace { }
}
