/*
 * Binds a list of MessageModel items to RecyclerView rows. OnCreateViewHolder inflates the row
 * layout and wraps it in a MessagesViewHolder, which caches the child views and routes row taps
 * through OnClick to ItemClick. OnBindViewHolder sizes the middle container from the screen width
 * and density, then fills the title, body, date, checkbox and envelope icon, drawing unviewed
 * messages in bold. Checkbox changes are written back into the same list the caller passed in, so
 * the caller can read the user's selections from it.
 */
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Square.Picasso;
using System;
using System.Collections.Generic;
using Android.Support.V7.Widget;
using System.Linq;
using zalraLin.Models;

namespace zalraLin.Adapters
{
	//Recycler view adapter
	public class MessagesAdapter : RecyclerView.Adapter
	{
		/// <summary>
		/// Pixels per dp; dp widths are multiplied by it to get pixel widths.
		/// </summary>
		float _deviceDensityScale;
		/// <summary>
		/// This is the caller's list, not a copy. The checkbox handler writes Checked back into
		/// these items, and ItemCount treats a null list as empty.
		/// </summary>
		readonly List<MessageModel> _messageViews;
		int _screenWidthDp;

		/// <summary>
		/// Event handler when an item is clicked.
		/// </summary>
		public event EventHandler<int> ItemClick;

		/// <summary>
		/// The screen width comes before the density scale here, which is the reverse of the
		/// PlacesAdapter constructor.
		/// </summary>
		public MessagesAdapter(List<MessageModel> pMessageViews
			, int pScreenWidthDp
			, float dpScale)
		{
			_deviceDensityScale = dpScale;
			_messageViews = pMessageViews;
			_screenWidthDp = pScreenWidthDp;
		}

		public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
		{
			//Setup view whenever needed.
			var itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.listviewitemmessages, parent, false);

			var vh = new MessagesViewHolder(itemView, OnClick);
			return vh;
		}

		public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
		{
			//Setup view before being shown.
			MessagesViewHolder messagesViewHolder = holder as MessagesViewHolder;

			//Set horizontal spacing for the top and bottom portions of the root layout
			//To do this, we must reset the width of the container for the middle section.
			//First determine percentage of Width that the container should be.
			double middleWidthFraction = 0.625;
			// Screens narrower than 321 dp get a smaller fraction of the width for the middle
			// section.
			if (_screenWidthDp < 321)
			{
				middleWidthFraction = 0.578125;
			}

			// Converts dp to pixels and rounds to the nearest pixel. For example, 360 dp at
			// density 2.0 gives 360 * 0.625 * 2.0 = 450, plus 0.5 is 450.5, and the cast truncates
			// that to 450 px.
			messagesViewHolder.LinearLayoutMiddle.LayoutParameters.Width = (int)((_screenWidthDp * middleWidthFraction * _deviceDensityScale) + 0.5);

			messagesViewHolder.TitleData.Text = _messageViews[position].Title;
			// An empty title is hidden so it takes no space. Holders are recycled, so the else
			// branch must restore Visible and the typeface, or a previous row's state would
			// remain.
			if (messagesViewHolder.TitleData.Text == "")
			{
				messagesViewHolder.TitleData.Visibility = ViewStates.Gone;
			}
			else
			{
				messagesViewHolder.TitleData.Visibility = ViewStates.Visible;
				if (_messageViews[position].Viewed == false)
				{
					messagesViewHolder.TitleData.SetTypeface(Typeface.Default, TypefaceStyle.Bold);
				}
				else
				{
					messagesViewHolder.TitleData.SetTypeface(Typeface.Default, TypefaceStyle.Normal);
				}
			}
			messagesViewHolder.MessageData.Text = _messageViews[position].Body;
			if (messagesViewHolder.MessageData.Text == "")
			{
				messagesViewHolder.MessageData.Visibility = ViewStates.Gone;
			}
			else
			{
				messagesViewHolder.MessageData.Visibility = ViewStates.Visible;
				if (_messageViews[position].Viewed == false)
				{
					messagesViewHolder.MessageData.SetTypeface(Typeface.Default, TypefaceStyle.Bold);
				}
				else
				{
					messagesViewHolder.MessageData.SetTypeface(Typeface.Default, TypefaceStyle.Normal);
				}
			}

			//Format the datetime value from local datetime value.
			DateTime dateTime = _messageViews[position].ReceivedDateTime;
			// The '/' is replaced by the culture's date separator. The result is two lines, month
			// and day above 24-hour time, such as "Jan/05" then "14:30".
			messagesViewHolder.DateTimeData.Text = dateTime.ToString("MMM/dd");
			//Add new line
			messagesViewHolder.DateTimeData.Text += "\n";
			messagesViewHolder.DateTimeData.Text += dateTime.ToString("HH:mm");

			//Setup CheckBox
			messagesViewHolder.CheckBoxData.Tag = position.ToString();
			// Detaching first stops the model-driven assignment below from firing the handler. It
			// also keeps a rebound holder from collecting duplicate subscriptions.
			messagesViewHolder.CheckBoxData.CheckedChange -= CheckBoxData_CheckedChange;
			messagesViewHolder.CheckBoxData.Checked = _messageViews[position].Checked;
			messagesViewHolder.CheckBoxData.CheckedChange += CheckBoxData_CheckedChange;

			if (_messageViews[position].Viewed == false)
			{
				// The placeholder is shown until Picasso finishes loading the envelope drawable.
				Picasso.With(messagesViewHolder.Image.Context).Load(Resource.Drawable.Unopen_Envelope_Icon).Placeholder(Resource.Drawable.NoLogoImage).Into(messagesViewHolder.Image);
			}
			else
			{
				Picasso.With(messagesViewHolder.Image.Context).Load(Resource.Drawable.Open_Envelope_Icon).Placeholder(Resource.Drawable.NoLogoImage).Into(messagesViewHolder.Image);
			}
		}

