/*
 * Backs the left drawer's list. Each item string is split at '|' into an icon glyph, drawn in the
 * supplied typeface, and a label. Rows are recycled through convertView.
 */
using Android.App;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;

namespace zalraLin.Adapters
{
	//List view adapter for the left drawer, one "glyph|Label" item a row
	public class LeftDrawerAdapter : BaseAdapter<string>
	{
		readonly Activity _context;
		readonly Typeface _typeface;
		readonly List<string> _items;

		public LeftDrawerAdapter(Activity context, Typeface typeface, List<string> items)
		{
			_context = context;
			_typeface = typeface;
			_items = items;
		}

		public override string this[int position]
		{
			get { return _items[position]; }
		}

		public override int Count
		{
			get { return _items.Count; }
		}

		public override long GetItemId(int position)
		{
			return position;
		}

		/// <summary>
		/// A reused row keeps its old views, so the typeface and both texts are set again on every
		/// call. "Y|Deals" shows glyph "Y" and label "Deals". A string with no '|' throws
		/// IndexOutOfRangeException at values[1], and any text after a second '|' is dropped.
		/// </summary>
		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			var view = convertView ?? LayoutInflater.From(_context).Inflate(Resource.Layout.listviewitemleftdrawer, parent, false);
			var values = _items[position].Split('|');

			var iconTextView = view.FindViewById<TextView>(Resource.Id.textViewDrawerIcon);
			iconTextView.Typeface = _typeface;
			iconTextView.Text = values[0];

			view.FindViewById<TextView>(Resource.Id.textViewDrawerLabel).Text = values[1];
			return view;
		}
	}
}
