/*
 * Binds a list of Models.Location items to RecyclerView rows, following the same create, bind and
 * click-forwarding flow as the messages adapter. OnBindViewHolder sets the middle container to the
 * screen width minus 125 dp. It then shows the trimmed name, the first non-blank address line and
 * a "City, State Zip" line. The logo is loaded through Picasso from the base images URL plus the
 * location's logo path. Distance is shown in miles unless it equals 99999999.
 */
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using zalraLin.Models;
using Square.Picasso;
using System;
using System.Collections.Generic;

namespace zalraLin.Adapters
{
	//Recycler view adapter
	public class PlacesAdapter : RecyclerView.Adapter
	{
		readonly List<Models.Location> _placeViews;
		private float _deviceDensityScale;
		private int _screenWidthDp;

		/// <summary>
		/// Event handler when an item is clicked.
		/// </summary>
		public event EventHandler<int> ItemClick;

		/// <summary>
		/// The density scale comes before the screen width here, which is the reverse of the
		/// MessagesAdapter constructor.
		/// </summary>
		public PlacesAdapter(List<Models.Location> pPlaceViews, float dpScale, int pScreenWidthDp)
		{
			_placeViews = pPlaceViews;
			_screenWidthDp = pScreenWidthDp;
			_deviceDensityScale = dpScale;
		}

		public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
		{
			//Setup view whenever needed.
			var itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.listviewitemplaces, parent, false);

			var vh = new PlacesViewHolder(itemView, OnClick);
			return vh;
		}

		public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
		{
			//Setup view before being shown.
			PlacesViewHolder placesHolder = holder as PlacesViewHolder;

			//Set horizontal spacing for the top and bottom portions of the root layout
			//To do this, we must reset the width of the container for the middle section.
			int nMiddleWidth = (int)(((_screenWidthDp - 125) * _deviceDensityScale) + 0.5f);
			// The width is the screen width minus 125 dp, converted to pixels and rounded. For
			// example, 360 dp at density 3.0 gives 235 * 3.0 = 705, plus 0.5 truncates to 705 px.
			placesHolder.LayoutMiddle.LayoutParameters.Width = nMiddleWidth;

			// Trimming makes a name of only spaces count as empty, so the view is hidden.
			placesHolder.Title.Text = _placeViews[position].LocationName.Trim();
			if (placesHolder.Title.Text == "")
			{
				placesHolder.Title.Visibility = ViewStates.Gone;
			}
			else
			{
				placesHolder.Title.Visibility = ViewStates.Visible;
			}

			// When Address1 is blank, Address2 is shown in the same view instead. The view is
			// hidden only when both are blank.
			placesHolder.Address1.Text = _placeViews[position].Address1.Trim();
			if (placesHolder.Address1.Text == "")
			{
				placesHolder.Address1.Text = _placeViews[position].Address2.Trim();
				if (placesHolder.Address1.Text == "")
				{
					placesHolder.Address1.Visibility = ViewStates.Gone;
				}
				else
				{
					placesHolder.Address1.Visibility = ViewStates.Visible;
				}
			}
			else
			{
				placesHolder.Address1.Visibility = ViewStates.Visible;
			}
			// This line is always built, even from empty parts, which leaves the comma and space.
			// For example: "Springfield, IL 62701".
			string address2 = _placeViews[position].City.Trim();
			address2 += ", ";
			address2 += _placeViews[position].State.Trim();
			address2 += " ";
			address2 += _placeViews[position].Zip.Trim();
			placesHolder.Address2.Text = address2;

			// Starts from the base URL; the logo path is appended only when it is non-empty.
			string imageUrl = AppCode.StaticUtilities.StaticWebApiImagesUrl;
			if (!string.IsNullOrEmpty(_placeViews[position].BrandLogoPath))
			{
				imageUrl += _placeViews[position].BrandLogoPath;
				try
				{
					// Unlike the branch below, no error image is set here.
					Picasso.With(placesHolder.Image.Context).Load(imageUrl).Placeholder(Resource.Drawable.NoLogoImage).Into(placesHolder.Image);
				}
				catch
				{
				}
			}
			else
			{
				try
				{
					// With no logo path, the bare base URL is requested, and the cross icon is
					// shown if loading fails.
					Picasso.With(placesHolder.Image.Context).Load(imageUrl).Placeholder(Resource.Drawable.NoLogoImage).Error(Resource.Drawable.Cross_Icon).Into(placesHolder.Image);
				}
				catch
				{
				}
			}

			//Mileage
			if (_placeViews[position].DistanceFrom == 99999999)
			{
				// Both the distance and its unit are cleared when DistanceFrom equals 99999999.
				placesHolder.Mileage.Text = "";
				placesHolder.UoM.Text = "";
			}
			else
			{
				placesHolder.Mileage.Text = _placeViews[position].DistanceFrom.ToString();
				placesHolder.UoM.Text = "mi";
			}
		}
		void OnClick(int position)
		{
			// Passes the holder's position on to ItemClick subscribers, with the adapter as the
			// sender.
			ItemClick(this, position);
		}
		public override int ItemCount
		{
			get
			{
				// A null list yields zero rows.
				if (_placeViews != null)
				{
					return _placeViews.Count;
				}
				else
				{
					return 0;
				}
			}
		}
	}

	/// <summary>
	/// Caches the row's child views once per inflated row, so binding avoids repeated lookups.
	/// </summary>
	public class PlacesViewHolder : RecyclerView.ViewHolder
	{
		public ImageView Image { get; private set; }
		public TextView Title { get; private set; }
		public TextView Address1 { get; private set; }
		public TextView Address2 { get; private set; }
		public TextView Mileage { get; private set; }
		public TextView UoM { get; private set; }
		public LinearLayout LayoutMiddle { get; private set; }

		public PlacesViewHolder(View itemView, Action<int> listener) : base(itemView)
		{
			Image = itemView.FindViewById<ImageView>(Resource.Id.imageViewLogo);
			Title = itemView.FindViewById<TextView>(Resource.Id.textViewTitle);
			Address1 = itemView.FindViewById<TextView>(Resource.Id.textViewAddress1);
			Address2 = itemView.FindViewById<TextView>(Resource.Id.textViewAddress2);
			Mileage = itemView.FindViewById<TextView>(Resource.Id.textViewMileage);
			UoM = itemView.FindViewById<TextView>(Resource.Id.textViewUoM);
			LayoutMiddle = itemView.FindViewById<LinearLayout>(Resource.Id.linearLayoutMiddle);

			// The position is read when the tap happens, which stays correct after recycling.
			itemView.Click += (sender, e) => listener(base.LayoutPosition);
		}
	}
}