		/// <summary>
		/// Reads the position from the Tag set by the most recent bind of this checkbox.
		/// </summary>
		private void CheckBoxData_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
		{
			//Update the _messageViews to reflect the checked value
			CheckBox checkBox = (CheckBox)sender;
			_messageViews[Convert.ToInt32(checkBox.Tag.ToString())].Checked = e.IsChecked;
		}
		/// <summary>
		/// Passes the holder's position on to ItemClick subscribers, with the adapter as the
		/// sender.
		/// </summary>
		void OnClick(int position)
		{
			ItemClick(this, position);
		}
		public override int ItemCount
		{
			get
			{
				if (_messageViews != null)
				{
					return _messageViews.Count;
				}
				else
				{
					return 0;
				}
			}
		}
	}

	public class MessagesViewHolder : RecyclerView.ViewHolder
	{
		public ImageView Image { get; private set; }
		public TextView TitleData { get; private set; }
		public TextView MessageData { get; private set; }
		public TextView DateTimeData { get; private set; }
		public CheckBox CheckBoxData { get; private set; }
		public LinearLayout LinearLayoutMiddle { get; private set; }

		public MessagesViewHolder(View itemView, Action<int> listener) : base(itemView)
		{
			Image = itemView.FindViewById<ImageView>(Resource.Id.imageViewLogo);
			TitleData = itemView.FindViewById<TextView>(Resource.Id.textViewTitle);
			MessageData = itemView.FindViewById<TextView>(Resource.Id.textViewMessage);
			DateTimeData = itemView.FindViewById<TextView>(Resource.Id.textViewReceivedDateTime);
			CheckBoxData = itemView.FindViewById<CheckBox>(Resource.Id.checkBoxMessageListItemOptions);
			LinearLayoutMiddle = itemView.FindViewById<LinearLayout>(Resource.Id.linearLayoutMiddle);

			// LayoutPosition is read at click time, so a recycled holder reports the row it
			// currently shows.
			itemView.Click += (sender, e) => listener(base.LayoutPosition);
		}
	}
}
