// Stand-in of the Android Support library v4/v7 (ActivityCompat, ContextCompat, DrawerLayout, RecyclerView):
// only the members that the app calls.
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Views;
using StandIn;

namespace Android.Support.V4.App
{
    public static class ActivityCompat
    {
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode) => Device.RequestPermissions(activity, permissions, requestCode);
    }
}

namespace Android.Support.V4.Content
{
    public static class ContextCompat
    {
        public static Permission CheckSelfPermission(Context context, string permission) => Device.Granted(permission) ? Permission.Granted : Permission.Denied;
    }
}

namespace Android.Support.V4.Widget
{
    public class DrawerLayout : ViewGroup
    {
        internal readonly HashSet<View> Open = new HashSet<View>();
        public DrawerLayout(Context context) : base(context) { }
        public void OpenDrawer(View drawerView) => Open.Add(drawerView);
        public void CloseDrawer(View drawerView) => Open.Remove(drawerView);
    }
}

namespace Android.Support.V7.Widget
{
    public class LinearLayoutManager
    {
        public LinearLayoutManager(Context context) { }
    }

    public class RecyclerView : ViewGroup
    {
        Adapter _adapter;
        LinearLayoutManager _layout;
        internal List<ViewHolder> Holders = new List<ViewHolder>();
        public RecyclerView(Context context) : base(context) { }
        public void SetLayoutManager(LinearLayoutManager layout) { _layout = layout; Bind(); }
        public void SetAdapter(Adapter adapter) { _adapter = adapter; adapter.Owner = this; Bind(); }
        internal override IEnumerable<View> Rows => Holders.Select(h => h.ItemView);

        // Builds and binds a holder for each position
        internal void Bind()
        {
            Holders.Clear();
            // Every position gets its own holder, bound at once; Android's RecyclerView binds only
            // the rows on screen and reuses holders.
            for (int i = 0; _layout != null && _adapter != null && i < _adapter.ItemCount; i++)
            {
                var holder = _adapter.OnCreateViewHolder(this, 0);
                holder.LayoutPosition = i;
                _adapter.OnBindViewHolder(holder, i);
                Holders.Add(holder);
            }
        }

        public abstract class Adapter
        {
            internal RecyclerView Owner;
            public abstract int ItemCount { get; }
            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
            public abstract void OnBindViewHolder(ViewHolder holder, int position);
            public void NotifyDataSetChanged() => Owner?.Bind();
            /// <summary>
            /// Rebinds at once on the caller's thread; Android marks the row and rebinds it on the
            /// next layout pass.
            /// </summary>
            public void NotifyItemChanged(int position) => OnBindViewHolder(Owner.Holders[position], position);
        }

        public class ViewHolder
        {
            public ViewHolder(View itemView) { ItemView = itemView; }
            public View ItemView { get; }
            public int LayoutPosition { get; internal set; }
        }
    }
}
